/*
 * Checks the joining rule of StartWithHttp and the empty result GetDateTime gives for text that is
 * not a date.
 */
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Utilities;

namespace SportsTree.CoreLibrary.Tests;

public class UtilitiesTests
{
    [Fact]
    public void LinksJoinTheBaseByOneSlashAndOtherValuesGiveNoTime()
    {
        Assert.Equal("https://other.tld/a", "https://other.tld/a".StartWithHttp("https://host.tld"));
        Assert.Equal("https://host.tld/a", "/a".StartWithHttp("https://host.tld/"));
        Assert.Equal("https://host.tld/a", "a".StartWithHttp("https://host.tld"));
        Assert.Equal("https://host.tld/a", "/a".StartWithHttp("https://host.tld"));
        Assert.Equal("", "Live now".GetDateTime(SiteName.VIPRow));
    }
}
