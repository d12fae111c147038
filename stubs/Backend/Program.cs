// Stand-in for the app's update server and request server, which cannot be had here. It publishes the
// product-data release folder (check, download as zip) and stores each offer request in an outbox folder.
// Settings: RELEASE_DIR (default 002_App/AppData), OUTBOX_DIR (default backend-outbox), --urls.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class Backend
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var release = Path.GetFullPath(Environment.GetEnvironmentVariable("RELEASE_DIR") ?? Path.Combine("002_App", "AppData"));
        var outbox = Path.GetFullPath(Environment.GetEnvironmentVariable("OUTBOX_DIR") ?? "backend-outbox");

        string CurrentVersion() =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(release, "VersionInfo.json")))!["Version"]!.GetValue<string>();

        byte[] ReleaseZip()
        {
            using var memory = new MemoryStream();
            ZipFile.CreateFromDirectory(release, memory);
            return memory.ToArray();
        }

        app.MapGet("/check/{version}", (string version, HttpRequest request) =>
        {
            var current = CurrentVersion();
            return Results.Json(new
            {
                IsCurrent = Version.Parse(version) >= Version.Parse(current),
                DownloadUrl = $"{request.Scheme}://{request.Host}/download/{current}",
                FileSize = ReleaseZip().LongLength,
                CurrentVersion = current,
                ReleaseId = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(current))),
            }, new JsonSerializerOptions());
        });

        app.MapGet("/download/{version}", (string version) =>
            version == CurrentVersion() ? Results.File(ReleaseZip(), "application/zip", $"AppData-{version}.zip") : Results.NotFound());

        app.MapPost("/request", async (HttpRequest request) =>
        {
            var json = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
            if (json?["Measurement"] is not JsonObject measurement)
                return Results.BadRequest();

            Directory.CreateDirectory(outbox);
            var id = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}";
            if (measurement["Image"]?.GetValue<string>() is string image)
            {
                await File.WriteAllBytesAsync(Path.Combine(outbox, id + ".png"), Convert.FromBase64String(image));
                measurement["Image"] = id + ".png";
            }
            await File.WriteAllTextAsync(Path.Combine(outbox, id + ".json"), json.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            return Results.Ok();
        });

        return app;
    }

    public static void Main(string[] args) => Build(args).Run();
}
