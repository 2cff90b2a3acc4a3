// Stand-in for the school cloud server that SylaTra logs in to, uploads to and lists from
// (LCServer, LCDocumentNode, LCAppList). Usage: CloudServer <port> [data folder, default "data"].
// It answers on http://127.0.0.1:<port>/, so SylaTra's ServerAddress is "http://127.0.0.1:<port>".
// The data folder holds users.txt (one "account,password" a line, password in plain text; the server
// compares its MD5 with the one the client sends), storage/ (uploads, a folder per account with an
// index.json), recommend/ (recommended resources, sub-folders are subjects), apps/ (app zip files) and
// upgrade/ (setup files named by their version number, e.g. 150301.exe; the highest is the newest);
// "x.png" next to "x.<ext>" in recommend/ or apps/ is that item's picture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Text.Unicode;

namespace CloudServer
{
    public class Doc
    {
        public int id { get; set; }
        public string create_at { get; set; }
        public string path { get; set; }
        public long user_id { get; set; }
        public string type { get; set; }
        public string origin_name { get; set; }
    }

    public static class Program
    {
        static string data, prefix;
        static readonly Dictionary<string, (string account, long id)> tokens = new();
        static readonly JsonSerializerOptions json = new() { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
        static readonly string[] served = { "storage", "recommend", "apps", "upgrade" };

        public static void Main(string[] args)
        {
            prefix = $"http://127.0.0.1:{int.Parse(args[0])}/";
            data = Path.GetFullPath(args.Length > 1 ? args[1] : "data");
            foreach (string d in served) Directory.CreateDirectory(Path.Combine(data, d));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"CloudServer on {prefix}, data in {data}");
            while (true)
            {
                var ctx = listener.GetContext();
                try { Handle(ctx); ctx.Response.Close(); }
                catch (Exception e) { Console.WriteLine(e.Message); ctx.Response.Abort(); }
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            Console.WriteLine($"{ctx.Request.HttpMethod} {path}");
            if (ctx.Request.HttpMethod == "GET") { Serve(ctx.Response, path); return; }
            var ms = new MemoryStream();
            ctx.Request.InputStream.CopyTo(ms);
            byte[] file = null;
            string fileName = null;
            var form = path == "/upload" ? Multipart(ms.ToArray(), ctx.Request.ContentType, out file, out fileName) : Form(ms.ToArray());
            bool online = tokens.TryGetValue(form.GetValueOrDefault("token") ?? "", out var user);
            object answer = path switch
            {
                "/login" => Login(form.GetValueOrDefault("account"), form.GetValueOrDefault("password")),
                "/logout" or "/upload" or "/getresource" or "/getfolderandfile" or "/getrecommendresource" or "/getappinfo" when !online
                    => new { ret = 1, msg = "令牌无效" },
                "/logout" => new { ret = tokens.Remove(form["token"]) ? 0 : 1, msg = "已退出" },
                "/upload" => Upload(user, form.GetValueOrDefault("contentType"), fileName, file),
                "/getresource" => new { ret = 0, msg = "成功", list = Docs(user.account) },
                "/getfolderandfile" => Folder(user.account, form.GetValueOrDefault("folder_id")),
                "/getrecommendresource" => new { ret = 0, msg = "成功", list = Listing("recommend").Select(r => new {
                    subject = Path.GetDirectoryName(Path.GetRelativePath(Path.Combine(data, "recommend"), r.file)).Replace('\\', '/'),
                    name = Path.GetFileNameWithoutExtension(r.file), url = Url(r.file), type = Path.GetExtension(r.file).TrimStart('.'),
                    create_at = Time(File.GetLastWriteTime(r.file)), picurl = r.pic }) },
                // app_id is the zip's place in name order; the client installs an app into App<app_id>.
                "/getappinfo" => new { ret = 0, msg = "成功", list = Listing("apps").Select((a, i) => new {
                    app_id = i + 1, app_name = Path.GetFileNameWithoutExtension(a.file), app_url = Url(a.file), app_picurl = a.pic }) },
                "/getupgrade" => Upgrade(),
                _ => null
            };
            if (answer == null) { ctx.Response.StatusCode = 404; return; }
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(answer, json);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes);
        }

