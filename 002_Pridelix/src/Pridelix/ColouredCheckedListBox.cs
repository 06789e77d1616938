using System.Drawing;
using System.Windows.Forms;

namespace Pridelix
{
    /// <summary>
    /// A CheckedListBox that paints checked items on the dialogs' highlight colour, so the chosen
    /// options stand out in a long list.
    /// </summary>
    public sealed class ColouredCheckedListBox : CheckedListBox
    {
        private Color checkedColor = Color.FromArgb(215, 235, 250);

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index >= 0 && GetItemChecked(e.Index))
            {
                e = new DrawItemEventArgs(e.Graphics, e.Font, e.Bounds, e.Index, e.State & ~DrawItemState.Selected, e.ForeColor, checkedColor);
            }
            base.OnDrawItem(e);
        }
    }
}
