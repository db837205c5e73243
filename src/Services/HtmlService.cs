using HtmlAgilityPack;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;

namespace SportsTree.CoreLibrary.Services;

public static class HtmlService
{
    private static readonly HttpClient httpClient = new();

    /// <summary>
    /// Prepended to every page URL; a caller points it at another proxy.
    /// </summary>
    public static string CorsUrl { get; set; } = SiteData.CorsUrl;

    /// <summary>
    /// Returns the page's document node; a failed fetch raises a status text and returns null.
    /// </summary>
    public static async Task<HtmlNode?> GetHtml(string url)
    {
        try
        {
            string page = await httpClient.GetStringAsync($"{CorsUrl}{url}");
            HtmlDocument htmlDocument = new();
            htmlDocument.LoadHtml(page);
            return htmlDocument.DocumentNode;
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent($"Error loading {url}");
            return null;
        }
    }
}
