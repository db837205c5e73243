// The caller's part: no arguments prints the site rows; "<SiteName> <TreeViewDataType> <link>"
// expands one row and prints what comes back, so a printed row's data type and link walk the tree.
using SportsTree.CoreLibrary.Data;
using SportsTree.CoreLibrary.Handlers;
using SportsTree.CoreLibrary.Models;
using SportsTree.CoreLibrary.Services;

EventsHandler.SubscribeToUpdateStatusTextEvent += text => Console.WriteLine($"Status: {text}");

string? corsUrl = Environment.GetEnvironmentVariable("CORS_URL");
if (!string.IsNullOrEmpty(corsUrl)) HtmlService.CorsUrl = corsUrl;

List<TreeViewItemModel>? rows = args.Length == 0
    ? SiteData.GetSites()
    : await new ExpandHandler().GetExpandedItems(Enum.Parse<SiteName>(args[0]), Enum.Parse<TreeViewDataType>(args[1]), args[2]);

if (rows is null)
{
    Console.WriteLine("null");
    return;
}

foreach (TreeViewItemModel row in rows)
{
    Console.WriteLine($"{row.TreeViewDataType}\t{row.TreeViewText}\t{row.TreeViewLink}");
}
