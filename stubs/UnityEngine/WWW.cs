// Stand-in for Unity's WWW: reads file:// and localhost URLs only; any other host is unreachable
// here, as a device without a network would find it.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction
    {
        public string text { get; private set; }
        public string error { get; private set; }
        public int bytesDownloaded { get; private set; }

        public WWW(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) text = File.ReadAllText(uri.LocalPath);
                else if (uri.IsLoopback) using (var client = new HttpClient()) text = client.GetStringAsync(uri).Result;
                else error = "Cannot resolve destination host";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            bytesDownloaded = text == null ? 0 : System.Text.Encoding.UTF8.GetByteCount(text);
        }

        public override bool keepWaiting { get { return false; } }
    }
}
