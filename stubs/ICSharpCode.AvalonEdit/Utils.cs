// Stand-in for ICSharpCode.AvalonEdit (4.x API shape): file reading helper.
// Written from the project's callers.
using System.IO;
using System.Text;

namespace ICSharpCode.AvalonEdit.Utils
{
    public static class FileReader
    {
        /// <summary>
        /// Opens a text file; a byte order mark decides the encoding, else the given one is used.
        /// </summary>
        public static StreamReader OpenFile(string fileName, Encoding defaultEncoding)
        {
            return new StreamReader(fileName, defaultEncoding, true);
        }
    }
}
