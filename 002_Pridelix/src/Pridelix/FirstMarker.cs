using System;
using System.IO;
using System.Net;
using System.Text;

namespace Pridelix
{
    /// <summary>
    /// HTTP requests that give the body of the answer, or null when the request fails.
    /// </summary>
    public static class FirstMarker
    {
        public static string bbe(string url, int timeout, int retries)
        {
            return Request(url, null, timeout, retries);
        }

        public static string GetDocument(string url, int timeout, int retries)
        {
            return Request(url, null, timeout, retries);
        }

        /// <summary>
        /// Posts the form data (name=value&amp;...) with the default timeout of a web request.
        /// </summary>
        public static string GetDocument(string url, string postData)
        {
            return Request(url, postData, 100000, 0);
        }

        public static string PostSynchronized(string url, int timeout, int retries)
        {
            return Request(url, "", timeout, retries);
        }

        /// <summary>
        /// A GET when postData is null, else a form POST; a failed request is tried again up to
        /// retries times.
        /// </summary>
        static string Request(string url, string postData, int timeout, int retries)
        {
            for (int attempt = 0; attempt <= retries; attempt++)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = timeout;
                    if (postData != null)
                    {
                        byte[] data = Encoding.UTF8.GetBytes(postData);
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.ContentLength = data.Length;
                        using (Stream s = request.GetRequestStream())
                        {
                            s.Write(data, 0, data.Length);
                        }
                    }
                    using (WebResponse response = request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        return reader.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
