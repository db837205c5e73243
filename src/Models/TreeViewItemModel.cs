/*
 * Data for one tree node: display text, target link and node kind.
 */
using SportsTree.CoreLibrary.Data;
namespace SportsTree.CoreLibrary.Models;

public class TreeViewItemModel
{
    public string TreeViewText { get; set; }
    public string TreeViewLink { get; set; }
    public string TreeViewDataType { get; set; }
}
