// Stand-in for the feedback web service (the SOAP service FeedBack.Service calls): not the real
// server. It listens on this machine only, answers the five operations with empty SOAP responses,
// and records what each call carried: one line per call, the operation then each field as
// name=value (nested records flattened), in memory and, when given, in a log file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace FeedBackServer
{
    public class FeedBackServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string logFile;
        public readonly List<string> Received = new List<string>();

        /// <summary>
        /// prefix: an http://127.0.0.1:PORT/... address (loopback only).
        /// </summary>
        public FeedBackServer(string prefix, string logFile)
        {
            if (!new Uri(prefix).IsLoopback) throw new ArgumentException("The stand-in serves this machine only: " + prefix);
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            this.logFile = logFile;
        }

        public void Start()
        {
            listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { return; }
                try { answer(ctx); }
                catch (Exception ex) { Console.Error.WriteLine(ex); ctx.Response.StatusCode = 500; ctx.Response.Close(); }
            }
        }

        private void answer(HttpListenerContext ctx)
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            XElement call = XDocument.Parse(body).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            string op = call.Name.LocalName;
            string line = op + "\t" + string.Join("\t", call.Descendants().Where(e => !e.HasElements).Select(e => e.Name.LocalName + "=" + e.Value));
            lock (Received)
            {
                Received.Add(line);
                if (logFile != null) File.AppendAllText(logFile, line + Environment.NewLine);
            }
            string response = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + op + "Response xmlns=\"http://tempuri.org/\" /></soap:Body></soap:Envelope>";
            byte[] bytes = Encoding.UTF8.GetBytes(response);
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// FeedBackServer.exe [PREFIX [LOGFILE]]: serves until Enter or the process ends.
        /// </summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8931/FeedBack/";
            FeedBackServer server = new FeedBackServer(prefix, args.Length > 1 ? args[1] : "feedback.log");
            server.Start();
            Console.WriteLine("Feedback stand-in on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
