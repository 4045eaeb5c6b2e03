// Stand-in for the vendor's ICCID / update server, which cannot be had here (not the vendor's code).
// Written from ZalveNix's ICCIDHelper calls: a plain HTTP server on 127.0.0.1 answering POST
// <prefix>/api/Api.svc/geticcid and GetLastVinLoaderVersion with the JSON bodies ICCIDHelper sends.
// Its data files (users.txt, iccids.txt, versions.txt) are read from its own folder at each request.
// Start: mono IccidServer.exe <port>; the program then needs server_url=http://127.0.0.1:<port>/api/Api.svc/
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace IccidServer
{
    public static class Server
    {
        public const string ServicePath = "/api/Api.svc/";
        static JavaScriptSerializer json = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };

        static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono IccidServer.exe <port>");
                return 2;
            }
            Start(port, AppDomain.CurrentDomain.BaseDirectory);
            Console.WriteLine("IccidServer: http://127.0.0.1:{0}{1} (Ctrl+C stops it)", port, ServicePath);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>Listens on http://127.0.0.1:port/ until the returned listener is stopped.</summary>
        public static HttpListener Start(int port, string dataFolder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch { break; }
                    try { Answer(ctx, dataFolder); }
                    catch (Exception ex) { Console.Error.WriteLine(ex); }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext ctx, string dataFolder)
        {
            string path = ctx.Request.Url.AbsolutePath, method = path.Substring(path.LastIndexOf('/') + 1);
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            object reply = null;
            if (ctx.Request.HttpMethod == "POST" && path.Equals(ServicePath + method, StringComparison.OrdinalIgnoreCase))
            {
                if (method.Equals("geticcid", StringComparison.OrdinalIgnoreCase)) reply = GetIccid(body, dataFolder);
                else if (method.Equals("GetLastVinLoaderVersion", StringComparison.OrdinalIgnoreCase)) reply = GetLastVersion(body, dataFolder);
            }
            Console.WriteLine("[{0:HH:mm:ss}] {1} {2} {3}", DateTime.Now, ctx.Request.HttpMethod, path, body);
            ctx.Response.StatusCode = reply == null ? 404 : 200;
            byte[] data = Encoding.UTF8.GetBytes(reply == null ? "" : json.Serialize(reply));
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// Parses the body and checks its login and password against users.txt; returns null and
        /// sets error to "Error" (unreadable body) or "NoAuth" (unknown login or wrong password).
        /// </summary>
        static Dictionary<string, object> Read(string body, string dataFolder, string field, out string error)
        {
            Dictionary<string, object> req = null;
            try { req = json.Deserialize<Dictionary<string, object>>(body); } catch { }
            error = null;
            if (req == null || !(req.ContainsKey("login") && req.ContainsKey("password") && req.ContainsKey(field))) error = "Error";
            else if (!Lines(dataFolder, "users.txt", 2).Any(u => u[0] == req["login"] as string && u[1] == req["password"] as string)) error = "NoAuth";
            return error == null ? req : null;
        }

        /// <summary>
        /// idents holds ICCIDHelper.GetStringForUpload's records ("imei=vin=...;imei2=..."); the
        /// answer is "imei=iccid;..." for each record whose IMEI iccids.txt knows.
        /// </summary>
        static object GetIccid(string body, string dataFolder)
        {
            string error;
            var req = Read(body, dataFolder, "idents", out error);
            if (req == null) return error;
            var known = new Dictionary<string, string>();
            foreach (var l in Lines(dataFolder, "iccids.txt", 2)) known[l[0]] = l[1];
            var found = new List<string>();
            foreach (string rec in Convert.ToString(req["idents"]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string imei = rec.Split('=')[0].Trim();
                if (known.ContainsKey(imei)) found.Add(imei + "=" + known[imei]);
            }
            return string.Join(";", found);
        }

        /// <summary>
        /// Answers an FTAutosVinLoaderHistory: currentVersion is the highest version in versions.txt,
        /// history the versions newer than the body's "current", newest first.
        /// </summary>
        static object GetLastVersion(string body, string dataFolder)
        {
            string error;
            var req = Read(body, dataFolder, "current", out error);
            if (req == null) return new Dictionary<string, object> { { "currentVersion", null }, { "history", new object[0] }, { "result", error } };
            var versions = Lines(dataFolder, "versions.txt", 4).OrderByDescending(v => Number(v[0])).ToList();
            double current = Number(Convert.ToString(req["current"]));
            return new Dictionary<string, object>
            {
                { "currentVersion", versions.Count > 0 ? versions[0][0] : null },
                { "history", versions.Where(v => Number(v[0]) > current).Select(v => new Dictionary<string, object>
                    { { "version", v[0] }, { "priority", int.Parse(v[1]) }, { "textRus", v[2] }, { "textEng", v[3] } }).ToList() },
                { "result", "Ok" }
            };
        }

        /// <summary>A version as the program compares it: "1,25" and "1.25" are 1.25; unreadable is 0.</summary>
        static double Number(string version)
        {
            double d;
            return double.TryParse((version ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        /// <summary>The ';'-separated lines of a data file with the given field count; '#' lines are comments.</summary>
        static IEnumerable<string[]> Lines(string dataFolder, string file, int fields)
        {
            return File.ReadAllLines(Path.Combine(dataFolder, file), Encoding.UTF8)
                .Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(new[] { ';' }, fields))
                .Where(f => f.Length == fields);
        }
    }
}
