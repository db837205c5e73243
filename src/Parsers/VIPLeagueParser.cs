/*
 * Scrapes the VIPLeague site on two levels: a Site node expands to sports, and every other node
 * kind is read as a sports page listing events. Both readers return null when HtmlService gives no
 * document. Otherwise they return a list and report parse failures through EventsHandler. Sport
 * rows are sorted by text, while event rows keep page order.
 */
using HtmlAgilityPack;
using ScrapySharp.Extensions;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Services;
using SportsTree.CoreLibrary.Utilities;

namespace SportsTree.CoreLibrary.Parsers;

public class VIPLeagueParser
{
    /// <summary>
    /// Passed to StartWithHttp with every href read from this site.
    /// </summary>
    protected string baseUrl = SiteData.VIPLeagueBaseUrl;

    public async Task<List<TreeViewItemModel>?> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        if (treeViewDataType == TreeViewDataType.Site)
        {
            return await GetSports(endpoint);
        }

        return await GetEvents(endpoint);
    }

    /// <summary>
    /// Takes every a.text-decoration-none on the page as a sport. An anchor that throws keeps the
    /// placeholder name and an empty link.
    /// </summary>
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
    /// Each a.col-12 is one event. Its last child's text is the name and its href is the link. A
    /// span carrying a content attribute supplies a time, which GetDateTime formats.
    /// </summary>
    private async Task<List<TreeViewItemModel>?> GetEvents(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(endpoint);
        if (documentNode is null) return null;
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
                    eventLink = item.Attributes["href"].Value.StartWithHttp(baseUrl);

                    // If several spans have a content attribute, the last one wins.
                    foreach (HtmlNode child in item.CssSelect("span"))
                    {
                        if(child.Attributes.Contains("content"))
                        {
                            eventTime = child.Attributes["content"].Value.Trim().GetDateTime(SiteName.BuffStreams);
                        }
                    }
                }
                catch { }

                // Example: name "A vs B" with a formatted time T becomes "A vs B  (T)". With no
                // time span, or if an earlier step threw, the name is left as it is.
                if(eventTime != "")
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
