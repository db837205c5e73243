/*
 * Holds the fixed base URLs of the scraped sites and builds the top level of the tree from them.
 * GetSites returns Site nodes whose text is a SiteName member's name and whose link is that site's
 * base URL. Expanding such a node later sends the same SiteName and URL to ExpandHandler, which
 * picks the matching parser. The two enums supply the site names and the node kinds that parsers
 * write into each model as strings.
 */
using SportsTree.CoreLibrary.Models;

namespace SportsTree.CoreLibrary.Data;

public class SiteData
{
    public const string BosscastBaseUrl = "https://bosscast.net";
    public const string BuffStreamsBaseUrl = "https://buffstreams.sx";
    public const string CricfreeBaseUrl = "https://cricfree.pw";
    public const string CricHdBaseUrl = "https://www.crichd.live";
    public const string FreeStreamsBaseUrl = "https://freestreams-live1.tv";
    public const string SportStreamsBaseUrl = "https://socceronline.me/epl-streams";
    public const string StreamToWatchBaseUrl = "https://i-stream2watch.com";
    public const string VIPLeagueBaseUrl = "https://www.vipleague.st";
    public const string VIPRowBaseUrl = "https://www.viprow.nu";
    /// <summary>
    /// Proxy prefix that HtmlService prepends to page URLs so the browser-hosted app can fetch other
    /// origins.
    /// </summary>
    public const string CorsUrl = "https://api.codetabs.com/v1/proxy?quest=";

    /// <summary>
    /// Builds a fresh list on each call with eight Site nodes in a fixed order: Bosscast,
    /// BuffStreams, Cricfree, CricHD, FreeStreams, SportStreams, VIPLeague, VIPRow. StreamToWatch
    /// and KlubSports have enum members but get no node here. Node text is the enum member's name,
    /// so SiteName.CricHD becomes "CricHD", and the kind is the string "Site".
    /// </summary>
    public static List<TreeViewItemModel> GetSites()
    {
        List<TreeViewItemModel> treeViewItemModels = new();

        TreeViewItemModel treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.Bosscast}",
            TreeViewLink = BosscastBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);

        treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.BuffStreams}",
            TreeViewLink = BuffStreamsBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);

        treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.Cricfree}",
            TreeViewLink = CricfreeBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);

        treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.CricHD}",
            TreeViewLink = CricHdBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);

        treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.FreeStreams}",
            TreeViewLink = FreeStreamsBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);

        treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.SportStreams}",
            TreeViewLink = SportStreamsBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);

        treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.VIPLeague}",
            TreeViewLink = VIPLeagueBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);

        treeViewItemModel = new()
        {
            TreeViewText = $"{SiteName.VIPRow}",
            TreeViewLink = VIPRowBaseUrl,
            TreeViewDataType = $"{TreeViewDataType.Site}"
        };
        treeViewItemModels.Add(treeViewItemModel);


        return treeViewItemModels;
    }
}

/// <summary>
/// Names of the scraped sites; GetSites writes these names into node text, and ExpandHandler
/// switches on them to choose a parser.
/// </summary>
public enum SiteName
{
    Bosscast,
    BuffStreams,
    Cricfree,
    CricHD,
    FreeStreams,
    KlubSports,
    SportStreams,
    StreamToWatch,
    VIPLeague,
    VIPRow
}

/// <summary>
/// Kinds of tree node. Parsers store the member name as a string in
/// TreeViewItemModel.TreeViewDataType and branch on the enum value passed back to them when a node
/// is expanded.
/// </summary>
public enum TreeViewDataType
{
    Site,
    Sport,
    Event,
    Category,
    Channel,
    Link,
    None
}
