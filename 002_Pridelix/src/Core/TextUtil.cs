using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace Core
{
    internal static class TextUtil
    {
        /// <summary>
        /// Finds the first match of pattern at or after start; with wrap, a miss searches again
        /// from the beginning. The pattern is taken literally unless regex is set.
        /// </summary>
        public static Match FindMatch(string text, string pattern, int start, bool matchCase, bool wholeWord, bool regex, bool wrap)
        {
            if (!regex)
                pattern = Regex.Escape(pattern);
            if (wholeWord)
                pattern = @"(?<!\w)(?:" + pattern + @")(?!\w)";
            Regex r = new Regex(pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
            Match m = r.Match(text, start);
            if (!m.Success && wrap && start > 0)
                m = r.Match(text);
            return m;
        }

        public static string stringToHex(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        public static bool IsValidRegex(string pattern)
        {
            try
            {
                new Regex(pattern);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// GZip of the UTF-8 text, as Base64.
        /// </summary>
        public static string Compress(string s)
        {
            MemoryStream ms = new MemoryStream();
            using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
            {
                byte[] data = Encoding.UTF8.GetBytes(s);
                gz.Write(data, 0, data.Length);
            }
            return Convert.ToBase64String(ms.ToArray());
        }
    }
}
