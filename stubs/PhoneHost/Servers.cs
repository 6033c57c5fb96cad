// The outside servers, on one HTTP listener on 127.0.0.1 at a free port:
//  - /rest/index.php and /static/fw/: a small working replacement of the Torvemex cloud. Accounts,
//    photos and firmware files are kept for real in the cloud folder.
//  - /graph/: a plain stand-in for Facebook's Graph API (profile, picture, feed).
//  - /maps/api/geocode/json: a plain stand-in for Google's reverse geocoder: the nearest of a few places.
// The app reaches them through environment variables read where each URL is defined.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PhoneHost
{
    public class Servers
    {
        public string BaseUrl { get; }
        public string Folder { get; }
        /// <summary>Messages posted to the Facebook feed.</summary>
        public List<string> Feed { get; } = new List<string>();

        readonly object m_lock = new object();

        // One listener for the process; it answers for the newest phone's servers.
        static HttpListener s_listener;
        static string s_base;
        static Servers s_current;

        public Servers(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "photos"));
            Directory.CreateDirectory(Path.Combine(folder, "fw"));
            s_current = this;
            if (s_listener == null)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                s_base = "http://127.0.0.1:" + port;
                s_listener = new HttpListener();
                s_listener.Prefixes.Add(s_base + "/");
                s_listener.Start();
                Task.Run(Serve);
            }
            BaseUrl = s_base;

            Environment.SetEnvironmentVariable("TORVEMEX_REST_URL", BaseUrl + "/rest/index.php?");
            Environment.SetEnvironmentVariable("TORVEMEX_CLOUD_URL", BaseUrl);
            Environment.SetEnvironmentVariable("TORVEMEX_FW_URL", BaseUrl + "/static/fw/latest.json");
            Environment.SetEnvironmentVariable("TORVEMEX_FWBIN_URL", BaseUrl + "/static/fw/");
            Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", BaseUrl + "/graph/");
            Environment.SetEnvironmentVariable("GOOGLE_GEOCODE_URL", BaseUrl + "/maps/api/geocode/json");
        }

        static async Task Serve()
        {
            while (s_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await s_listener.GetContextAsync(); }
                catch (Exception) { return; }
                var servers = s_current;
                _ = Task.Run(() => servers.Answer(ctx));
            }
        }

        async Task Answer(HttpListenerContext ctx)
        {
            int status = 200;
            byte[] body;
            try
            {
                var path = ctx.Request.Url.AbsolutePath;
                var query = System.Web.HttpUtility.ParseQueryString(ctx.Request.Url.Query);
                if (path == "/rest/index.php")
                    body = Json(Rest(query["request"], ctx.Request.HttpMethod == "POST" ? await Form(ctx.Request) : Fields(query)));
                else if (path.StartsWith("/static/fw/"))
                {
                    var file = Path.Combine(Folder, "fw", Path.GetFileName(path));
                    body = File.Exists(file) ? File.ReadAllBytes(file) : null;
                    if (body == null) status = 404;
                }
                else if (path.StartsWith("/graph/"))
                    body = Graph(path.Substring("/graph/".Length), query, ctx.Request.HttpMethod == "POST" ? await new StreamReader(ctx.Request.InputStream).ReadToEndAsync() : null);
                else if (path == "/maps/api/geocode/json")
                    body = Json(Geocode(query["latlng"]));
                else { status = 404; body = null; }
            }
            catch (Exception e) { status = 500; body = Encoding.UTF8.GetBytes(e.Message); }
            ctx.Response.StatusCode = status;
            if (body != null) await ctx.Response.OutputStream.WriteAsync(body, 0, body.Length);
            ctx.Response.Close();
        }

        static byte[] Json(object o) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o));

        static Dictionary<string, byte[]> Fields(System.Collections.Specialized.NameValueCollection query)
        {
            return query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => Encoding.UTF8.GetBytes(query[k]));
        }

        /// <summary>The parts of a multipart/form-data body, by name.</summary>
        static async Task<Dictionary<string, byte[]>> Form(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            await request.InputStream.CopyToAsync(body);
            var data = body.ToArray();
            var boundary = Encoding.ASCII.GetBytes("--" + request.ContentType.Split("boundary=")[1].Trim('"'));
            var parts = new Dictionary<string, byte[]>();
            var starts = new List<int>();
            for (int i = 0; i + boundary.Length <= data.Length; i++)
                if (data.AsSpan(i, boundary.Length).SequenceEqual(boundary)) starts.Add(i);
            for (int k = 0; k + 1 < starts.Count; k++)
            {
                int from = starts[k] + boundary.Length + 2, to = starts[k + 1] - 2;
                var text = Encoding.UTF8.GetString(data, from, to - from);
                int head = text.IndexOf("\r\n\r\n");
                var name = text.Substring(0, head).Split(';').Select(h => h.Trim()).First(h => h.StartsWith("name=")).Substring(5).Trim('"');
                int headBytes = Encoding.UTF8.GetByteCount(text.Substring(0, head + 4));
                parts[name] = data.Skip(from + headBytes).Take(to - from - headBytes).ToArray();
            }
            return parts;
        }

        // ---- Torvemex cloud ----

        class Account
        {
            public string userid, emailadress, username, password, snstype, snsid, displayphoto = "";
        }

        List<Account> Accounts()
        {
            var file = Path.Combine(Folder, "accounts.json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(file)) : new List<Account>();
        }

        void Save(List<Account> accounts) => File.WriteAllText(Path.Combine(Folder, "accounts.json"), JsonConvert.SerializeObject(accounts));

        static object Reply(string status, string msg, Account user = null, object result = null)
        {
            return new
            {
                status, msg,
                data = user == null ? null : new { user.userid, user.emailadress, user.username, displayname = user.username, user.displayphoto },
                result,
            };
        }

        object Rest(string request, Dictionary<string, byte[]> form)
        {
            Func<string, string> f = k => form.TryGetValue(k, out var v) ? Encoding.UTF8.GetString(v) : null;
            lock (m_lock)
            {
                var accounts = Accounts();
                switch (request)
                {
                    case "createAccount":
                        if (string.IsNullOrEmpty(f("email")) || string.IsNullOrEmpty(f("password"))) return Reply("Failure", "email and password are required");
                        if (accounts.Any(a => a.emailadress == f("email"))) return Reply("Already", "Already registered");
                        var created = new Account { userid = (accounts.Count + 1).ToString(), emailadress = f("email"), username = f("username"), password = f("password") };
                        accounts.Add(created);
                        Save(accounts);
                        return Reply("Success", "created", created);
                    case "login":
                        var user = accounts.FirstOrDefault(a => a.emailadress == f("email") && a.password == f("password"));
                        return user == null ? Reply("Failure", "wrong email or password") : Reply("Success", "logged in", user);
                    case "loginsns":
                        if (string.IsNullOrEmpty(f("snsid")) || string.IsNullOrEmpty(f("token"))) return Reply("Failure", "snsid and token are required");
                        var sns = accounts.FirstOrDefault(a => a.snstype == f("snstype") && a.snsid == f("snsid"));
                        if (sns == null)
                        {
                            sns = new Account { userid = (accounts.Count + 1).ToString(), username = f("username"), snstype = f("snstype"), snsid = f("snsid") };
                            accounts.Add(sns);
                            Save(accounts);
                        }
                        return Reply("Success", "logged in", sns);
                    case "updateAccount":
                        var update = accounts.FirstOrDefault(a => a.userid == f("userid"));
                        if (update == null) return Reply("Failure", "no such user");
                        update.username = f("username") ?? update.username;
                        if (form.TryGetValue("usericon", out var icon))
                        {
                            update.displayphoto = "/photos/icon_" + update.userid + ".jpg";
                            File.WriteAllBytes(Path.Combine(Folder, "photos", "icon_" + update.userid + ".jpg"), icon);
                        }
                        Save(accounts);
                        return Reply("Success", "updated", update);
                    case "createPhoto":
                        if (!form.TryGetValue("image", out var image) || image.Length == 0) return Reply("Failure", "no image");
                        var id = (Directory.GetFiles(Path.Combine(Folder, "photos"), "photo_*.jpg").Length + 1).ToString();
                        File.WriteAllBytes(Path.Combine(Folder, "photos", "photo_" + id + ".jpg"), image);
                        File.WriteAllText(Path.Combine(Folder, "photos", "photo_" + id + ".json"),
                            JsonConvert.SerializeObject(new { userid = f("user_id"), shared = f("shared_status") }));
                        return Reply("Success", "created", null, new { photoid = id, userid = f("user_id"), photopath = "/photos/photo_" + id + ".jpg", shared = f("shared_status"), deleted = "0", date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                    default:
                        return Reply("Failure", "unknown request");
                }
            }
        }

        /// <summary>Puts a firmware file and the manifest entry that names it (both lists).</summary>
        public void PublishFirmware(string version, string file, byte[] bin)
        {
            File.WriteAllBytes(Path.Combine(Folder, "fw", file), bin);
            var sha1 = string.Concat(SHA1.HashData(bin).Select(b => b.ToString("x2")));
            var entry = new { firmware = file, sha1, get_status = version, status = "release" };
            File.WriteAllText(Path.Combine(Folder, "fw", "latest.json"), JsonConvert.SerializeObject(new { android = new[] { entry }, ios = new[] { entry } }));
        }

        // ---- Facebook Graph (stand-in) ----

        byte[] Graph(string path, System.Collections.Specialized.NameValueCollection query, string post)
        {
            var id = string.Concat(SHA1.HashData(Encoding.UTF8.GetBytes(query["access_token"] ?? "")).Take(6).Select(b => b.ToString("d3")));
            // Unlike the Graph API, which answers /me with only id and name unless fields are
            // asked for, and gives an email only with that permission, this stub ignores any
            // fields query and always returns the same name and a made-up email. The id is the
            // first six bytes of the SHA-1 of the access token, each written as three decimal
            // digits, so one token always maps to one id. A missing token is hashed as an empty
            // string rather than refused.
            if (path == "me")
                return Json(new { id, name = "Facebook User", email = "user" + id + "@facebook.example" });
            // No publish permission is checked. The message is read from the URL-encoded POST
            // body, and a post without one still adds a null entry. The returned id is the token's
            // id joined to the feed's new length, for example the third post gives "<id>_3".
            if (path == "me/feed")
            {
                lock (Feed) Feed.Add(System.Web.HttpUtility.ParseQueryString(post ?? "")["message"]);
                return Json(new { id = id + "_" + Feed.Count });
            }
            // The Graph API by default answers a picture request with a redirect to the profile
            // image. This stub instead sends a blank 64 by 64 image itself, for any user before
            // "/picture".
            if (path.EndsWith("/picture"))
                return new ImageUtil_host().GetResource("picture.jpg");
            // The Graph API sends its error object with an HTTP 400 status. Here Answer leaves the
            // status at 200, so only the JSON shows the failure.
            return Json(new { error = new { message = "Unknown path" } });
        }

        // ---- Google geocoder (stand-in) ----

        // A few places, each with the address components that the app reads.
        static readonly (double Lat, double Lng, string Area, string Country, string Code)[] s_places =
        {
            (35.6895, 139.6917, "Tokyo", "Japan", "JP"),
            (34.6937, 135.5023, "Osaka", "Japan", "JP"),
            (43.0642, 141.3469, "Hokkaido", "Japan", "JP"),
            (26.2124, 127.6809, "Okinawa", "Japan", "JP"),
            (40.7128, -74.0060, "New York", "United States", "US"),
            (51.5074, -0.1278, "England", "United Kingdom", "GB"),
        };

        /// <summary>The place of the table nearest to "lat,lng".</summary>
        static object Geocode(string latlng)
        {
            // Google's geocoder refuses a request without an API key with REQUEST_DENIED. Here no
            // key is read, and any well-formed "lat,lng" is accepted.
            var at = (latlng ?? "").Split(',').Select(v => double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            if (at.Length != 2 || at.Any(double.IsNaN)) return new { status = "INVALID_REQUEST", results = new object[0] };
            // Instead of real addresses, this picks whichever of the six table places is nearest.
            // It compares squared degree differences, with the longitude difference first scaled
            // by the cosine of the asked latitude: at latitude 60 the cosine is 0.5, so 2 degrees
            // of longitude weigh like 1 of latitude. Points far from every entry still get the
            // closest one.
            var place = s_places.OrderBy(p => Math.Pow(p.Lat - at[0], 2) + Math.Pow((p.Lng - at[1]) * Math.Cos(at[0] * Math.PI / 180), 2)).First();
            // Google's reply carries formatted_address, geometry, place_id and many more
            // components per result. This one has exactly one result with only the two components
            // the app reads.
            return new
            {
                status = "OK",
                results = new[] { new { address_components = new[] {
                    new { long_name = place.Area, short_name = place.Area, types = new[] { "administrative_area_level_1", "political" } },
                    new { long_name = place.Country, short_name = place.Code, types = new[] { "country", "political" } },
                } } },
            };
        }
    }
}
