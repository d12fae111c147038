/*
 * Runs the Backend stub on a free loopback port for tests. RELEASE_DIR and OUTBOX_DIR are set
 * before Build because Build reads them.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace App.Tests
{
    /// <summary>The backend stand-in on 127.0.0.1, publishing the product-data release of the repository, or the given release folder.</summary>
    public sealed class BackendServer : IDisposable
    {
        readonly WebApplication server;

        public BackendServer(string release = null)
        {
            Outbox = Directory.CreateTempSubdirectory("outbox").FullName;
            Environment.SetEnvironmentVariable("RELEASE_DIR", release ?? Release);
            Environment.SetEnvironmentVariable("OUTBOX_DIR", Outbox);
            server = global::Backend.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            Url = server.Urls.First() + "/";
        }

        public static string Release
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                // It walks up the parent folders until one holds 002_App. If none does,
                // GetDirectoryName at the root gives null and Path.Combine throws.
                while (!Directory.Exists(Path.Combine(folder, "002_App")))
                    folder = Path.GetDirectoryName(folder);
                return Path.Combine(folder, "002_App", "AppData");
            }
        }

        public string Url { get; }

        public string Outbox { get; }

        public void Dispose() => server.StopAsync().GetAwaiter().GetResult();
    }
}
