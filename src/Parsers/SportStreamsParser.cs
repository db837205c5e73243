/*
 * Walks the SportStreams site through four levels: the site to its sports, a sport to its
 * categories, a category to its events, and events end as Link nodes. Each level fetches the URL
 * it receives as the endpoint, and sport and category nodes carry their URL in Link so the next
 * expansion fetches it. The baseUrl field changes as the walk goes deeper. It is set to the sport
 * page URL before categories are parsed, and to the category URL minus its last segment before
 * events are parsed. Each level's hrefs are passed to StartWithHttp with the page they came from.
 */
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Threading.Tasks;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Services;
using System.Linq;
using ScrapySharp.Extensions;
using SportsTree.CoreLibrary.Utilities;

namespace SportsTree.CoreLibrary.Parsers;

public class SportStreamsParser
{
    /// <summary>
    /// Starts as the site's base URL and is overwritten by GetCategories and GetEvents. Its value
    /// therefore depends on the last expansion made on this instance.
    /// </summary>
    private string baseUrl = SiteData.SportStreamsBaseUrl;

    public async Task<List<TreeViewItemModel>> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        // At the Site level the endpoint is used as the URL to fetch.
        if (treeViewDataType == TreeViewDataType.Site)
        {
            return await GetSports(endpoint);
        }

        // Null is returned for Link or any other type not handled below.
        if (treeViewDataType is TreeViewDataType.Sport)
        {
            return await GetCategories(endpoint);
        }

        if (treeViewDataType is TreeViewDataType.Category)
        {
            return await GetEvents(endpoint);
        }

        return null;
    }

    private async Task<List<TreeViewItemModel>> GetSports(string endpoint)
    {
        var htmlDoc = await HtmlService.GetHtml(endpoint);
        if(htmlDoc is null) return null;
        
        var items = new List<TreeViewItemModel>();

        try
        {
            var sportRows = htmlDoc.CssSelect("li.nav-item");

            foreach (var sportRow in sportRows)
            {
                var sportName = "Error parsing sport name";
                var sportLink = "";
                try
                {
                    var sportAnchor = sportRow.CssSelect("a").First();
                    // The name is the whole list item's text, while the link comes from its first
                    // anchor.
                    sportName = sportRow.InnerText.Trim();
                    sportLink = sportAnchor.Attributes["href"].Value.Trim();
                    // A "#" href marks an entry with no page, and continue skips it without adding
                    // a node. Other failures still add the node with the placeholder name.
                    if (sportLink == "#") continue;
                }
                catch
                {
                }

                var item = new TreeViewItemModel()
                {
                    TreeViewText = sportName,
                    TreeViewLink = sportLink,
                    TreeViewDataType = TreeViewDataType.Sport.ToString()
                };
                items.Add(item);
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing sport rows");
        }

        // Sports and categories are sorted by display name, while events keep page order.
        return items.OrderBy(x=>x.TreeViewText).ToList();
    }

    private async Task<List<TreeViewItemModel>> GetCategories(string endpoint)
    {
        // Category hrefs are passed to StartWithHttp together with the sport page's own URL.
        baseUrl = endpoint;
        var htmlDoc = await HtmlService.GetHtml(endpoint);
        if(htmlDoc is null) return null;

        var items = new List<TreeViewItemModel>();
        try
        {
            var categoryRows = htmlDoc.CssSelect("a.btn-lg");

            foreach (var categoryRow in categoryRows)
            {
                var categoryName = "Error parsing category name";
                var categoryLink = "";
                try
                {
                    categoryName = categoryRow.InnerText.Trim();
                    categoryLink = categoryRow.Attributes["href"].Value.StartWithHttp(baseUrl);
                }
                catch
                {
                }

                var item = new TreeViewItemModel()
                {
                    TreeViewText = categoryName,
                    TreeViewLink = categoryLink,
                    TreeViewDataType = TreeViewDataType.Category.ToString()
                };
                items.Add(item);
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing category rows");
        }

        return items.OrderBy(x=>x.TreeViewText).ToList();
    }

    private async Task<List<TreeViewItemModel>> GetEvents(string endpoint)
    {
        // This runs before the fetch, so an endpoint without any '/' throws from Substring and
        // escapes this method's catch.
        baseUrl = GetBaseUrl(endpoint);
        var htmlDoc = await HtmlService.GetHtml(endpoint);
        if(htmlDoc is null) return null;
        
        var items = new List<TreeViewItemModel>();
        try
        {
            var eventRows = htmlDoc.CssSelect("a.mb-1");

            foreach (var eventRow in eventRows)
            {
                var eventName = "Error parsing event name";
                var eventLink = "";
                var eventTime = "";

                try
                {
                    eventName = eventRow.Attributes["title"].Value.Trim();
                    eventLink = eventRow.Attributes["href"].Value.StartWithHttp(baseUrl);
                    try
                    {
                        // The start time is read from the content attribute of the second span and
                        // formatted by GetDateTime. Any failure leaves the time empty without
                        // affecting the name and link.
                        eventTime = eventRow.CssSelect("span").Skip(1).First().Attributes["content"].Value.Trim()
                            .GetDateTime(SiteName.SportStreams);
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }

                // Placed after the try, so an event without a parsed time keeps its bare title; "A
                // v B" with "20:00" becomes "A v B  (20:00)".
                if (eventTime != "") eventName = $"{eventName}  ({eventTime})";

                var item = new TreeViewItemModel()
                {
                    TreeViewText = eventName,
                    TreeViewLink = eventLink,
                    TreeViewDataType = TreeViewDataType.Link.ToString()
                };
                items.Add(item);
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing category rows");
        }
        
        return items;
    }

    /// <summary>
    /// Drops the last path segment: "a/b/c" becomes "a/b", and for "a/b/" only the trailing slash
    /// is removed. LastIndexOf returns -1 when there is no '/', and Substring then throws.
    /// </summary>
    private string GetBaseUrl(string endpoint)
    {
        return endpoint.Substring(0, endpoint.LastIndexOf('/'));
    }
}
