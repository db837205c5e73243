/*
 * Fetches one page through HtmlService and turns each a.channel anchor into a Link row, the only
 * level this parser has. GetExpandedItems answers only a Site request by passing its endpoint to
 * GetChannels, and any other data type gives null. A failed fetch gives null, while a failed read
 * keeps the rows built so far, sorted by text.
 */
using HtmlAgilityPack;
using ScrapySharp.Extensions;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Services;
using SportsTree.CoreLibrary.Utilities;

namespace SportsTree.CoreLibrary.Parsers;

/// <summary>
/// Reads the channel anchors (a.channel) of the site's page as Link rows; there is no deeper level.
/// </summary>
public class BosscastParser
{
    /// <summary>
    /// Relative hrefs are joined to this by StartWithHttp.
    /// </summary>
    private string baseUrl = SiteData.BosscastBaseUrl;

    public async Task<List<TreeViewItemModel>?> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        if (treeViewDataType == TreeViewDataType.Site)
        {
            return await GetChannels(endpoint);
        }

        return null;
    }

    private async Task<List<TreeViewItemModel>?> GetChannels(string endpoint)
    {
        HtmlNode? documentNode = await HtmlService.GetHtml(endpoint);
        if (documentNode is null) return null;
        List<TreeViewItemModel> rows = new();

        try
        {
            List<HtmlNode> items = documentNode.CssSelect("a.channel").ToList();

            foreach (HtmlNode item in items)
            {
                // These defaults stay when reading the anchor throws, such as when it has no href,
                // so the row is still added.
                string channelText = "Error parsing channel name";
                string channelLink = "";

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
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing channel rows");
        }

        // OrderBy is stable, so anchors with equal text keep their page order.
        return rows.OrderBy(x => x.TreeViewText).ToList();
    }
}
