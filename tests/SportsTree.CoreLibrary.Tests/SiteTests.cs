/*
 * Starts one CorsProxyServer over the saved pages in Pages/ and points HtmlService.CorsUrl at it,
 * so every fetch in these tests reads those files. Each site test walks its tree level by level.
 * The link of a row from one Expand call is passed back with that row's data type to get the next
 * level, and rows are compared as "Type|Text|Link" strings. Expected text uses eventTime wherever
 * it depends on the machine's time zone. The last test checks the failure path: a null result plus
 * a status text.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using CorsProxy;
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Parsers;
using SportsTree.CoreLibrary.Services;

namespace SportsTree.CoreLibrary.Tests;

/// <summary>
/// Serves the saved pages in Pages/ through the proxy stand-in on a free loopback port.
/// </summary>
public sealed class ProxyFixture : IDisposable
{
    private readonly CorsProxyServer server;

    public ProxyFixture()
    {
        // Binding port 0 lets the system pick a free loopback port, and the probe is stopped so
        // the proxy can listen on that port.
        TcpListener probe = new(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new CorsProxyServer($"http://127.0.0.1:{port}/", Path.Combine(AppContext.BaseDirectory, "Pages"));
        server.Start();
        // HtmlService.CorsUrl is static, so this redirects every fetch in the process. The proxy
        // looks for the "?quest=" suffix, and the page URL appended after it names the saved file
        // through FileName.
        HtmlService.CorsUrl = $"http://127.0.0.1:{port}/?quest=";
    }

    /// <summary>
    /// Closing the listener makes GetContextAsync throw, which ends the proxy's serve loop.
    /// </summary>
    public void Dispose() => server.Dispose();
}

/// <summary>
/// xUnit creates one ProxyFixture for all tests in this class and disposes it after they finish.
/// </summary>
public class SiteTests : IClassFixture<ProxyFixture>
{
    // The saved pages' event time, 2026-12-12T20:00:00+00:00, as this machine's local time.
    private static readonly string eventTime = new DateTime(2026, 12, 12, 20, 0, 0, DateTimeKind.Utc)
        .ToLocalTime().ToString("ddd HH:mm", CultureInfo.InvariantCulture);

    /// <summary>
    /// Finds the top-level row whose text equals the enum name. Single throws if there is none or
    /// more than one, so the test fails early.
    /// </summary>
    private static string SiteLink(SiteName siteName) =>
        SiteData.GetSites().Single(row => row.TreeViewText == siteName.ToString()).TreeViewLink;

    /// <summary>
    /// Flattening each row to one string lets Assert.Equal check the order and all three fields at
    /// once. A null list makes Select throw, so the test that expects null calls ExpandHandler
    /// directly.
    /// </summary>
    private static string[] Show(List<TreeViewItemModel>? rows) =>
        rows!.Select(row => $"{row.TreeViewDataType}|{row.TreeViewText}|{row.TreeViewLink}").ToArray();

    /// <summary>
    /// Goes through ExpandHandler, as the example program does, with a new handler for each call.
    /// </summary>
    private static async Task<string[]> Expand(SiteName siteName, TreeViewDataType treeViewDataType, string link) =>
        Show(await new ExpandHandler().GetExpandedItems(siteName, treeViewDataType, link));

    [Fact]
    public async Task CricHdWalksChannelsAndEventsToLinks()
    {
        // The Site level gives two Sport rows whose links are just the words Channels and Events,
        // and the next two calls pass those words back as the link.
        Assert.Equal(["Sport|Channels|Channels", "Sport|Events|Events"], await Expand(SiteName.CricHD, TreeViewDataType.Site, SiteLink(SiteName.CricHD)));
        Assert.Equal(["Link|sky sports cricket|https://www.crichd.live/live/sky-sports-cricket-live-stream", "Link|willow cricket|https://www.crichd.live/live/willow-cricket-streaming"],
            await Expand(SiteName.CricHD, TreeViewDataType.Sport, "Channels"));
        // This time is fixed text rather than eventTime, so the expectation does not depend on the
        // machine's time zone.
        Assert.Equal(["Link|India v Australia (Sat 20:00)|https://www.crichd.live/live/india-vs-australia"], await Expand(SiteName.CricHD, TreeViewDataType.Sport, "Events"));
    }

    [Fact]
    public async Task CricfreeWalksChannelsAndEventsToLinks()
    {
        Assert.Equal(["Sport|Channels|Channels", "Sport|Events|Events"], await Expand(SiteName.Cricfree, TreeViewDataType.Site, SiteLink(SiteName.Cricfree)));
        Assert.Equal(["Link|Sky Sports 1|https://cricfree.pw/sky-sports-1"], await Expand(SiteName.Cricfree, TreeViewDataType.Sport, "Channels"));
        Assert.Equal(["Link|India v Australia  (09:30)|https://cricfree.pw/india-vs-australia"], await Expand(SiteName.Cricfree, TreeViewDataType.Sport, "Events"));
    }

    [Fact]
    public async Task FreeStreamsWalksChannelsAndAnEventsLinks()
    {
        Assert.Equal(["Sport|Channels|Channels", "Sport|Events|Events"], await Expand(SiteName.FreeStreams, TreeViewDataType.Site, SiteLink(SiteName.FreeStreams)));
        Assert.Equal(["Link|BT Sport|https://freestreams-live1.tv/live-tv/bt-sport", "Link|Sky Sports|https://freestreams-live1.tv/live-tv/sky-sports"],
            await Expand(SiteName.FreeStreams, TreeViewDataType.Sport, "Channels"));
        // Event rows carry their position as the link. The third row's name could not be read, so
        // it keeps the fallback text but still gets an index.
        Assert.Equal(["Event|Arsenal vs Chelsea  (20:00)|0", "Event|Liverpool vs Everton|1", "Event|Error parsing event name|2"],
            await Expand(SiteName.FreeStreams, TreeViewDataType.Sport, "Events"));
        // The second link points at another host, so Link rows are not all under the site's base
        // URL.
        Assert.Equal(["Link|Link 1|https://freestreams-live1.tv/stream/2", "Link|Link 2|https://mirror.example/2"], await Expand(SiteName.FreeStreams, TreeViewDataType.Event, "1"));
        // A row without a title cell, such as a day separator, still links to its own (empty) list.
        Assert.Empty(await Expand(SiteName.FreeStreams, TreeViewDataType.Event, "2"));
    }

    [Fact]
    public async Task SportStreamsWalksSportsCategoriesAndEvents()
    {
        // Here every link is a full URL, and the tree has three levels above the Link rows: Site,
        // Sport and Category.
        Assert.Equal(["Sport|Football|https://socceronline.me/epl-streams/football"], await Expand(SiteName.SportStreams, TreeViewDataType.Site, SiteLink(SiteName.SportStreams)));
        Assert.Equal(["Category|Premier League|https://socceronline.me/epl-streams/football/premier-league"],
            await Expand(SiteName.SportStreams, TreeViewDataType.Sport, "https://socceronline.me/epl-streams/football"));
        Assert.Equal([$"Link|Arsenal vs Chelsea  ({eventTime})|https://socceronline.me/epl-streams/football/arsenal-vs-chelsea"],
            await Expand(SiteName.SportStreams, TreeViewDataType.Category, "https://socceronline.me/epl-streams/football/premier-league"));
    }

    [Fact]
    public async Task VIPLeagueWalksSportsToEvents()
    {
        Assert.Equal(["Sport|Football|https://www.vipleague.st/football", "Sport|Tennis|https://www.vipleague.st/tennis"],
            await Expand(SiteName.VIPLeague, TreeViewDataType.Site, SiteLink(SiteName.VIPLeague)));
        Assert.Equal([$"Link|Arsenal vs Chelsea  ({eventTime})|https://www.vipleague.st/football/arsenal-vs-chelsea"],
            await Expand(SiteName.VIPLeague, TreeViewDataType.Sport, "https://www.vipleague.st/football"));
    }

    [Fact]
    public async Task BuffStreamsWalksSportsToEvents()
    {
        Assert.Equal(["Sport|NBA|https://buffstreams.sx/nba", "Sport|Soccer|https://buffstreams.sx/soccer"],
            await Expand(SiteName.BuffStreams, TreeViewDataType.Site, SiteLink(SiteName.BuffStreams)));
        Assert.Equal([$"Link|Arsenal vs Chelsea  ({eventTime})|https://buffstreams.sx/soccer/arsenal-vs-chelsea"],
            await Expand(SiteName.BuffStreams, TreeViewDataType.Sport, "https://buffstreams.sx/soccer"));
    }

    [Fact]
    public async Task VIPRowWalksAnOutsideCategoryToItsEvents()
    {
        // A Category row can sit at the Site level and point at another host, and expanding it
        // yields Sport rows there.
        Assert.Equal(["Sport|Football|https://www.viprow.nu/sports-football", "Category|More sports|https://mirror.example/sports"],
            await Expand(SiteName.VIPRow, TreeViewDataType.Site, SiteLink(SiteName.VIPRow)));
        Assert.Equal(["Sport|Darts|https://mirror.example/darts"], await Expand(SiteName.VIPRow, TreeViewDataType.Category, "https://mirror.example/sports"));
        Assert.Equal([$"Link|World Final  ({eventTime})|https://mirror.example/darts/world-final"],
            await Expand(SiteName.VIPRow, TreeViewDataType.Sport, "https://mirror.example/darts"));
    }

    [Fact]
    public async Task BosscastSiteExpandsToChannels()
    {
        // The rows come out sorted by text, as BosscastParser orders them.
        Assert.Equal(["Link|ESPN|https://bosscast.net/espn", "Link|TNT Sports|https://bosscast.net/tnt-sports"],
            await Expand(SiteName.Bosscast, TreeViewDataType.Site, SiteLink(SiteName.Bosscast)));
    }

    [Fact]
    public async Task StreamToWatchGivesSportsEventsAndTvChannels()
    {
        // The parser is called directly, without ExpandHandler or SiteLink, with its base URL as
        // the Site link. Its Category level gives TV channel links.
        StreamToWatchParser parser = new();
        Assert.Equal(["Sport|Boxing|https://i-stream2watch.com/boxing", "Sport|Football|https://i-stream2watch.com/football"],
            Show(await parser.GetExpandedItems(TreeViewDataType.Site, SiteData.StreamToWatchBaseUrl)));
        Assert.Equal(["Link|Arsenal vs Chelsea  (Live)|https://i-stream2watch.com/live/arsenal-vs-chelsea"],
            Show(await parser.GetExpandedItems(TreeViewDataType.Sport, "https://i-stream2watch.com/football")));
        Assert.Equal(["Link|Sky Sports|https://i-stream2watch.com/channel/sky-sports"],
            Show(await parser.GetExpandedItems(TreeViewDataType.Category, "https://i-stream2watch.com/?category=1")));
    }

    [Fact]
    public async Task PageThatCannotBeFetchedGivesNullAndAStatusText()
    {
        // Collects every status text raised while the expansion runs.
        List<string> statusTexts = new();
        Action<string> subscriber = statusTexts.Add;
        EventsHandler.SubscribeToUpdateStatusTextEvent += subscriber;
        try
        {
            // The proxy answers 404 when it has no file for a page, so GetStringAsync throws,
            // HtmlService returns null, and the whole expansion gives null.
            Assert.Null(await new ExpandHandler().GetExpandedItems(SiteName.VIPLeague, TreeViewDataType.Sport, "https://www.vipleague.st/missing"));
            Assert.Contains(statusTexts, text => text.Contains("https://www.vipleague.st/missing"));
        }
        finally
        {
            // The event is static, so unsubscribing in finally stops this list from collecting
            // texts from later tests, even after a failed assertion.
            EventsHandler.SubscribeToUpdateStatusTextEvent -= subscriber;
        }
    }
}
