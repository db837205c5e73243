using SportsTree.CoreLibrary.Data;

namespace SportsTree.CoreLibrary.Parsers;

/// <summary>
/// VIPLeagueParser was taken from the BuffStreams layout, so BuffStreams parses the same two levels
/// and only resolves its links against its own base URL.
/// </summary>
public class BuffStreamsParser : VIPLeagueParser
{
    public BuffStreamsParser()
    {
        baseUrl = SiteData.BuffStreamsBaseUrl;
    }
}
