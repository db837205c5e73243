using System.Globalization;
using SportsTree.CoreLibrary.Data;

namespace SportsTree.CoreLibrary.Utilities;

public static class StringExtensions
{
    /// <summary>
    /// A link that starts with "http" stays as it is; any other is put behind baseUrl, joined by
    /// one "/".
    /// </summary>
    public static string StartWithHttp(this string link, string baseUrl)
    {
        return link.StartsWith("http") ? link : $"{baseUrl.TrimEnd('/')}/{link.TrimStart('/')}";
    }

    /// <summary>
    /// Example: "2026-12-12T20:00:00+00:00" gives "Sat 20:00" on a machine in UTC; the same rule
    /// serves every site. A value that is not a date and time gives "".
    /// </summary>
    public static string GetDateTime(this string value, SiteName siteName)
    {
        return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset dateTime)
            ? dateTime.ToLocalTime().ToString("ddd HH:mm", CultureInfo.InvariantCulture)
            : "";
    }
}
