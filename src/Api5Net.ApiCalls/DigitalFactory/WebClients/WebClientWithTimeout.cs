/*
 * A WebClient that puts a timeout on every request, 30000 ms unless Timeout is changed before the
 * call, and whose GetJson returns the body of an HTTP error instead of throwing.
 */
using System;
using System.IO;
using System.Net;

namespace Api5Net.ApiCalls.DigitalFactory.WebClients
{
    public class WebClientWithTimeout : WebClient
    {
        public int Timeout { get; set; } = 30000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            return request;
        }

        // The body of the answer, an error's too: the API tells its errors in JSON
        public string GetJson(string uri)
        {
            try
            {
                return DownloadString(uri);
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                // Only a WebException that carries an HTTP response gets here, so timeouts and
                // connection failures still throw.
                using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
        }
    }
}
