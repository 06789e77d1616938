/*
 * A menu item that carries a reference's position, label, file and type as public fields.
 */
namespace Pridelix.MDI
{
    public sealed class Reference : System.Windows.Controls.MenuItem
    {
        public int position;
        public string label;
        public string file;
        public string type;
    }
}
