// Stand-in for ScrapySharp, which the package registry here does not serve: only the CssSelect
// extension that the parsers call, for the selector forms they use, "tag" and "tag.class".
using HtmlAgilityPack;

namespace ScrapySharp.Extensions;

public static class CssSelectExtensions
{
    /// <summary>
    /// The descendants of node, in document order, that match the selector.
    /// </summary>
    public static IEnumerable<HtmlNode> CssSelect(this HtmlNode node, string selector)
    {
        string[] parts = selector.Split('.', 2);
        return node.Descendants().Where(descendant => descendant.NodeType == HtmlNodeType.Element
            && descendant.Name.Equals(parts[0], StringComparison.OrdinalIgnoreCase)
            && (parts.Length == 1 || descendant.HasClass(parts[1])));
    }

    /// <summary>
    /// The union of the matches under each node.
    /// </summary>
    public static IEnumerable<HtmlNode> CssSelect(this IEnumerable<HtmlNode> nodes, string selector)
    {
        return nodes.SelectMany(node => node.CssSelect(selector)).Distinct();
    }
}
