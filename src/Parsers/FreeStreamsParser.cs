/*
 * Turns the FreeStreams site into a tree of up to three levels. A Site node yields fixed Channels
 * and Events nodes. Channels fetches the live TV page and lists the links in the UK dropdown, and
 * Events fetches the home page and lists one Event node per table row. As each event row is
 * parsed, its anchors are stored in the static eventLinks list at the row's index. An Event node
 * later expands by looking up that index with no new request, so Events must be expanded before
 * any Event node.
 */
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ScrapySharp.Extensions;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Services;
using SportsTree.CoreLibrary.Utilities;

namespace SportsTree.CoreLibrary.Parsers;

public class FreeStreamsParser
{
    private string baseUrl = SiteData.FreeStreamsBaseUrl;
    private string channelsUrl = $"{SiteData.FreeStreamsBaseUrl}/live-tv/";
    private HtmlNode html;
    /// <summary>
    /// Shared by all instances. Index N holds the links of the Nth event row. GetEvents replaces
    /// the list on each run, and the Event level reads it by the number stored in each node's Link.
    /// </summary>
    private static List<List<TreeViewItemModel>> eventLinks;

    public async Task<List<TreeViewItemModel>> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        if (treeViewDataType == TreeViewDataType.Site) return GetPageSections();
        
        switch (treeViewDataType)
        {
            case TreeViewDataType.Sport:
                if (endpoint == "Channels")
                {
                    // Channels come from a different page than events. GetHtml stores the result
                    // in html, and the parsers return null when it is null.
                    await GetHtml(channelsUrl);
                    return GetChannels();
                }
                else
                {
                    await GetHtml(baseUrl);
                    return GetEvents();
                }
            case TreeViewDataType.Event:
                // The endpoint is the row index written by GetEvents, so "2" returns the third
                // row's links. A non-numeric string makes int.Parse throw, an index past the end
                // makes ElementAt throw, and a null list (Events never expanded) also throws.
                var numericEndpoint = int.Parse(endpoint);
                return eventLinks.ElementAt(numericEndpoint);
        }

        // Reached for any type other than Site, Sport and Event.
        return null;
    }

    private async Task GetHtml(string endpoint)
    {
        html = await HtmlService.GetHtml(endpoint);
    }

    private List<TreeViewItemModel> GetPageSections()
    {
        var items = new List<TreeViewItemModel>();

        var channels = new TreeViewItemModel
        {
            TreeViewText = "Channels",
            TreeViewLink = "Channels",
            TreeViewDataType = TreeViewDataType.Sport.ToString()
        };
        items.Add(channels);
        
        var events = new TreeViewItemModel
        {
            TreeViewText = "Events",
            TreeViewLink = "Events",
            TreeViewDataType = TreeViewDataType.Sport.ToString()
        };
        items.Add(events);

        return items;
    }

    private List<TreeViewItemModel> GetChannels()
    {
        // html is null when the fetch yielded nothing, and then null is returned instead of an
        // empty list.
        if (html is null) return null;
        
        var items = new List<TreeViewItemModel>();

        try
        {
            var dropdowns = html.CssSelect("div.dropdown");
            foreach (var dropdown in dropdowns)
            {
                var title = dropdown.CssSelect("button").First().InnerText;
                // Only the dropdown whose button text is exactly "UK" is read, and the break stops
                // after the first one found.
                if (title == "UK")
                {
                    var rows = dropdown.CssSelect("a");

                    foreach (var row in rows)
                    {
                        var channelName = "Error parsing event name";
                        var channelLink = "";
                        try
                        {
                            channelLink = row.Attributes["href"].Value.StartWithHttp(baseUrl);
                            channelName = row.InnerText.Trim();
                        }
                        catch
                        {
                        }

                        var item = new TreeViewItemModel
                        {
                            TreeViewText = channelName,
                            TreeViewLink = channelLink,
                            TreeViewDataType = TreeViewDataType.Link.ToString()
                        };

                        items.Add(item);
                    }

                    break;
                }
            }
        }
        catch
        {
        }
        
        // Channels are sorted by display name. Parse errors in this method are swallowed without a
        // status message.
        return items.OrderBy(x => x.TreeViewText).ToList();
    }

    private List<TreeViewItemModel> GetEvents()
    {
        if (html is null) return null;
        
        // A fresh list per run keeps its indices in step with the dataId counter, which starts at
        // 0 below.
        eventLinks = new List<List<TreeViewItemModel>>();
        var items = new List<TreeViewItemModel>();

        try
        {
            var table = html.CssSelect("table").First();
            var rows = table.CssSelect("tr").Skip(1);//Skip the header row
            var dataId = 0;
            foreach (var row in rows)
            {
                var eventName = "Error parsing event name";
                var eventTime = "";
                var eventDataId = dataId.ToString();
                try
                {
                    // Line breaks inside the title cell become spaces.
                    eventName = row.CssSelect("td.event-title").First().InnerText.Trim()
                        .Replace("\n", " ");
                    try
                    {
                        // The time cell is optional, and its own catch keeps the parsed name when
                        // it is missing.
                        eventTime = row.CssSelect("td.matchtime").First().InnerText.Trim();
                    }
                    catch {}
                    
                    if (eventTime != "") eventName = $"{eventName}  ({eventTime})";
                }
                catch
                {
                }

                // The Link holds the row index rather than a URL, and the Event type routes its
                // expansion back to the eventLinks lookup.
                var item = new TreeViewItemModel
                {
                    TreeViewText = eventName,
                    TreeViewLink = eventDataId,
                    TreeViewDataType = TreeViewDataType.Event.ToString()
                };
                items.Add(item);
                // Called once per row, even when the name failed to parse, so eventLinks stays in
                // step with items.
                GetEventLinks(row);
                dataId++;
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing event rows");
        }
        return items;
    }

    /// <summary>
    /// Collects every anchor in the row as a Link node, keeping the placeholder name when reading
    /// fails, and appends the whole list as one entry.
    /// </summary>
    private void GetEventLinks(HtmlNode tableRow)
    {
        var rowLinks = new List<TreeViewItemModel>();
        var links = tableRow.CssSelect("a");
        
        foreach (var link in links)
        {
            var linkName = "Error parsing link name";
            var linkLink = "";
            
            try
            {
                linkName = link.InnerText.Trim();
                linkLink = link.Attributes["href"].Value.StartWithHttp(baseUrl);
            }
            catch
            {
            }
            
            var eventLink = new TreeViewItemModel
            {
                TreeViewText = linkName,
                TreeViewLink = linkLink,
                TreeViewDataType = TreeViewDataType.Link.ToString()
            };

            rowLinks.Add(eventLink);
        }
        
        eventLinks.Add(rowLinks);
    }
}