        static object Login(string account, string password)
        {
            string[] lines = File.ReadAllLines(Path.Combine(data, "users.txt"));
            for (int i = 0; i < lines.Length; i++)
            {
                string[] u = lines[i].Split(',', 2);
                if (u.Length < 2 || u[0] != account || Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(u[1]))) != password)
                    continue;
                string token = Guid.NewGuid().ToString("N"), dir = Path.Combine(data, "storage", account);
                int isFirstLogin = Directory.Exists(dir) ? 0 : 1;
                Directory.CreateDirectory(dir);
                tokens[token] = (account, i + 1);
                return new { ret = 0, msg = "登录成功", body = new { isFirstLogin, token, user = new { id = (long)(i + 1), name = account, nickName = account, account } } };
            }
            return new { ret = 2, msg = "账号或密码错误" };
        }

        static object Upload((string account, long id) user, string contentType, string fileName, byte[] file)
        {
            if (file == null) return new { ret = 3, msg = "没有文件" };
            var docs = Docs(user.account);
            int id = docs.Count == 0 ? 1 : docs.Max(d => d.id) + 1;
            string name = Path.GetFileName(fileName.Replace('\\', '/')), stored = $"storage/{user.account}/{id}_{name}";
            File.WriteAllBytes(Path.Combine(data, stored), file);
            docs.Add(new Doc { id = id, create_at = Time(DateTime.Now), path = stored, user_id = user.id, type = contentType, origin_name = name });
            File.WriteAllBytes(Path.Combine(data, "storage", user.account, "index.json"), JsonSerializer.SerializeToUtf8Bytes(docs, json));
            return new { ret = 0, msg = "上传成功" };
        }

        // Uploads have no folders, so the root (folder_id 0) holds every file and other folders don't exist.
        static object Folder(string account, string folderId)
        {
            if (folderId != "0") return new { ret = 4, msg = "文件夹不存在" };
            var files = Docs(account).Select(d => new { d.id, file_org_name = Path.GetFileNameWithoutExtension(d.origin_name), d.create_at, type_id = 1, file_path = Url(Path.Combine(data, d.path)), file_type = d.type });
            return new { ret = 0, msg = "成功", folderlist = Array.Empty<object>(), filelist = files };
        }

        static object Upgrade()
        {
            var files = Directory.GetFiles(Path.Combine(data, "upgrade"))
                .Select(f => (file: f, version: int.TryParse(Path.GetFileNameWithoutExtension(f), out int v) ? v : (int?)null))
                .Where(u => u.version != null).ToList();
            if (files.Count == 0) return new { ret = 1, msg = "没有升级文件" };
            var newest = files.MaxBy(u => u.version);
            return new { ret = 0, msg = "成功", newest.version, url = Url(newest.file) };
        }

        static List<Doc> Docs(string account)
        {
            string index = Path.Combine(data, "storage", account, "index.json");
            return File.Exists(index) ? JsonSerializer.Deserialize<List<Doc>>(File.ReadAllBytes(index)) : new List<Doc>();
        }

        static List<(string file, string pic)> Listing(string folder)
        {
            var all = Directory.GetFiles(Path.Combine(data, folder), "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
            var pics = all.Where(f => !f.EndsWith(".png")).Select(f => Path.ChangeExtension(f, ".png")).Where(all.Contains).ToList();
            return all.Except(pics).Select(f => (f, pics.Contains(Path.ChangeExtension(f, ".png")) ? Url(Path.ChangeExtension(f, ".png")) : "")).ToList();
        }

        static string Url(string file) =>
            prefix + string.Join("/", Path.GetRelativePath(data, file).Replace('\\', '/').Split('/').Select(Uri.EscapeDataString));

        static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");

        static void Serve(HttpListenerResponse resp, string path)
        {
            string full = Path.GetFullPath(Path.Combine(data, path.TrimStart('/')));
            if (!served.Any(d => full.StartsWith(Path.Combine(data, d) + Path.DirectorySeparatorChar)) || !File.Exists(full))
            {
                resp.StatusCode = 404;
                return;
            }
            using var fs = File.OpenRead(full);
            resp.ContentType = "application/octet-stream";
            resp.ContentLength64 = fs.Length;
            fs.CopyTo(resp.OutputStream);
        }

        // The client writes "a=1&b=2" with URL-encoded values, decoded here as a form parser does.
        static Dictionary<string, string> Form(byte[] body)
        {
            var form = new Dictionary<string, string>();
            foreach (string[] p in Encoding.UTF8.GetString(body).Split('&').Select(p => p.Split('=', 2)).Where(p => p.Length == 2))
                form[WebUtility.UrlDecode(p[0])] = WebUtility.UrlDecode(p[1]);
            return form;
        }

        // LCServer.Upload: every part starts with "\r\n--boundary", the file part carries filename="..." in UTF-8.
        // A body that starts with "--boundary" (curl -F) gets the CRLF put in front.
        static Dictionary<string, string> Multipart(byte[] body, string contentType, out byte[] file, out string fileName)
        {
            body = [.. "\r\n"u8, .. body];
            var form = new Dictionary<string, string>();
            file = null;
            fileName = null;
            byte[] delim = Encoding.UTF8.GetBytes("\r\n--" + contentType.Substring(contentType.IndexOf("boundary=") + 9));
            int pos = body.AsSpan().IndexOf(delim);
            while (pos >= 0)
            {
                int start = pos + delim.Length, length = body.AsSpan(start).IndexOf(delim);
                if (length < 0) break;
                var part = body.AsSpan(start, length);
                int sep = part.IndexOf("\r\n\r\n"u8);
                string head = Encoding.UTF8.GetString(part[..sep]);
                var fn = Regex.Match(head, "filename=\"(.*)\"");
                if (fn.Success) { fileName = fn.Groups[1].Value; file = part[(sep + 4)..].ToArray(); }
                else form[Regex.Match(head, "; name=\"([^\"]*)\"").Groups[1].Value] = Encoding.UTF8.GetString(part[(sep + 4)..]);
                pos = start + length;
            }
            return form;
        }
    }
}
