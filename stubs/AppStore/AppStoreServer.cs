// Stands in for the maker's app store web API (the compatibility API that the device browser's update check
// calls). An HttpListener on http://127.0.0.1:<free port>/store/ that answers, for a Bearer token:
//   GET product?per_page=N                            -> [{"piaId":1,"name":"TELVONEX M3058-PLVE"},...]
//   GET search?products=<piaId>&per_page=N&...          -> {"data":[{"id":<package id>,"version":"1.1.0","hash":"<sha-256>",
//                                                           "application":{"id":143,"name":"Object Analytics"}},...]}
//   GET <package id>/download?type=BIN|REL_NOTES       -> the package bytes, or its release notes as text
// Products are the site file's Telvonex models; the packages are a small catalog below whose bytes are
// generated from their name and version, and the advertised hash is the SHA-256 of those bytes unless a test
// breaks it with BreakHash. Point the product at it with TELVONEX_STORE_URL=AppStoreServer.Url.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using VideoOS.Platform;

namespace Stubs.AppStore
{
    /// <summary>One downloadable version of an application.</summary>
    public class StorePackage
    {
        public int Id { get; set; }
        public int ApplicationId { get; set; }
        public string ApplicationName { get; set; }
        public string Version { get; set; }
        /// <summary>Model codes (e.g. "M3058") of the products the package runs on.</summary>
        public string[] Models { get; set; }
        public string ReleaseNotes { get; set; }
        public byte[] Bytes { get; set; }
        /// <summary>The hash the store advertises (lower-case hex SHA-256 of Bytes unless broken).</summary>
        public string AdvertisedHash { get; set; }
    }

    public static class AppStoreServer
    {
        private static readonly object Sync = new object();

        /// <summary>Base address, ending in '/', once started.</summary>
        public static string Url { get; private set; }

        /// <summary>Products: piaId and model name.</summary>
        public static List<KeyValuePair<int, string>> Products { get; } = new List<KeyValuePair<int, string>>();

        public static List<StorePackage> Packages { get; } = new List<StorePackage>();

        /// <summary>Number of requests answered, by path (e.g. "product", "search", "1002/download").</summary>
        public static Dictionary<string, int> RequestCounts { get; } = new Dictionary<string, int>();

        /// <summary>Starts the store once (products from the site's Telvonex hardware) and returns its Url.</summary>
        public static string Start(StubSite site)
        {
            lock (Sync)
            {
                if (Url != null) return Url;
                var piaId = 1;
                foreach (var model in site.Hardware.Where(h => string.Equals(h.Brand, "Telvonex", StringComparison.OrdinalIgnoreCase)).Select(h => h.Model).Distinct())
                {
                    Products.Add(new KeyValuePair<int, string>(piaId++, model));
                }
                AddPackage(1001, 143, "Object Analytics", "1.0.2", new[] { "M3058", "P3807", "Q6155" }, "Object Analytics 1.0.2\n- First release.");
                AddPackage(1002, 143, "Object Analytics", "1.1.0", new[] { "M3058", "Q6155" }, "Object Analytics 1.1.0\n- Counts crossing objects.\n- Faster start.");
                AddPackage(1003, 4, "Motion Guard", "4.5.1", new[] { "M3058", "P3807", "Q6155" }, "Motion Guard 4.5.1\n- Fixes.");

                Url = LoopbackServer.Start((HttpListenerRequest request, out string contentType, out byte[] body) =>
                {
                    lock (Sync) return Answer(request, out contentType, out body);
                }) + "store/";
                return Url;
            }
        }

        /// <summary>Makes the advertised hash of a package wrong (so a download of it must be refused).</summary>
        public static void BreakHash(int packageId)
        {
            lock (Sync)
            {
                var package = Packages.First(p => p.Id == packageId);
                package.AdvertisedHash = Sha256(Encoding.UTF8.GetBytes("not the package " + packageId));
            }
        }

        /// <summary>Advertises the true hash of a package again.</summary>
        public static void RestoreHash(int packageId)
        {
            lock (Sync)
            {
                var package = Packages.First(p => p.Id == packageId);
                package.AdvertisedHash = Sha256(package.Bytes);
            }
        }

        public static string Sha256(byte[] bytes)
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(bytes).Select(b => b.ToString("x2")));
            }
        }

        private static void AddPackage(int id, int appId, string name, string version, string[] models, string notes)
        {
            // Generated bytes: a header naming the package, then a block derived from it.
            var header = Encoding.UTF8.GetBytes("PKG " + name + " " + version + "\n");
            var block = Enumerable.Range(0, 4096).Select(i => (byte)((i * 31 + id) % 251)).ToArray();
            var bytes = header.Concat(block).ToArray();
            Packages.Add(new StorePackage
            {
                Id = id, ApplicationId = appId, ApplicationName = name, Version = version, Models = models,
                ReleaseNotes = notes, Bytes = bytes, AdvertisedHash = Sha256(bytes)
            });
        }

        private static int Answer(HttpListenerRequest request, out string contentType, out byte[] body)
        {
            contentType = "application/json";
            var path = request.Url.AbsolutePath.Substring("/store/".Length).Trim('/');
            RequestCounts[path] = RequestCounts.TryGetValue(path, out var n) ? n + 1 : 1;

            var auth = request.Headers["Authorization"] ?? string.Empty;
            if (!auth.StartsWith("Bearer ") || auth.Length <= 7)
            {
                body = Encoding.UTF8.GetBytes("{\"error\":\"missing API key\"}");
                return 401;
            }
            var perPage = int.TryParse(request.QueryString["per_page"], out var pp) && pp > 0 ? pp : 20;

            if (path == "product")
            {
                body = Json(Products.Take(perPage).Select(p => new { piaId = p.Key, name = p.Value }));
                return 200;
            }
            if (path == "search")
            {
                var ids = (request.QueryString["products"] ?? string.Empty).Split(',').Select(s => int.TryParse(s, out var i) ? i : -1);
                var models = Products.Where(p => ids.Contains(p.Key)).Select(p => p.Value).ToList();
                var found = Packages.Where(pkg => pkg.Models.Any(m => models.Any(model => model.Contains(m)))).Take(perPage);
                body = Json(new
                {
                    data = found.Select(pkg => new { id = pkg.Id, version = pkg.Version, hash = pkg.AdvertisedHash, application = new { id = pkg.ApplicationId, name = pkg.ApplicationName } })
                });
                return 200;
            }
            var parts = path.Split('/');
            if (parts.Length == 2 && parts[1] == "download" && int.TryParse(parts[0], out var packageId))
            {
                var package = Packages.FirstOrDefault(p => p.Id == packageId);
                var type = request.QueryString["type"];
                if (package != null && type == "BIN")
                {
                    contentType = "application/octet-stream";
                    body = package.Bytes;
                    return 200;
                }
                if (package != null && type == "REL_NOTES")
                {
                    contentType = "text/plain; charset=utf-8";
                    body = Encoding.UTF8.GetBytes(package.ReleaseNotes);
                    return 200;
                }
            }
            body = Encoding.UTF8.GetBytes("{\"error\":\"not found\"}");
            return 404;
        }

        private static byte[] Json(object value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
    }
}
