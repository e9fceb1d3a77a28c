/*
 * Loads the launcher's news list from the network first, then from a cached copy on disk, then
 * from a copy embedded in the executable. Each source goes through Parse, which drops entries
 * without a title and returns null when none are left, and that null is what makes Load try the
 * next source. A successful online fetch overwrites the cache file in LauncherConfig.Dir with the
 * raw response. The out parameter tells the caller which source won.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Reflection;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Bedrock
{
    // Una entrada del feed de noticias =)
    public class NewsItem
    {
        public string date { get; set; }      // YYYY-MM-DD
        public string version { get; set; }  // e.g. 1.0.0
        public string type { get; set; }      // release | fix | deploy
        public string title { get; set; }
        public string body { get; set; }      // \n -> line break; blank line -> paragraph
        public string url { get; set; }      // optional "Read more" link
    }

    public class NewsFeed
    {
        public List<NewsItem> items { get; set; }
    }

    public static class News
    {
        /// <summary>
        /// The cache sits in the same folder as config.json, so BEDROCK_LAUNCHER_DIR moves it too.
        /// </summary>
        static string CachePath { get { return Path.Combine(LauncherConfig.Dir, "news_cache.json"); } }

        // overridable por la variable BEDROCK_NEWS_URL para probar sin tocar el código
        public static string Url
        {
            get
            {
                string over = Environment.GetEnvironmentVariable("BEDROCK_NEWS_URL");
                return (!string.IsNullOrEmpty(over)) ? over : "https://launcher-news.example/launcher/news.json";
            }
        }

        // parsea un news.json; null si no trae ninguna entrada válida
        public static List<NewsItem> Parse(string json)
        {
            var feed = new JavaScriptSerializer().Deserialize<NewsFeed>(json);
            if (feed == null || feed.items == null) return null;
            var valid = new List<NewsItem>();
            foreach (NewsItem it in feed.items)
                if (it != null && !string.IsNullOrWhiteSpace(it.title)) valid.Add(it);
            // Null instead of an empty list tells Load to fall through, e.g. a feed with two items
            // that both have blank titles gives null.
            return valid.Count > 0 ? valid : null;
        }

        // copia que viaja DENTRO del .exe (siempre disponible, aunque no haya red)
        public static List<NewsItem> Embedded()
        {
            using (Stream s = typeof(News).Assembly.GetManifestResourceStream("Bedrock.news.json"))
            {
                // A missing resource gives an empty list, so Load's last fallback hands back an
                // empty list rather than null.
                if (s == null) return new List<NewsItem>();
                using (var r = new StreamReader(s, Encoding.UTF8))
                    return Parse(r.ReadToEnd()) ?? new List<NewsItem>();
            }
        }

        // Orden: internet -> última copia buena -> la incluida en el .exe
        public static List<NewsItem> Load(int timeoutMs, out NewsSource source)
        {
            try
            {
                // OR-ing keeps the protocols already enabled and adds TLS 1.2.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12; // en .NET 4.0 no viene activado
                WebRequest req = WebRequest.Create(Url);
                // Timeout limits waiting for the response, and ReadWriteTimeout below limits
                // reading the body, both with the same budget.
                req.Timeout = timeoutMs;
                var http = req as HttpWebRequest;
                if (http != null) { http.ReadWriteTimeout = timeoutMs; http.UserAgent = "BedrockLauncher/2"; http.Accept = "application/json"; }
                using (WebResponse resp = req.GetResponse())
                using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                {
                    string raw = sr.ReadToEnd();
                    List<NewsItem> got = Parse(raw);
                    if (got != null)
                    {
                        // The raw text is cached as it came, and a failed write is swallowed so
                        // the online result is still returned.
                        try { Directory.CreateDirectory(LauncherConfig.Dir); File.WriteAllText(CachePath, raw, new UTF8Encoding(false)); } catch { }
                        source = NewsSource.Online;
                        return got;
                    }
                }
            }
            catch { }

            // Reached when the request throws or the response parsed to null.
            try
            {
                if (File.Exists(CachePath))
                {
                    List<NewsItem> cached = Parse(File.ReadAllText(CachePath, Encoding.UTF8));
                    if (cached != null) { source = NewsSource.Cache; return cached; }
                }
            }
            catch { }

            source = NewsSource.Embedded;
            return Embedded();
        }
    }
}
