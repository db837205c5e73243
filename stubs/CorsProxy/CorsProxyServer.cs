// Stand-in for the CORS proxy (SiteData.CorsUrl) and the sites behind it, which cannot be reached
// here: for a request with "?quest=<url>" it answers with the saved copy of that page from a folder,
// and with 404 when there is none.
using System.Net;
using System.Text.RegularExpressions;

namespace CorsProxy;

public sealed class CorsProxyServer : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly string folder;

    /// <param name="prefix">Where to listen, such as "http://127.0.0.1:5080/".</param>
    /// <param name="folder">The saved pages, named by FileName.</param>
    public CorsProxyServer(string prefix, string folder)
    {
        listener.Prefixes.Add(prefix);
        this.folder = folder;
    }

    public void Start()
    {
        listener.Start();
        _ = Task.Run(Serve);
    }

    /// <summary>
    /// Example: "https://socceronline.me/epl-streams" is saved as "socceronline.me_epl-streams.html".
    /// </summary>
    public static string FileName(string url)
    {
        return Regex.Replace(Regex.Replace(url, "^[A-Za-z]+://", ""), "[^A-Za-z0-9.-]", "_") + ".html";
    }

    private async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch
            {
                return;
            }

            string rawUrl = context.Request.RawUrl ?? "";
            int questAt = rawUrl.IndexOf("?quest=");
            string path = questAt < 0 ? "" : Path.Combine(folder, FileName(Uri.UnescapeDataString(rawUrl[(questAt + 7)..])));

            if (File.Exists(path))
            {
                byte[] page = await File.ReadAllBytesAsync(path);
                context.Response.ContentType = "text/html; charset=utf-8";
                await context.Response.OutputStream.WriteAsync(page);
            }
            else
            {
                context.Response.StatusCode = 404;
            }

            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
