namespace Welririx.Admin.ContentManager
{
	/// <summary>
	/// Kinds of node in the content layout tree, by the first part of the node's id
	/// </summary>
	public enum ContentNodeType
	{
		Grouping,
		Family,
		SubFamily,
		Applet,
		Page,
		LinkGroup,
		Link,
		LinkControl,
		TabItemGroup,
		TabItem,
		UccItemGroup,
		UccItem
	}
}
