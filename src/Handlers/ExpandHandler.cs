/*
 * Routes the expansion of a tree node to the parser of the site the node belongs to. A new parser
 * is created on each call and is given the node's kind and link. Its result list, or its null when
 * the page could not be loaded, is passed straight back to the caller.
 */
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Parsers;
using SportsTree.CoreLibrary.Services;
using SportsTree.CoreLibrary.Utilities;

namespace SportsTree.CoreLibrary.Handlers;

public class ExpandHandler
{
    /// <summary>
    /// Starts from an empty list, so a site name without a case here, such as StreamToWatch or
    /// KlubSports, falls to default and yields an empty list rather than null. Null can only come
    /// from the chosen parser.
    /// </summary>
    public async Task<List<TreeViewItemModel>?> GetExpandedItems(SiteName siteName, TreeViewDataType treeViewDataType, string endpoint)
    {
        List<TreeViewItemModel>? items = new();

        switch (siteName)
        {
            case SiteName.Bosscast:
                BosscastParser bossCastParser = new();
                items = await bossCastParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            case SiteName.BuffStreams:
                BuffStreamsParser buffParser = new();
                items = await buffParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            case SiteName.Cricfree:
                CricfreeParser cricfreeParser = new();
                items = await cricfreeParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            case SiteName.CricHD:
                CricHdParser cricHdParser = new();
                items = await cricHdParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            case SiteName.FreeStreams:
                FreeStreamsParser freeParser = new();
                items = await freeParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            case SiteName.SportStreams:
                SportStreamsParser sportsParser = new();
                items = await sportsParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            case SiteName.VIPLeague:
                VIPLeagueParser leagueParser = new();
                items = await leagueParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            case SiteName.VIPRow:
                VIPRowParser vipRowParser = new();
                items = await vipRowParser.GetExpandedItems(treeViewDataType, endpoint);
                break;
            default:
                break;
        }

        return items;
    }
}
