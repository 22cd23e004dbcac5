// Stand-in for the tax-services platform's server, which can't be had here. It is no copy of the
// real server: it answers only the calls the client's code makes, over HttpListener, from the data
// it is given (the package folder it is started with) and from what the client sent it before
// (tokens it issued, uploads). Each area's calls live in a partial file PlatformServer.<Area>.cs:
// a method marked [Call("name")] answers the request whose last path segment is "name";
// a method marked [Business("name")] answers a RequestDataHelper envelope whose head.business is
// "name" (any path). Run: mono PlatformServer.exe <port> <package folder> [EtimWebService port]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    /// <summary>Marks a handler of the call whose URL ends with Name. Auth: needs a valid accessToken header (else 401).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CallAttribute : Attribute
    {
        public CallAttribute(string name) { Name = name; }
        public string Name { get; }
        public bool Auth { get; set; }
    }

    /// <summary>Marks a handler of a RequestData envelope with head.business = Name. The method gets the
    /// call and body.content parsed, and returns the reply's body.content (serialised if not a string).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class BusinessAttribute : Attribute
    {
        public BusinessAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A business handler throws this for a returnCode other than "0000".</summary>
    public class BusinessException : Exception
    {
        public BusinessException(string code, string msg) : base(msg) { Code = code; }
        public string Code { get; }
    }

    /// <summary>One request as the handlers see it.</summary>
    public class Call
    {
        public string Method;
        public string Name;
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public string Body;
        public string BaseUrl;
        JToken _json;
        /// <summary>The body parsed as JSON (null when it isn't JSON).</summary>
        public JToken Json
        {
            get
            {
                if (_json == null && !string.IsNullOrWhiteSpace(Body))
                {
                    try { _json = JToken.Parse(Body); } catch (JsonException) { }
                }
                return _json;
            }
        }
        public string Header(string name) { return Headers[name]; }
        /// <summary>A value from the query string, else from the JSON body, else from a form (a=1&amp;b=2) body.</summary>
        public string Value(string name)
        {
            string v = Query[name];
            if (v == null && Json is JObject o && o[name] != null) v = (string)o[name];
            if (v == null && Json == null)
                v = (Body ?? "").Split('&').Select(kv => kv.Split('=')).Where(kv => kv.Length > 1 && kv[0] == name)
                    .Select(kv => Uri.UnescapeDataString(kv[1])).FirstOrDefault();
            return v;
        }
    }

    /// <summary>One reply: status code, content type and body.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public byte[] Body = new byte[0];
        public string FilePath;

        public static Reply Json(object o, int status = 200)
        {
            string s = o as string ?? JsonConvert.SerializeObject(o);
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(s) };
        }
        public static Reply Text(string s, int status = 200, string contentType = "text/plain; charset=utf-8")
        {
            return new Reply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(s ?? "") };
        }
        public static Reply File(string path)
        {
            return new Reply { ContentType = "application/octet-stream", FilePath = path };
        }
        /// <summary>The {status, message, data} shape of the 143 channel (ReturnDataModelNew, JWTModel, ...).</summary>
        public static Reply Status143(string status, string message, object data = null)
        {
            return Json(new { status, message, data });
        }
    }

    public partial class PlatformServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, KeyValuePair<CallAttribute, MethodInfo>> _calls = new Dictionary<string, KeyValuePair<CallAttribute, MethodInfo>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, MethodInfo> _businesses = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The listening prefix, e.g. http://127.0.0.1:8143/ .</summary>
        public string Url { get; }
        /// <summary>The folder whose files are the packages this server offers.</summary>
        public string PackageFolder { get; }
        /// <summary>When set, each request is written here as one line.</summary>
        public TextWriter Log { get; set; }

        public PlatformServer(string url, string packageFolder)
        {
            Url = url.EndsWith("/") ? url : url + "/";
            PackageFolder = Path.GetFullPath(packageFolder);
            foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (CallAttribute a in m.GetCustomAttributes<CallAttribute>())
                    _calls[a.Name] = new KeyValuePair<CallAttribute, MethodInfo>(a, m);
                foreach (BusinessAttribute a in m.GetCustomAttributes<BusinessAttribute>())
                    _businesses[a.Name] = m;
            }
            _listener.Prefixes.Add(Url);
        }

        /// <summary>Starts a server on a free loopback port (for tests).</summary>
        public static PlatformServer StartOnFreePort(string packageFolder)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            PlatformServer server = new PlatformServer("http://127.0.0.1:" + port + "/", packageFolder);
            server.Start();
            return server;
        }

        public void Start()
        {
            Directory.CreateDirectory(PackageFolder);
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "PlatformServer" }.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening) _listener.Stop();
            _listener.Close();
        }

        public void Dispose() { Stop(); }

        void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            Reply reply;
            Call call = null;
            try
            {
                call = ReadCall(ctx.Request);
                reply = Dispatch(call);
            }
            catch (Exception ex)
            {
                reply = Reply.Text(ex.ToString(), 500);
            }
            try
            {
                HttpListenerResponse res = ctx.Response;
                res.StatusCode = reply.Status;
                res.ContentType = reply.ContentType;
                if (reply.FilePath != null)
                {
                    using (FileStream fs = System.IO.File.OpenRead(reply.FilePath))
                    {
                        res.ContentLength64 = fs.Length;
                        fs.CopyTo(res.OutputStream);
                    }
                }
                else
                {
                    res.ContentLength64 = reply.Body.Length;
                    res.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                }
                res.OutputStream.Close();
                Log?.WriteLine("{0} {1} {2} -> {3}", DateTime.Now.ToString("HH:mm:ss"), ctx.Request.HttpMethod, ctx.Request.Url.PathAndQuery, reply.Status);
            }
            catch (Exception) { }
        }

        static Call ReadCall(HttpListenerRequest req)
        {
            string body;
            using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            return new Call
            {
                Method = req.HttpMethod,
                Path = path,
                Name = path.TrimEnd('/').Split('/').Last(),
                Query = req.QueryString,
                Headers = req.Headers,
                Body = body,
                BaseUrl = req.Url.GetLeftPart(UriPartial.Authority) + "/",
            };
        }

        Reply Dispatch(Call call)
        {
            // A RequestDataHelper envelope: {head{business,...}, body{content}}, whatever the path.
            if (call.Json is JObject env && env["head"] is JObject head && head["business"] != null)
                return Business(call, head, env);

            if (call.Path.StartsWith("/packages/", StringComparison.OrdinalIgnoreCase))
                return Download(call.Path.Substring("/packages/".Length));

            if (!_calls.TryGetValue(call.Name, out var handler))
                return Reply.Text("no such call: " + call.Name, 404);
            if (handler.Key.Auth && !CheckAccessToken(call.Header("accessToken")))
                return Reply.Status143("401", "accessToken无效或已过期", null).WithStatus(401);
            return (Reply)Invoke(handler.Value, call);
        }

        Reply Business(Call call, JObject head, JObject env)
        {
            string business = (string)head["business"];
            string code = "0000", msg = "成功", content = null;
            if (!_businesses.TryGetValue(business, out MethodInfo m))
            {
                code = "9999";
                msg = "未知的业务：" + business;
            }
            else
            {
                JToken arg = null;
                string raw = (string)env["body"]?["content"];
                if (!string.IsNullOrEmpty(raw)) arg = JToken.Parse(raw);
                try
                {
                    object r = Invoke(m, call, arg);
                    content = r as string ?? (r == null ? null : JsonConvert.SerializeObject(r));
                }
                catch (BusinessException bex)
                {
                    code = bex.Code;
                    msg = bex.Message;
                }
            }
            return Reply.Json(new
            {
                head = new
                {
                    appName = (string)head["appName"],
                    serverAppName = (string)head["serverAppName"],
                    userName = (string)head["userName"],
                    sessionId = (string)head["sessionId"],
                    business,
                    requestTime = (string)head["requestTime"],
                    responseTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    returnCode = code,
                    returnMsg = msg,
                    version = (string)head["version"],
                },
                body = new { content },
            });
        }

        object Invoke(MethodInfo m, params object[] args)
        {
            try { return m.Invoke(this, args.Take(m.GetParameters().Length).ToArray()); }
            catch (TargetInvocationException tie) when (tie.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(tie.InnerException).Throw();
                throw;
            }
        }

        /// <summary>mono PlatformServer.exe [port] [package folder] [EtimWebService port]</summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8143;
            string folder = args.Length > 1 ? args[1] : "packages";
            using (PlatformServer server = new PlatformServer("http://127.0.0.1:" + port + "/", folder))
            {
                server.Log = Console.Out;
                if (args.Length > 2) server.EtimPort = int.Parse(args[2]);
                server.Start();
                Console.WriteLine("Platform stand-in on {0}, packages from {1}", server.Url, server.PackageFolder);
                foreach (Package p in server.Packages())
                    Console.WriteLine("  {0} {1} {2} {3} bytes{4}", p.ProductId, p.Version, p.Md5, p.Size, p.Silent ? " (silent)" : "");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }

    public static class ReplyExtensions
    {
        public static Reply WithStatus(this Reply r, int status) { r.Status = status; return r; }
    }
}
