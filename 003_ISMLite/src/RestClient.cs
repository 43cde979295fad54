using System.Net;

namespace RestClient_IsmLite
{
    /// <summary>
    /// Type of the 32-bit typing service's proxy; nothing in the program assigns or calls it yet.
    /// </summary>
    public interface ICall32BitDLL
    {
    }

    /// <summary>
    /// Checks that the registration server answers before its page is opened.
    /// </summary>
    public class RestClient
    {
        // True when the address answers with 200 OK; a refused connection, a timeout or an HTTP
        // error gives false.
        public bool CheckForServerStatus(string url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 10000;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
