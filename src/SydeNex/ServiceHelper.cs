/*
 * Sends JSON-oriented HTTP requests to the configured API and hands back the response body as a
 * string. Each method builds its URL by appending a method name to ConfigEntity.strApiUrl and can
 * add a Basic Authorization header built from the configured credentials. Each request has a
 * 30-second timeout. Web failures are caught rather than thrown: an error response's own body is
 * returned, while missing responses, timeouts and, for POST, 401 replies become fixed JSON-like
 * strings, so every handled case yields a string.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SydeNex
{
    public class ServiceHelper
    {
        public async Task<string> PostRequest(string strSerializedData, string strMethod, bool isHeader)
        {
            string strUri = string.Empty;
            strUri = ConfigEntity.strApiUrl + strMethod;
            WebRequest request = WebRequest.Create(strUri);
            try
            {
                request.Method = "POST";
                request.Timeout = 30000;

                // An empty body is still posted, with ContentLength 0 and no content type.
                if (strSerializedData != string.Empty)
                {
                    request.ContentType = "application/json";
                }
                string base64Credentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(ConfigEntity.username + ":" + ConfigEntity.password));
                if (isHeader)
                {
                    // isHeader also adds a raw header literally named "ContentType", separate from
                    // the Content-Type property set above.
                    request.Headers.Add("ContentType", "application/json");
                    request.Headers.Add("Authorization", "Basic " + base64Credentials);
                }
                // Each POST assigns this process-wide static callback, replacing any earlier one.
                // It accepts a server certificate only when the TLS handshake reported no policy
                // errors.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(
                     (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; });
                // Length is the UTF-8 byte count. The writer below uses UTF8Encoding(false) so
                // that no byte-order mark is written, because a BOM would add three bytes beyond
                // the declared length.
                request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(strSerializedData);
                using (Stream webStream = await request.GetRequestStreamAsync())
                using (StreamWriter requestWriter = new StreamWriter(webStream, new System.Text.UTF8Encoding(false)))
                {
                    requestWriter.Write(strSerializedData);
                }

                using (WebResponse webResponse = await request.GetResponseAsync())
                using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    HttpWebResponse response = (HttpWebResponse)webResponse;
                    System.Console.WriteLine("Error code: {0}", response.StatusCode);
                    // Reaching here means a success status, since HttpWebRequest raises
                    // WebException for error statuses.
                    return await responseReader.ReadToEndAsync();
                }
            }
            catch (WebException e)
            {
                WebResponse resp = e.Response;
                // A 401 gets a fixed string, and its response is closed without reading the body.
                if (e.Status == System.Net.WebExceptionStatus.ProtocolError && ((HttpWebResponse)resp).StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    resp.Close();
                    return "{authorized:\"false\",error_message:\"Authorization code not recognized.\"}";
                }
                else if (e.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    return "{error:\"nullResponse\",error_description:\"Operation time out, Please try again.\"}";
                }
                else if (resp == null)
                {
                    return "{error:\"nullResponse\",error_description:\"Please check your VPN network first.\"}";//no response from API
                }
                // Any other protocol error returns the server's own error body as text.
                using (StreamReader responseReader = new StreamReader(resp.GetResponseStream()))
                {
                    HttpWebResponse response = (HttpWebResponse)resp;
                    System.Console.WriteLine("Error code: {0}", response.StatusCode);
                    return (responseReader.ReadToEnd());
                }
            }
        }
        public async Task<string> GetRequest(string strSerializedData, string strMethod, bool isHeader)
        {
            string strUri = string.Empty;
            // A single space, not an empty string, marks "no extra URL text". Otherwise the text
            // is appended raw; for example, method "Items" and "?id=5" give base + "Items?id=5",
            // so the caller must supply any separators and escaping.
            if (strSerializedData != " ")
            {
                strUri = ConfigEntity.strApiUrl + strMethod + strSerializedData;
            }
            else
            {
                strUri = ConfigEntity.strApiUrl + strMethod;
            }
            WebRequest request = WebRequest.Create(strUri);
            try
            {
                request.Method = "GET";
                request.Timeout = 30000;//30 seconds time out
                request.ContentType = "application/json";
                string base64Credentials = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(ConfigEntity.username + ":" + ConfigEntity.password));
                if (isHeader)
                {
                    request.Headers.Add("Authorization", "Basic " + base64Credentials);
                }

                using (WebResponse webResponse = await request.GetResponseAsync())
                {
                    System.Console.WriteLine("Won't get here");

                    using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        HttpWebResponse response = (HttpWebResponse)webResponse;
                        System.Console.WriteLine("Error code: {0}", response.StatusCode);
                        return await responseReader.ReadToEndAsync();

                    }
                }


            }
            catch (WebException e)
            {
                WebResponse resp = e.Response;
                // Failures that carry no server response, such as connection errors, are matched
                // here first, before the timeout branch is checked.
                if (resp == null)
                {
                    return "{error:\"nullResponse\",error_description:\"Please check your VPN network first.\"}";//no response from API
                }
                else if (e.Status == System.Net.WebExceptionStatus.Timeout)
                {
                    return "{error:\"nullResponse\",error_description:\"Operation time out, Please try again.\"}";
                }
                else
                {
                    // Every error status, including 401, returns the server's body here, unlike
                    // PostRequest, which replaces a 401 with a fixed string.
                    using (StreamReader responseReader = new StreamReader(resp.GetResponseStream()))
                    {
                        HttpWebResponse response = (HttpWebResponse)resp;

                        System.Console.WriteLine("Error code: {0}", response.StatusCode);
                        return (responseReader.ReadToEnd());

                    }
                }
            }
        }
    }
}
