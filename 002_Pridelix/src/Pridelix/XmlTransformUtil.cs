using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Pridelix
{
    public static class XmlTransformUtil
    {
        /// <summary>
        /// Runs the XSLT stylesheet over the XML read from the stream and returns its output. When
        /// the stylesheet or the XML cannot be read, the result is "error: " and the reason.
        /// </summary>
        public static string Transform(Stream xml, string xslt)
        {
            try
            {
                XslCompiledTransform transform = new XslCompiledTransform();
                using (XmlReader stylesheet = XmlReader.Create(new StringReader(xslt)))
                {
                    transform.Load(stylesheet);
                }
                StringWriter output = new StringWriter();
                using (XmlReader input = XmlReader.Create(xml))
                {
                    transform.Transform(input, null, output);
                }
                return output.ToString();
            }
            catch (Exception e)
            {
                return "error: " + e.Message;
            }
        }
    }
}
