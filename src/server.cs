using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using printReceipt;
using rest;

namespace meraSerwer
{
    public class server
    {
        private HttpListener listener = new HttpListener();

        static server()
        {
            // Code page 1250 is not built into .NET; this provider adds it.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Opens the listener on the address, such as http://localhost:8080/.
        /// </summary>
        public server(string address)
        {
            listener.Prefixes.Add(address);
            listener.Start();
        }

        /// <summary>
        /// Answers the requests one at a time: /OpenDrawer with its two JSON fields, any other
        /// path through other.OtherFunction.
        /// </summary>
        public void Run()
        {
            json js = new json();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                main.info = "";
                string body;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding))
                {
                    body = reader.ReadToEnd();
                }

                PrintResult pr;
                if (ctx.Request.Url.AbsolutePath == "/OpenDrawer")
                {
                    Connection conn = js.Deserialize<Connection>(GetParam(body, "Connection"));
                    OpenDrawer o = js.Deserialize<OpenDrawer>(GetParam(body, "OpenDrawer"));
                    if (conn == null || o == null)
                    {
                        // json has already put the reason into main.info.
                        pr = new PrintResult();
                        pr.err = -1;
                    }
                    else
                    {
                        pr = new other().OpenDrawer(conn, o);
                    }
                }
                else
                {
                    pr = new other().OtherFunction(body);
                }

                string result = js.JsonSerializerStr(pr);
                Console.WriteLine(result + " " + main.info);
                byte[] answer = Encoding.UTF8.GetBytes(result);
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = answer.Length;
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>
        /// The URL-decoded value of one field of a form-urlencoded body; null when it is absent.
        /// </summary>
        public static string GetParam(string post, string name)
        {
            return HttpUtility.ParseQueryString(post)[name];
        }

        /// <summary>
        /// The text as Windows-1250 bytes, each byte held in one char of the returned string.
        /// </summary>
        public static string UnicodeToWin1250(string s)
        {
            // Latin1 turns each byte into the char of the same number.
            return Encoding.Latin1.GetString(Encoding.GetEncoding(1250).GetBytes(s));
        }
    }
}
