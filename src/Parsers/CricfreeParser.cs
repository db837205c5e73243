/*
 * Turns the Cricfree home page into tree nodes. A Site node yields fixed Channels and Events
 * section nodes with no request. A Sport node fetches the home page into the html field, then
 * parses either the titled anchors inside div.channels or the anchors of the second div.container
 * into Link nodes. Errors are caught per anchor, per row and per section, so a failure drops as
 * little as it can, and section failures are reported through the status text event rather than
 * thrown.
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

public class CricfreeParser
{
    private string baseUrl = SiteData.CricfreeBaseUrl;
    /// <summary>
    /// Set by GetExpandedItems before GetChannels or GetEvents runs; both read it and need a
    /// fetched page.
    /// </summary>
    private HtmlNode html;

    public async Task<List<TreeViewItemModel>> GetExpandedItems(TreeViewDataType treeViewDataType, string endpoint)
    {
        // The Site level needs no network request; the two section nodes are built locally.
        if (treeViewDataType == TreeViewDataType.Site) 
            return GetPageSections();
       
        html = await HtmlService.GetHtml(baseUrl);
        if (html is null) return null;
        // Null is returned for node types other than Site and Sport, and any endpoint other than
        // "Channels" parses events.
        return treeViewDataType is TreeViewDataType.Sport 
            ? endpoint == "Channels" ? GetChannels() : GetEvents() 
            : null;
    }

    /// <summary>
    /// Each section's Link holds the endpoint string that GetExpandedItems later compares with
    /// "Channels".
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
            var rows = html.CssSelect("div.channels");

            foreach (var row in rows)
            {
                
                try
                {
                    var links = row.CssSelect("a");
                    foreach (var link in links)
                    {
                        var channelName = "Error parsing channel name";
                        var channelLink = "";
                        // Anchors without a title attribute are skipped entirely, and the title
                        // supplies the display name.
                        if (link.Attributes.Contains("title"))
                        {
                            
                            try
                            {
                                channelName = link.Attributes["title"].Value.Trim();
                                // The href is used as it stands, without the StartWithHttp step
                                // that events use. If reading fails, the node is still added with
                                // the placeholder name and an empty link.
                                channelLink = link.Attributes["href"].Value;
                            }
                            catch { }
                        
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
                    // A failure here abandons the rest of this div's anchors, but the loop goes on
                    // to the next div.
                    EventsHandler.InvokeUpdateStatusTextEvent("Error parsing channel rows");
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
            // Events are taken from the second div.container. With fewer than two, First throws
            // and the outer catch reports the error, returning the empty list.
            var rows = html.CssSelect("div.container").Skip(1).First().CssSelect("a");
            
            foreach (var row in rows)
            {
                var eventName = "Error parsing event name";
                var eventTime = "";
                var eventChannels = "";
                try
                {
                    // The anchor text is split on pipes, with the time second and the name third:
                    // "x | 19:30 | A v B" gives "A v B  (19:30)". With fewer than three parts the
                    // index throws, leaving the placeholder name and an empty link.
                    var innerText = row.InnerText.Split("|");
                    eventName = innerText[2].Trim();
                    eventTime = innerText[1].Trim();
                    eventChannels = row.Attributes["href"].Value.StartWithHttp(baseUrl);
                    // An empty time segment leaves the bare name.
                    if (eventTime != "") eventName = $"{eventName}  ({eventTime})";

                }
                catch {}
                
                var item = new TreeViewItemModel
                {
                    TreeViewText = eventName,
                    TreeViewLink = eventChannels,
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
}
