using System.Drawing;
using System.Windows.Forms;

namespace Pridelix
{
    /// <summary>
    /// A TabControl without visible tab headers: the pages fill the whole control and the dialog
    /// switches them through SelectedIndex from its own picture-box tabs.
    /// </summary>
    public sealed class TablessControl : TabControl
    {
        public override Rectangle DisplayRectangle
        {
            get { return ClientRectangle; }
        }
    }
}
