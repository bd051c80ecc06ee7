// Stand-in for the licence server, which is outside code: it listens on the address that
// Shared.Licensing.dll.config names and refuses every request, whatever the key.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace LicenseServer
{
    public static class Program
    {
        public static void Main()
        {
            string url = ConfigurationManager.AppSettings["LicenseServerUrl"];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on " + url);
            while (true)
            {
                Refuse(listener.GetContext(), Console.Out);
            }
        }

        public static void Refuse(HttpListenerContext context, TextWriter log)
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
            {
                log.WriteLine("refused: " + WebUtility.UrlDecode(reader.ReadToEnd()));
            }
            byte[] answer = Encoding.UTF8.GetBytes("refused");
            context.Response.StatusCode = 403;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }
}
