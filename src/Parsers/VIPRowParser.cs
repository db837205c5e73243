/*
 * Scrapes the VIPRow site, whose sport list can point to pages on other hosts. A Site node expands
 * to sport rows. A row linking into the base URL is typed Sport and expands to events. Any other
 * row is typed Category and expands to its own list of Sport rows, which in turn expand to events.
 * Event links are resolved against the host of the page they came from. Readers return null when
 * there is no document; otherwise they return a list and report parse failures through
 * EventsHandler.
 */
using HtmlAgilityPack;
using ScrapySharp.Extensions;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Services;
using SportsTree.CoreLibrary.Utilities;

namespace SportsTree.CoreLibrary.Parsers;

public class VIPRowParser
{
    private string baseUrl = SiteData.VIPRowBaseUrl;

    /// <summary>
    /// Only Site, Sport and Category nodes expand. Any other kind returns null without a fetch.
    /// </summary>
    public async Task<List<TreeViewItemModel>?> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        switch (treeViewDataType)
        {
            case TreeViewDataType.Site:
                return await GetSports(endpoint);
            case TreeViewDataType.Sport:
                return await GetEvents(endpoint);
            case TreeViewDataType.Category:
                return await GetCategories(endpoint);
            default:
                break;
        }
        return null;
    }

    private async Task<List<TreeViewItemModel>?> GetSports(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(endpoint);
        if (documentNode is null) return null;
        List<TreeViewItemModel> rows = new();

        try
        {
            List<HtmlNode> items = documentNode.CssSelect("a.text-decoration-none").ToList();

            foreach (HtmlNode item in items)
            {
                string sportText = "Error parsing sport name";
                string sportLink = "";

                try
                {
                    sportText = item.InnerText.Trim();
                    sportLink = item.Attributes["href"].Value.StartWithHttp(baseUrl);
                }
                catch { }

                // A row is a Sport only when its link contains the base URL. An external link, or
                // the empty link left by a failed anchor, makes it a Category.
                TreeViewItemModel row = new()
                {
                    TreeViewText = sportText,
                    TreeViewLink = sportLink,
                    TreeViewDataType = sportLink.Contains(baseUrl) ? TreeViewDataType.Sport.ToString() : TreeViewDataType.Category.ToString()
                };

                rows.Add(row);
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing sport rows");
        }

        return rows.OrderBy(x => x.TreeViewText).ToList();
    }

    /// <summary>
    /// Gathers anchors from every div.flex-wrap on the page. Each name is the last span's text,
    /// untrimmed. Each row is typed Sport, so its next expansion reads events.
    /// </summary>
    private async Task<List<TreeViewItemModel>?> GetCategories(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(endpoint);
        if (documentNode is null) return null;
        List<TreeViewItemModel> rows = new();

        try
        {
            List<HtmlNode> items = documentNode.CssSelect("div.flex-wrap").CssSelect("a").ToList();

            foreach (HtmlNode item in items)
            {
                string categoryText = "Error parsing category name";
                string categoryLink = "";

                // The name is set before the link, so a missing href or an endpoint that is not an
                // absolute URI keeps the name but leaves the link empty.
                try
                {
                    categoryText = item.CssSelect("span").Last().InnerText;
                    // Relative hrefs are resolved against the category page's host, since these
                    // links may belong to another host.
                    categoryLink = item.Attributes["href"].Value.StartWithHttp(new Uri(endpoint).GetLeftPart(UriPartial.Authority));
                }
                catch { }

                TreeViewItemModel row = new()
                {
                    TreeViewText = categoryText,
                    TreeViewLink = categoryLink,
                    TreeViewDataType = TreeViewDataType.Sport.ToString()
                };

                rows.Add(row);
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing event rows");
        }

        return rows;
    }

    private async Task<List<TreeViewItemModel>?> GetEvents(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(endpoint);
        if (documentNode is null) return null;

        string beginningOfEndpoint = endpoint.StartsWith(baseUrl) ? baseUrl : new Uri(endpoint).GetLeftPart(UriPartial.Authority);

        List<TreeViewItemModel> rows = new();

        try
        {
            List<HtmlNode> items = documentNode.CssSelect("a.col-12").ToList();

            foreach (HtmlNode item in items)
            {
                string eventText = "Error parsing event name";
                string eventTime = "";
                string eventLink = "";

                try
                {
                    eventText = item.LastChild.InnerText.Trim();
                    eventLink = item.Attributes["href"].Value.StartWithHttp(beginningOfEndpoint);

                    // The last span with a content attribute sets the time. GetDateTime formats it
                    // for this site, and it is then appended as "  (time)".
                    foreach (HtmlNode child in item.CssSelect("span"))
                    {
                        if (child.Attributes.Contains("content"))
                        {
                            eventTime = child.Attributes["content"].Value.Trim().GetDateTime(SiteName.VIPRow);
                        }
                    }
                }
                catch { }

                if (eventTime != "")
                {
                    eventText += $"  ({eventTime})";
                }

                TreeViewItemModel row = new()
                {
                    TreeViewText = eventText,
                    TreeViewLink = eventLink,
                    TreeViewDataType = TreeViewDataType.Link.ToString()
                };

                rows.Add(row);
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing event rows");
        }

        return rows;
    }
}
