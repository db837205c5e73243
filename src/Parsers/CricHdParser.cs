/*
 * Turns the CricHd home page into tree nodes at two levels. A Site node expands to two fixed
 * section nodes, Channels and Events, built without a network request. A Sport node fetches the
 * home page into the shared html field, then parses either channel links or event table rows from
 * it, each returned as a Link node. Parse failures are absorbed per row, so a bad row still leaves
 * a node, and a failure of a whole section sends a status text message instead of throwing.
 */
using HtmlAgilityPack;
using System.Text.RegularExpressions;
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

public class CricHdParser
{
    private string baseUrl = SiteData.CricHdBaseUrl;
    /// <summary>
    /// Captures the slug between "/live/" and "-live-stream" or "-streaming" in a channel URL.
    /// </summary>
    private string nameRegex = "(?<=\\/live\\/)(.*)(?=-live-stream|-streaming)";
    /// <summary>
    /// Filled by GetExpandedItems and read by GetChannels and GetEvents, so those two only work
    /// after a successful fetch in the same expansion.
    /// </summary>
    private HtmlNode html;

    /// <summary>
    /// Returns null when the fetch yields no page or when the node type is neither Site nor Sport.
    /// Any Sport endpoint other than "Channels" is treated as Events.
    /// </summary>
    public async Task<List<TreeViewItemModel>> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        if (treeViewDataType == TreeViewDataType.Site) 
            return GetPageSections();
       
        html = await HtmlService.GetHtml(baseUrl);
        if (html is null) return null;
        return treeViewDataType is TreeViewDataType.Sport 
            ? endpoint == "Channels" ? GetChannels() : GetEvents() 
            : null;
    }

    /// <summary>
    /// The Link of each section node is the endpoint string that GetExpandedItems compares with
    /// "Channels" when that node is expanded.
    /// </summary>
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
        var items = new List<TreeViewItemModel>();
        
        try
        {
            // Each li.has-sub is one channel, and only its first anchor is used.
            var rows = html.CssSelect("li.has-sub");
            foreach (var row in rows)
            {
                var channelName = "Error parsing channel name";
                var channelLink = "";

                try
                {
                    // If the row has no anchor or href, First or the indexer throws, and the row
                    // keeps the placeholder name with an empty link.
                    channelLink = row.CssSelect("a").First().Attributes["href"].Value.StartWithHttp(baseUrl);
                    channelName = ParseNameFromLink(channelLink);
                }
                catch { }
                
                // An empty name means the regex found no slug in the link, and such rows are
                // skipped. Rows that threw above are still added with the placeholder text.
                if(!channelName.Equals("")){
                    var item = new TreeViewItemModel
                    {
                        TreeViewText = channelName,
                        TreeViewLink = channelLink,
                        TreeViewDataType = TreeViewDataType.Link.ToString()
                    };
                    items.Add(item);   
                }
                
            }
        }
        catch
        {
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing channel rows");
        }

        return items;
    }

    private List<TreeViewItemModel> GetEvents()
    {
        var items = new List<TreeViewItemModel>();

        try
        {
            // Rows come from every table inside div.CSSTableGenerator, so a header row can appear
            // more than once; the check below drops each one.
            var rows = html.CssSelect("div.CSSTableGenerator").CssSelect("tr");
            var tableDay = "";
            foreach (var row in rows)
            {
                var eventName = "Error parsing event name";
                var eventTime = "";
                var eventLink = "";
                
                try
                {
                    // The continue inside the try moves on without adding a node for the header
                    // row.
                    if (row.InnerHtml.Contains("<td><h3>Date/Time</h3></td>")) continue;
                    var day = row.CssSelect("small.post-day").First();
                    tableDay = ParseDay(day.InnerText.Trim());
                    
                    var time = row.CssSelect("span.matchtime").First();
                    eventTime = time.InnerText.Trim();
                    
                    var name = row.CssSelect("td.gname").First();
                    var link = name.CssSelect("a").First();
                    eventLink = link.Attributes["href"].Value.StartWithHttp(baseUrl);
                    
                    
                    // For example, link text "A v B", day "Sunday" and time "14:00" give "A v B
                    // (Sunday 14:00)". Any missing element makes First throw before this line,
                    // leaving the placeholder name.
                    eventName = $"{link.InnerText.Trim()} ({tableDay} {eventTime})";
                }
                catch
                {
                    
                }

                var item = new TreeViewItemModel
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
            EventsHandler.InvokeUpdateStatusTextEvent("Error parsing event rows");
        }
        return items;
    }

    private string ParseNameFromLink(string link)
    {
        // Worked case: for a link containing "/live/abc-1-live-streaming", the greedy group stops
        // before "-streaming" and gives "abc-1-live". The next step strips "-live" to "abc-1", and
        // the hyphen replacement gives "abc 1". With no match, Value is an empty string, so the
        // name comes out empty.
        var actionableSection = Regex.Match(link, nameRegex);
        var cleanedup = Regex.Replace(actionableSection.Value, "-live$", "");
        var channelName = cleanedup.Replace('-', ' ');

        return channelName;

    }

    /// <summary>
    /// For example, a day text of "Sunday&amp;nbsp;14" becomes "Sunday".
    /// </summary>
    private string ParseDay(string dayToParse)
    {
        // Removes everything from the first "&nbsp" on, including line breaks because of
        // Singleline.
        return Regex.Replace(dayToParse, "&nbsp.*", "", RegexOptions.Singleline);
    }
}
