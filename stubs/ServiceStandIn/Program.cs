// Stand-in for the insurer's web services, FCM push and the picture host, used by tests and the example.
// Usage: ServiceStandIn.exe PORT PUSH_DIR PICTURE_DIR (policies.json is read from beside the exe).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using BelteDor.DataAccess;
using BelteDor.DataAccess.Object.API;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServiceStandIn
{
    public class PolicyRow
    {
        public string insurer_id { get; set; }
        public string car_license_no { get; set; }
        public string policy_no { get; set; }
        public string owner_first_name { get; set; }
        public string owner_last_name { get; set; }
        public string owner_mobile_no { get; set; }
    }

    public static class Program
    {
        private static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);
        private static List<PolicyRow> _policies;
        private static string _pushDir, _pictureDir;
        private static int _k4kNotices, _naNotices, _pushes;
        private static long _multicastId = DateTime.UtcNow.Ticks;

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: ServiceStandIn.exe PORT PUSH_DIR PICTURE_DIR");
                return 2;
            }
            int port = int.Parse(args[0]);
            _pushDir = Path.GetFullPath(args[1]);
            _pictureDir = Path.GetFullPath(args[2]);
            Directory.CreateDirectory(_pushDir);
            // Pushes already in the folder keep their numbers; new ones follow them.
            _pushes = Directory.GetFiles(_pushDir, "push-*.json").Length;
            string policyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "policies.json");
            _policies = JsonConvert.DeserializeObject<List<PolicyRow>>(File.ReadAllText(policyFile, Encoding.UTF8));

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("ready");
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private static void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            try
            {
                if (path.StartsWith("/pictures/", StringComparison.Ordinal) && (req.HttpMethod == "GET" || req.HttpMethod == "HEAD"))
                {
                    ServePicture(ctx, path.Substring("/pictures/".Length));
                    return;
                }
                string[] posts = { "/policy", "/notice/k4k", "/notice/na", "/fcm/send" };
                if (!posts.Contains(path))
                {
                    Reply(ctx, 404, "text/plain", "no such endpoint: " + path);
                    return;
                }
                if (req.HttpMethod != "POST")
                {
                    Reply(ctx, 405, "text/plain", "POST only");
                    return;
                }
                string body;
                using (var reader = new StreamReader(req.InputStream, Utf8))
                {
                    body = reader.ReadToEnd();
                }
                if (path == "/policy") Reply(ctx, 200, "application/json", CheckPolicy(body));
                else if (path == "/notice/k4k") Reply(ctx, 200, "application/json", IssueNotice("K4K", JsonConvert.DeserializeObject<K4KRequestData>(body)?.policyOwner));
                else if (path == "/notice/na") Reply(ctx, 200, "application/json", IssueNotice("NA", JsonConvert.DeserializeObject<NARequestData>(body)?.policyOwner));
                else RecordPush(ctx, body);
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is InvalidOperationException)
            {
                // A body that is not the JSON the service expects (JavaScriptSerializer throws
                // ArgumentException or InvalidOperationException, Newtonsoft JsonException).
                TryReply(ctx, 400, "bad request: " + ex.Message);
            }
            catch (Exception ex)
            {
                TryReply(ctx, 500, ex.ToString());
            }
        }

        // Policy check: the library posts a PolicyRequest with JavaScriptSerializer and reads
        // BaseResult<K4KResult> with JavaScriptSerializer. Both outcomes travel as HTTP 200.
        private static string CheckPolicy(string body)
        {
            var js = new JavaScriptSerializer();
            PolicyRequest request = js.Deserialize<PolicyRequest>(body);
            if (request == null) throw new ArgumentException("empty policy request");
            PolicyRow row = _policies.FirstOrDefault(p =>
                string.Equals(Norm(p.insurer_id), Norm(request.insurer_id), StringComparison.OrdinalIgnoreCase)
                && string.Equals(Norm(p.car_license_no), Norm(request.car_license_no), StringComparison.OrdinalIgnoreCase)
                && Norm(request.car_license_no) != "");
            var result = new BaseResult<K4KResult> { Result = new K4KResult() };
            if (row != null)
            {
                result.Result.result = new Result { success = "true" };
                result.Result.policy = new PolicyResult
                {
                    policy_no = row.policy_no,
                    owner_first_name = row.owner_first_name,
                    owner_last_name = row.owner_last_name,
                    owner_mobile_no = row.owner_mobile_no
                };
            }
            else
            {
                result.DataNotFound("not found");
                result.Result.result = new Result { success = "false", message = "not found" };
            }
            return js.Serialize(result);
        }

        private static string Norm(string s)
        {
            return new string((s ?? "").Where(c => !char.IsWhiteSpace(c) && c != '-').ToArray());
        }

        // Notice service: the library posts K4KRequestData / NARequestData and reads
        // BaseResult<K4KNotice> with Newtonsoft.
        private static string IssueNotice(string prefix, PolicyOwner owner)
        {
            var result = new BaseResult<K4KNotice>();
            if (owner != null && (!string.IsNullOrWhiteSpace(owner.policyNo) || !string.IsNullOrWhiteSpace(owner.carLicenseNo)))
            {
                int n = prefix == "K4K" ? Interlocked.Increment(ref _k4kNotices) : Interlocked.Increment(ref _naNotices);
                result.Result = new K4KNotice
                {
                    NoticeNumber = prefix + "-" + n.ToString("D6"),
                    NoticeDatetime = DateTime.Now,
                    success = true,
                    message = "notice issued for " + (string.IsNullOrWhiteSpace(owner.policyNo) ? "plate " + owner.carLicenseNo : "policy " + owner.policyNo)
                };
            }
            else
            {
                // StatusCode "200" with Message "false": the K4K call turns this into ThirdPartyErrorNoClaimNo.
                result.Message = "false";
                result.Result = new K4KNotice { success = false, message = "no policy owner (policy number or plate) in the request" };
            }
            return JsonConvert.SerializeObject(result);
        }

        // FCM legacy HTTP API: each payload is kept as push-NNNNNN.json; the answer is FCM's own shape.
        private static void RecordPush(HttpListenerContext ctx, string body)
        {
            // Authorization and other request headers are never read, and every send is answered
            // with HTTP 200; the FCM legacy API answers a missing or wrong server key with 401
            // instead.
            JObject payload = JObject.Parse(body);
            int n = Interlocked.Increment(ref _pushes);
            File.WriteAllText(Path.Combine(_pushDir, "push-" + n.ToString("D6") + ".json"), body, Utf8);
            long multicast = Interlocked.Increment(ref _multicastId);
            object answer;
            // Only the "to" field is looked at. A payload addressed with registration_ids, which
            // the FCM legacy API accepts for several tokens at once, gets a MissingRegistration
            // failure here. Any non-empty token counts as delivered, even one that FCM would
            // refuse as InvalidRegistration or NotRegistered.
            if (string.IsNullOrEmpty((string)payload["to"]))
            {
                answer = new { multicast_id = multicast, success = 0, failure = 1, canonical_ids = 0, results = new[] { new { error = "MissingRegistration" } } };
            }
            else
            {
                long ms = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
                string messageId = "0:" + ms + "%" + n.ToString("x8") + "f9fd7ecd";
                answer = new { multicast_id = multicast, success = 1, failure = 0, canonical_ids = 0, results = new[] { new { message_id = messageId } } };
            }
            Reply(ctx, 200, "application/json", JsonConvert.SerializeObject(answer));
        }

        // Picture host: the library appends the stored picture path to HostPicture / HostPictureConsumer.
        private static void ServePicture(HttpListenerContext ctx, string escapedPath)
        {
            string relative = Uri.UnescapeDataString(escapedPath).Replace('\\', '/').TrimStart('/');
            string full = Path.GetFullPath(Path.Combine(_pictureDir, relative));
            string root = _pictureDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (relative == "" || !full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
            {
                Reply(ctx, 404, "text/plain", "picture not found: " + relative);
                return;
            }
            byte[] bytes = File.ReadAllBytes(full);
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = ContentType(Path.GetExtension(full));
            ctx.Response.ContentLength64 = bytes.Length;
            if (ctx.Request.HttpMethod == "GET") ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private static string ContentType(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".webp": return "image/webp";
                case ".pdf": return "application/pdf";
                case ".txt": return "text/plain; charset=utf-8";
                case ".json": return "application/json; charset=utf-8";
                default: return "application/octet-stream";
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, string contentType, string text)
        {
            byte[] bytes = Utf8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private static void TryReply(HttpListenerContext ctx, int status, string text)
        {
            try { Reply(ctx, status, "text/plain", text); } catch (Exception) { ctx.Response.Abort(); }
        }
    }
}
