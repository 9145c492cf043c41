// Stand-in for IIS: serves an ASP.NET folder (PAMerp.asmx, Web.config, bin/) on http://127.0.0.1:<port>/.
// Debian's xsp4 does not start under Mono 6.8, so each HttpListener request goes to HttpRuntime.ProcessRequest.
// Start: mono AsmxHost.exe <port> <folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

public class AsmxHost : MarshalByRefObject
{
    public static void Main(string[] args)
    {
        string folder = Path.GetFullPath(args[1]);
        // ApplicationHost loads the host type from the folder's bin/.
        File.Copy(typeof(AsmxHost).Assembly.Location, Path.Combine(folder, "bin", "AsmxHost.exe"), true);
        var host = (AsmxHost)ApplicationHost.CreateApplicationHost(typeof(AsmxHost), "/", folder);
        host.Listen("http://127.0.0.1:" + args[0] + "/");
    }

    public override object InitializeLifetimeService() => null;

    public void Listen(string prefix)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Listening on " + prefix);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => HttpRuntime.ProcessRequest(new Request(context)));
        }
    }

    class Request : SimpleWorkerRequest
    {
        readonly HttpListenerContext c;
        public Request(HttpListenerContext c) : base(c.Request.Url.AbsolutePath.TrimStart('/'), c.Request.Url.Query.TrimStart('?'), null) { this.c = c; }
        public override string GetHttpVerbName() => c.Request.HttpMethod;
        public override int GetLocalPort() => c.Request.LocalEndPoint.Port;
        public override string GetKnownRequestHeader(int index) => c.Request.Headers[GetKnownRequestHeaderName(index)];
        public override string GetUnknownRequestHeader(string name) => c.Request.Headers[name];
        public override string[][] GetUnknownRequestHeaders() => c.Request.Headers.AllKeys.Select(k => new[] { k, c.Request.Headers[k] }).ToArray();
        public override int ReadEntityBody(byte[] buffer, int size) => c.Request.InputStream.Read(buffer, 0, size);
        /// <summary>
        /// The status description is dropped, so HttpListener sends its standard reason phrase for
        /// the code, where IIS passes on the one ASP.NET set.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) => c.Response.StatusCode = statusCode;
        public override void SendKnownResponseHeader(int index, string value) => SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name == "Content-Length") c.Response.ContentLength64 = long.Parse(value);
            else if (name == "Content-Type") c.Response.ContentType = value;
            else if (name != "Transfer-Encoding" && name != "Connection") c.Response.AddHeader(name, value);
        }
        public override void SendResponseFromMemory(byte[] data, int length) => c.Response.OutputStream.Write(data, 0, length);
        public override void FlushResponse(bool finalFlush) => c.Response.OutputStream.Flush();
        public override void EndOfRequest() => c.Response.Close();
    }
}
