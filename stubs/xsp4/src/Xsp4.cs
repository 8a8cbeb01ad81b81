// Stand-in for Debian's xsp4 (package mono-xsp4 4.2), the ASP.NET web server that does not start
// on Mono 6.8: its server class refers to TLS types (Mono.Security.Protocol.Tls) that Mono 6
// removed. It takes xsp4's options --address, --port and --root (--nonstop and others are
// accepted and ignored: it always runs until it is stopped), hosts the ASP.NET application of
// --root in an application domain of its own (System.Web.Hosting.ApplicationHost) with that
// folder as the current directory, and serves it over HTTP through HttpListener. The application
// domain loads this program from the application's bin/ folder, so it runs from there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace Xsp4StandIn
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string address = "0.0.0.0";
            string port = "8080";
            string root = ".";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--address")
                {
                    address = args[++i];
                }
                else if (args[i] == "--port")
                {
                    port = args[++i];
                }
                else if (args[i] == "--root")
                {
                    root = args[++i];
                }
            }
            root = Path.GetFullPath(root);
            Environment.CurrentDirectory = root;
            CHost host = (CHost)ApplicationHost.CreateApplicationHost(typeof(CHost), "/", root);
            string prefix = string.Format("http://{0}:{1}/", address, port);
            Console.WriteLine("Listening on {0}, root {1}", prefix, root);
            host.Run(prefix);
            return 0;
        }
    }

    /// <summary>
    /// Lives in the application's domain and hands each HTTP request to ASP.NET.
    /// </summary>
    public class CHost : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Run(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            while (true)
            {
                HttpRuntime.ProcessRequest(new CWorkerRequest(listener.GetContext()));
            }
        }
    }

    /// <summary>
    /// One request: ASP.NET reads it from HttpListener, and its answer is sent back at the end.
    /// </summary>
    public class CWorkerRequest : SimpleWorkerRequest
    {
        private HttpListenerContext m_Context;
        private MemoryStream m_Body = new MemoryStream();

        public CWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), null)
        {
            m_Context = context;
        }

        public override string GetHttpVerbName()
        {
            return m_Context.Request.HttpMethod;
        }

        public override string GetRemoteAddress()
        {
            return m_Context.Request.RemoteEndPoint.Address.ToString();
        }

        public override int GetRemotePort()
        {
            return m_Context.Request.RemoteEndPoint.Port;
        }

        public override string GetLocalAddress()
        {
            return m_Context.Request.LocalEndPoint.Address.ToString();
        }

        public override int GetLocalPort()
        {
            return m_Context.Request.LocalEndPoint.Port;
        }

        public override string GetKnownRequestHeader(int index)
        {
            return m_Context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return m_Context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in m_Context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                {
                    headers.Add(new string[] { name, m_Context.Request.Headers[name] });
                }
            }
            return headers.ToArray();
        }

        public override int ReadEntityBody(byte[] buffer, int size)
        {
            return m_Context.Request.InputStream.Read(buffer, 0, size);
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            m_Context.Response.StatusCode = statusCode;
            m_Context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        /// <summary>
        /// HttpListener sets the length itself when the body is sent at the end.
        /// </summary>
        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (!name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                && !name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
            {
                m_Context.Response.Headers.Add(name, value);
            }
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            m_Body.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                byte[] data = new byte[length];
                file.Position = offset;
                SendResponseFromMemory(data, file.Read(data, 0, (int)length));
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            m_Context.Response.ContentLength64 = m_Body.Length;
            m_Body.WriteTo(m_Context.Response.OutputStream);
            m_Context.Response.Close();
        }
    }
}
