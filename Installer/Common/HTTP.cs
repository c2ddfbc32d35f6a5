/*
 * Synchronous GET and POST helpers over WebClient. Both build their client through NewClient, with
 * UTF-8 encoding and the given headers, and dispose it after one request, so no state is shared
 * between calls. Network and HTTP errors reach the caller as WebException.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace BrilaLix.hyperDroid.Common
{
    public static class HTTP
    {
        public static class Client
        {
            public static string Get(string url, Dictionary<string, string> headers, bool gzip)
            {
                using (WebClient client = NewClient(headers, gzip))
                {
                    return client.DownloadString(url);
                }
            }

            public static string Post(string url, NameValueCollection data, Dictionary<string, string> headers, bool gzip)
            {
                using (WebClient client = NewClient(headers, gzip))
                {
                    // UploadValues sends the data form-encoded and returns raw bytes, which are
                    // decoded here as UTF-8 whatever charset the response declares.
                    return Encoding.UTF8.GetString(client.UploadValues(url, data));
                }
            }

            private static WebClient NewClient(Dictionary<string, string> headers, bool gzip)
            {
                WebClient client = new WebClient();
                client.Encoding = Encoding.UTF8;
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        client.Headers[header.Key] = header.Value;
                    }
                }
                if (gzip)
                {
                    client.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
                }
                return client;
            }
        }
    }
}
