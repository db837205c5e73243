/*
 * Scrapes the StreamToWatch site into tree nodes on three levels. GetExpandedItems sends a Site
 * node to GetSports, a link ending in "?category=1" to GetTvChannels, and anything else to
 * GetEvents. Sports become Sport nodes, while events and channels become Link leaves. Each reader
 * returns null when HtmlService gives no document. Otherwise it returns a list, which is empty or
 * partial if the page layout does not match, and it raises a status message through EventsHandler.
 */
using HtmlAgilityPack;
using ScrapySharp.Extensions;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Services;
using SportsTree.CoreLibrary.Utilities;
using System.Text.RegularExpressions;

namespace SportsTree.CoreLibrary.Parsers;

public class StreamToWatchParser
{
    private string baseUrl = SiteData.StreamToWatchBaseUrl;

    /// <summary>
    /// The category check looks at the link, not the node kind, so a Sport node whose link ends
    /// with "?category=1" is read as a channel list.
    /// </summary>
    public async Task<List<TreeViewItemModel>?> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        if (treeViewDataType == TreeViewDataType.Site)
        {
            return await GetSports(endpoint);
        }

        if (endpoint.EndsWith("?category=1"))
        {
            return await GetTvChannels(endpoint);
        }

        return await GetEvents(endpoint);
    }

    /// <summary>
    /// Always loads the site's base URL, not the given endpoint. It takes every anchor inside the
    /// first div.dropdown. If no such div exists, First throws, the outer catch reports it, and an
    /// empty list is returned. Rows are sorted by text.
    /// </summary>
    private async Task<List<TreeViewItemModel>?> GetSports(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(baseUrl);
        if (documentNode is null) return null;
        List<TreeViewItemModel> rows = new();

        try
        {
            List<HtmlNode> mainNavigation = documentNode.CssSelect("div.dropdown").First().CssSelect("a").ToList();

            foreach (HtmlNode item in mainNavigation)
            {
                string sportText = "Error parsing sport name";
                string sportLink = "";

                // A failing anchor still yields a row, with the placeholder text and an empty
                // link.
                try
                {
                    sportText = item.InnerText.Trim();
                    sportLink = item.Attributes["href"].Value.StartWithHttp(baseUrl);
                }
                catch { }

                TreeViewItemModel row = new()
                {
                    TreeViewText = sportText,
                    TreeViewLink = sportLink,
                    TreeViewDataType = TreeViewDataType.Sport.ToString()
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
    /// Reads each tr.stream-box row in page order. The name comes from the row's first
    /// button.title-t-a, its link is pulled from that button's outer HTML by ParseLink, and the
    /// live status comes from the first span.stream-live.
    /// </summary>
    private async Task<List<TreeViewItemModel>?> GetEvents(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(endpoint);
        if (documentNode is null) return null;
        List<TreeViewItemModel> rows = new();

        try
        {
            List<HtmlNode> rowsToParse = documentNode.CssSelect("tr.stream-box").ToList();

            foreach (HtmlNode item in rowsToParse)
            {
                string eventText = "Error parsing event name";
                string eventLink = "";
                string eventStatus = "";

                // Steps run in order, so if a later lookup throws, the values already set are
                // kept. A row without a status span keeps its name and link but gets no suffix.
                try
                {
                    HtmlNode link = item.CssSelect("button.title-t-a").First();
                    eventText = link.InnerText.Trim();
                    eventLink = ParseLink(link.OuterHtml.Trim()).StartWithHttp(baseUrl);

                    eventStatus = item.CssSelect("span.stream-live").First().InnerText.Trim();
                }
                catch { }

                // Example: name "Team A vs Team B" with status "Live" gives "Team A vs Team B
                // (Live)", with two spaces before the bracket.
                if (eventStatus != "")
                {
                    eventText += $"  ({eventStatus})";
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

    /// <summary>
    /// Lists the anchors inside the first div.streams as Link leaves. A missing div leaves the list
    /// empty, and an anchor that fails keeps both placeholder strings.
    /// </summary>
    private async Task<List<TreeViewItemModel>?> GetTvChannels(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(endpoint);
        if (documentNode is null) return null;
        List<TreeViewItemModel> rows = new();

        try
        {
            List<HtmlNode> channelAnchors = documentNode.CssSelect("div.streams").First().CssSelect("a").ToList();

            foreach (HtmlNode item in channelAnchors)
            {
                string channelText = "Error parsing channel name";
                string channelLink = "Error parsing channel link";

                try
                {
                    channelText = item.InnerText.Trim();
                    channelLink = item.Attributes["href"].Value.StartWithHttp(baseUrl);
                }
                catch { }

                TreeViewItemModel row = new()
                {
                    TreeViewText = channelText,
                    TreeViewLink = channelLink,
                    TreeViewDataType = TreeViewDataType.Link.ToString()
                };

                rows.Add(row);
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing TV Channels");
        }

        return rows;
    }

    /// <summary>
    /// Returns the first single-quoted value after href= in the given markup, so "&lt;button
    /// href='/watch/1'&gt;" gives "/watch/1". With no match the group is empty, and an empty string
    /// is returned rather than the error text.
    /// </summary>
    private string ParseLink(string linkToParse)
    {
        try
        {
            Regex regex = new Regex("href=\'(.+?)\'");
            string link = regex.Match(linkToParse).Groups[1].Value;

            return link;
        }
        catch
        {
            return "Error parsing link";
        }
    }
}
