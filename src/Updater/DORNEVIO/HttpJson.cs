using System.Net;
using System.Text;

namespace Updater.DORNEVIO
{
    public static class HttpJson
    {
        /// <summary>
        /// GETs the url and reads its body as a JSON object; a failure throws.
        /// </summary>
        public static HashObject Get(string url)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return JsonStl.ToHashObject(client.DownloadString(url));
            }
        }
    }
}
