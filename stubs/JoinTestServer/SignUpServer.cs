// Stand-in for the maker's beta-test sign-up server, which cannot be had. JoinTest posts its
// form through AppData.SendPostReq to the URL of the App.config appSetting "SignUpUrl"
// (http://localhost:8765/); this program listens there, checks the form and answers as the
// caller expects: "1" when the sign-up is accepted, otherwise an error text that JoinTest shows.
// Nothing is stored. Run it with `dotnet run --project stubs/JoinTestServer`.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace JoinTestServer
{
    /// <summary>
    /// A tiny HTTP listener that judges posted beta-test sign-up forms.
    /// </summary>
    public static class SignUpServer
    {
        /// <summary>
        /// The address the program listens on, the one App.config names.
        /// </summary>
        public const string DefaultPrefix = "http://localhost:8765/";

        /// <summary>
        /// Listens on DefaultPrefix until the process ends.
        /// </summary>
        public static void Main()
        {
            Start(DefaultPrefix);
            Console.WriteLine("Beta-test sign-up stand-in listening on " + DefaultPrefix + " (Ctrl+C to stop)");
            Task.Delay(-1).Wait();
        }

        /// <summary>
        /// Starts listening on prefix (e.g. "http://localhost:8765/") and answers every request
        /// in the background until the returned listener is stopped.
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() => Serve(listener));
            return listener;
        }

        /// <summary>
        /// Judges one sign-up form: the action must be "regTest", the email ("eml") must contain
        /// '@', and the code ("cd") and the installation id ("lh") must not be empty. Returns "1"
        /// when accepted, otherwise the reason.
        /// </summary>
        public static string Handle(NameValueCollection form)
        {
            if (form["action"] != "regTest")
            {
                return "Unknown action";
            }
            if (string.IsNullOrEmpty(form["eml"]) || !form["eml"].Contains('@'))
            {
                return "Invalid email address";
            }
            if (string.IsNullOrEmpty(form["cd"]))
            {
                return "Missing test code";
            }
            if (string.IsNullOrEmpty(form["lh"]))
            {
                return "Missing installation id";
            }
            return "1";
        }

        /// <summary>
        /// Answers requests one after the other: the body is read as a URL-encoded form and the
        /// reply is Handle's text. Ends when the listener is stopped.
        /// </summary>
        private static async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }

                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                byte[] reply = Encoding.UTF8.GetBytes(Handle(HttpUtility.ParseQueryString(body)));
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }
    }
}
