/*
 * WPF user control whose constructor builds its content from XAML markup.
 */
using System.Windows.Controls;

namespace Pridelix
{
    public sealed partial class TextControl : UserControl
    {
        public TextControl()
        {
            InitializeComponent();
        }
    }
}
