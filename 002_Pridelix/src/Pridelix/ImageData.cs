using System.Windows.Media.Imaging;

namespace Pridelix
{
    /// <summary>
    /// An image of the syntax list and the name it belongs to
    /// </summary>
    public struct ImageData
    {
        public BitmapImage image;
        public string name;
    }
}
