// Stand-in for the photo-sharing service (its REST API and its photo servers), which can't be had
// here. A small HTTP server on 127.0.0.1 that the program reaches through http_proxy: it searches
// the catalogue in photos.txt beside it, answers getInfo from it and draws each photo as a JPEG.
// Only what the program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace PhotoService
{
    public static class Server
    {
        private class Photo
        {
            public string id, owner, secret, server, farm, title, description;
            public string[] tags;
            public DateTime taken;
            public bool isPublic;
        }

        private const int maxPerPage = 100;
        // Text drawing in Mono's System.Drawing crashes when threads draw at once.
        private static readonly object drawing = new object();
        private static List<Photo> catalogue = readCatalogue(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "photos.txt"));

        /// <summary>
        /// The port is the first argument, 8088 when there is none. Runs until stopped.
        /// </summary>
        static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 8088);
            listener.Start();
            serve(listener);
        }

        /// <summary>
        /// Answers each connection on a thread of its own; returns when the listener is stopped.
        /// </summary>
        private static void serve(TcpListener listener)
        {
            try
            {
                while (true)
                    new Thread(answer) { IsBackground = true }.Start(listener.AcceptTcpClient());
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static List<Photo> readCatalogue(string fileName)
        {
            List<Photo> photos = new List<Photo>();
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                string[] f = line.Split(new char[] { '|' }, 10);
                Photo p = new Photo();
                p.id = f[0]; p.owner = f[1]; p.secret = f[2]; p.server = f[3]; p.farm = f[4]; p.title = f[5];
                p.tags = f[6].ToLowerInvariant().Split(' ');
                p.taken = DateTime.Today.AddDays(-int.Parse(f[7]));
                p.isPublic = (f[8] == "1");
                p.description = f[9];
                photos.Add(p);
            }
            return photos;
        }

        private static void answer(object data)
        {
            using (TcpClient client = (TcpClient)data)
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
                string line, host = "";
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
                        host = line.Substring(5).Trim();

                string status = "200 OK", type = "text/xml; charset=utf-8";
                byte[] body;
                try
                {
                    // A proxy request carries the absolute URL; a plain one a path and a Host header.
                    string target = requestLine.Length > 1 ? requestLine[1] : "/";
                    body = respond(new Uri(target.StartsWith("/") ? "http://" + host + target : target), ref type);
                }
                catch (Exception e)
                {
                    body = Encoding.UTF8.GetBytes(e.Message);
                    status = "500 Internal Server Error";
                }
                if (body == null)
                {
                    body = Encoding.UTF8.GetBytes("Not found");
                    status = "404 Not Found";
                }
                byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type +
                    "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                try
                {
                    stream.Write(header, 0, header.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException) { }     // the client went away first
            }
        }

        /// <summary>
        /// The body for one URL, or null for 404.
        /// </summary>
        private static byte[] respond(Uri url, ref string type)
        {
            if (url.Host == "api.flickr.com" && url.AbsolutePath == "/services/rest/")
            {
                Dictionary<string, string> query = new Dictionary<string, string>();
                foreach (string pair in url.Query.TrimStart('?').Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        query[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
                string xml;
                if (get(query, "method") == "flickr.photos.search")
                    xml = search(query);
                else if (get(query, "method") == "flickr.photos.getInfo")
                    xml = getInfo(get(query, "photo_id"));
                else
                    xml = fail(112, "Method not found");
                return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n" + xml);
            }
            string[] path = url.AbsolutePath.Split('/');
            if (url.Host.StartsWith("farm") && url.Host.EndsWith(".static.flickr.com") && path.Length == 3 && path[2].EndsWith(".jpg"))
            {
                // ID_SECRET.jpg is 500 pixels on the long side, _m 240, _s a 75x75 square.
                string[] name = path[2].Substring(0, path[2].Length - 4).Split('_');
                Photo p = find(name[0]);
                if (p == null || name.Length < 2 || name.Length > 3 || name[1] != p.secret || path[1] != p.server ||
                    url.Host != "farm" + p.farm + ".static.flickr.com")
                    return null;
                string size = name.Length == 3 ? name[2] : "";
                type = "image/jpeg";
                if (size == "s")
                    return drawPhoto(p, 75, 75);
                // The real photo servers also serve other size suffixes, such as _t and _b; this
                // stub answers 404 for any suffix but _s, _m and none.
                if (size != "m" && size != "")
                    return null;
                int longSide = (size == "m") ? 240 : 500;
                // Even ids are landscape, odd ones portrait.
                bool landscape = (p.id[p.id.Length - 1] - '0') % 2 == 0;
                return landscape ? drawPhoto(p, longSide, longSide * 3 / 4) : drawPhoto(p, longSide * 3 / 4, longSide);
            }
            return null;
        }

        private static string search(Dictionary<string, string> query)
        {
            List<string> tags = new List<string>();
            foreach (string tag in get(query, "tags").ToLowerInvariant().Split(','))
                if (tag.Trim() != "")
                    tags.Add(tag.Trim());
            string user = get(query, "user_id");
            if (tags.Count == 0 && user == "")
                return fail(3, "A search needs tags or a user_id.");
            bool allTags = get(query, "tag_mode") == "all";
            bool publicOnly = get(query, "privacy_filter") == "1";
            // Written as YEAR-MONTH: taken on or after the 1st of that month.
            DateTime minTaken = DateTime.MinValue;
            string[] date = get(query, "min_taken_date").Split('-');
            // The service also accepts full dates and times here. This stub applies only a
            // two-part YEAR-MONTH value and ignores any other form, such as a YEAR-MONTH-DAY date,
            // and the search then has no date limit.
            if (date.Length == 2)
                minTaken = new DateTime(int.Parse(date[0]), int.Parse(date[1]), 1);

            List<Photo> found = new List<Photo>();
            foreach (Photo p in catalogue)
            {
                int matches = 0;
                foreach (string tag in tags)
                    if (Array.IndexOf(p.tags, tag) >= 0)
                        matches++;
                if ((user != "" && p.owner != user) || (publicOnly && !p.isPublic) || p.taken < minTaken ||
                    (tags.Count > 0 && (allTags ? matches < tags.Count : matches == 0)))
                    continue;
                found.Add(p);
            }
            // The service pages its results through the page and per_page arguments. This stub
            // ignores both, always reports page 1 of 1 with perpage 100, and lists at most 100
            // photos while total counts every match.
            StringBuilder xml = new StringBuilder("<rsp stat=\"ok\">\n<photos page=\"1\" pages=\"1\" perpage=\"" + maxPerPage +
                "\" total=\"" + found.Count + "\">\n");
            for (int i = 0; i < found.Count && i < maxPerPage; i++)
            {
                Photo p = found[i];
                xml.Append("\t<photo id=\"" + p.id + "\" owner=\"" + escape(p.owner) + "\" secret=\"" + p.secret +
                    "\" server=\"" + p.server + "\" farm=\"" + p.farm + "\" title=\"" + escape(p.title) + "\" ispublic=\"" +
                    (p.isPublic ? 1 : 0) + "\" isfriend=\"0\" isfamily=\"0\" />\n");
            }
            return xml.Append("</photos>\n</rsp>\n").ToString();
        }

        /// <summary>
        /// The service's getInfo reply also carries the owner's names, the posted dates, tags, URLs
        /// and more; this one gives only the owner's nsid, the title, the description and the taken
        /// date.
        /// </summary>
        private static string getInfo(string id)
        {
            Photo p = find(id);
            if (p == null)
                return fail(1, "Photo not found");
            // The catalogue holds the description escaped, as the service sends it.
            return "<rsp stat=\"ok\">\n<photo id=\"" + p.id + "\" secret=\"" + p.secret + "\" server=\"" + p.server +
                "\" farm=\"" + p.farm + "\">\n\t<owner nsid=\"" + escape(p.owner) + "\" />\n\t<title>" + escape(p.title) +
                "</title>\n\t<description>" + p.description + "</description>\n\t<dates taken=\"" +
                p.taken.ToString("yyyy-MM-dd HH:mm:ss") + "\" />\n</photo>\n</rsp>\n";
        }

        private static string fail(int code, string message)
        {
            return "<rsp stat=\"fail\">\n\t<err code=\"" + code + "\" msg=\"" + escape(message) + "\" />\n</rsp>\n";
        }

        private static Photo find(string id)
        {
            return catalogue.Find(delegate(Photo p) { return p.id == id; });
        }

        private static string get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : "";
        }

        private static string escape(string s)
        {
            return SecurityElement.Escape(s);
        }

        /// <summary>
        /// A plain colour from the photo's id with its title written across it.
        /// </summary>
        private static byte[] drawPhoto(Photo p, int width, int height)
        {
            long n = long.Parse(p.id);
            lock (drawing)
            using (Bitmap b = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(b))
            using (Font font = new Font(FontFamily.GenericSansSerif, width < 100 ? 7 : 12))
            using (MemoryStream jpeg = new MemoryStream())
            {
                g.Clear(Color.FromArgb((int)(n * 37 % 180) + 40, (int)(n * 91 % 180) + 40, (int)(n * 53 % 180) + 40));
                StringFormat centred = new StringFormat();
                centred.Alignment = StringAlignment.Center;
                centred.LineAlignment = StringAlignment.Center;
                g.DrawString(p.title, font, Brushes.White, new RectangleF(0, 0, width, height), centred);
                b.Save(jpeg, ImageFormat.Jpeg);
                return jpeg.ToArray();
            }
        }
    }
}
