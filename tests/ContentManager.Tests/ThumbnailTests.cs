/*
 * Tests the thumbnail preview and the page editor callbacks. Open gives each page or item file its
 * own content, so the preview output shows which file was loaded. Tests also read the runner's
 * session values: ThumbnailInformation describes the last preview, and LastThumbnailNode is what
 * ThumbNailClicked later edits. PageEditorClosed takes a list of values whose layout differs for a
 * page, an item and a contained applet, and it refreshes the matching node.
 */
using Xunit;

namespace ContentManager.Tests
{
	/// <summary>
	/// Thumbnail preview and the page editor: ShowPageThumbnail, ThumbNailMenu, ThumbNailClicked, PageEditorClosed
	/// </summary>
	public class ThumbnailTests
	{
		/// <summary>
		/// This is the start of every page editor launch, and each node kind follows it with its
		/// own arguments.
		/// </summary>
		private const string Editor = "CallChildApplet Welririx.Content.Editor.PageEditorApplet (";

		/// <summary>
		/// Version files are written before the site starts, so the first tree already shows their
		/// icons.
		/// </summary>
		private static Runner Open(params string[] versionFiles)
		{
			Site site = new Site("Browse");
			foreach (string file in versionFiles)
			{
				site.Write(file, "version");
			}
			site.Write("Beta.aspx", "<p>beta page</p>").Write("Controls/Notes.ascx", "<p>notes control</p>").Write("Extra.ascx", "<p>extra tab</p>");
			site.Write("Agency/Agency_Links_PageNotesControl.ascx", "<p>notes link control</p>");
			Runner host = site.Start();
			host.Run("open");
			return host;
		}

		[Fact]
		public void APageThumbnailShowsItsFileInTheEditorPaneAndKeepsItsInformation()
		{
			Runner host = Open();

			string printed = host.Run("select " + Node.Beta, "ShowPageThumbnail").Replace("\r", "");

			// The editor pane's id carries a generated number, so a regex with \d+ is used.
			Assert.Matches("CmdSwapView uccThumbNail ~/ThumbNailPage.ascx\n<div id=\"ctl\\d+_EditorPane\">\n\t<p>beta page</p>", printed);
			Assert.Contains("\nCmdRenderScript instance.$(\"div[id$='_controlContainer']\", GetCurrentView().document).show()\nCmdRenderScript cview.initializeEditorAsThumbnail();\nResult: Success\n", printed);
			// ThumbnailInformation keeps the root path, moniker, page name, description and title
			// of the node shown.
			Assert.Equal("rootPath=~/; moniker=" + Node.Applet + "; pageName=Beta.aspx; pageDesc=Beta; pageTitle=Beta", host.State("ThumbnailInformation"));
			Assert.Equal(Node.Beta, host.State("LastThumbnailNode"));
		}

		/// <summary>
		/// The root path depends on the item kind: ~/Controls/ for the user control, ~/ for the
		/// tab, and ~/Agency/ for the link control, whose moniker is the link's. The family node
		/// gets the plain view with every field empty.
		/// </summary>
		[Theory]
		[InlineData(Node.UccNotes, "notes control", "rootPath=~/Controls/; moniker=" + Node.Applet + "; pageName=Notes.ascx; pageDesc=User control item swapped into the Civic Works page; pageTitle=Notes")]
		[InlineData(Node.TabExtra, "extra tab", "rootPath=~/; moniker=" + Node.Applet + "; pageName=Extra.ascx; pageDesc=Tab page loaded into tab pane tabMain; pageTitle=Extra")]
		[InlineData(Node.NotesControl, "notes link control", "rootPath=~/Agency/; moniker=Agency.Links.PageNotes; pageName=Agency_Links_PageNotesControl.ascx; pageDesc=Custom page extension tied to Civic Works object model; pageTitle=PageNotes Extension Control")]
		[InlineData(Node.Family, null, "rootPath=; moniker=; pageName=; pageDesc=; pageTitle=")]
		public void AnItemThumbnailShowsItsOwnFileAndAnyOtherNodeThePlainView(string node, string file, string information)
		{
			Runner host = Open();

			string printed = host.Run("select " + node, "ShowPageThumbnail");

			Assert.Contains("CmdSwapView uccThumbNail ~/ThumbNailPage.ascx", printed);
			if (file == null)
			{
				Assert.DoesNotContain("CmdRenderScript", printed);
			}
			else
			{
				Assert.Contains("<p>" + file + "</p>", printed);
			}
			Assert.Equal(information, host.State("ThumbnailInformation"));
		}

		[Fact]
		public void APageWhoseFileIsMissingFailsTheThumbnail()
		{
			// No file is written for alpha.aspx, so its preview fails with 44027.
			string printed = Open().Run("select PAGE-_-" + Node.Applet + "-_-alpha.aspx", "ShowPageThumbnail");

			Assert.Contains("Result: 44027 Unexpected error while attempting to load thumbnail", printed);
		}

		/// <summary>
		/// The arguments follow the node kind. A page passes name, description, title and applet.
		/// An item adds its container and host page. A link control starts with two booleans.
		/// </summary>
		[Theory]
		[InlineData(Node.Beta, "Beta.aspx, Beta, Beta, " + Node.Applet + ")")]
		[InlineData(Node.UccNotes, "uccNotes, Notes.ascx, ContentHome.aspx, Notes, User control item swapped into the Civic Works page, " + Node.Applet + ")")]
		[InlineData(Node.TabExtra, "tabMain, Extra.ascx, ContentHome.aspx, Extra, Tab page loaded into tab pane tabMain, " + Node.Applet + ")")]
		[InlineData(Node.NotesControl, "True, False, " + Node.Applet + ", ContentHome.aspx, Agency.Links.PageNotes, PageNotes Extension Control, Custom page extension tied to Civic Works object model)")]
		public void TheMenusEditLaunchesThePageEditorWithTheArgumentsOfTheNodesKind(string node, string arguments)
		{
			string printed = Open().Run("select " + node, "ThumbNailMenu");

			Assert.Contains(Editor + arguments + " -> PageEditorClosed\nResult: Success", printed.Replace("\r", ""));
		}

		[Fact]
		public void EditingAnItemThatMatchesNoItemOfThePageFails()
		{
			// The id names container uccNone and item None.ascx, which the page does not hold.
			string printed = Open().Run("select UCCITEM-_-" + Node.Applet + "-_-ContentHome.aspx-_-uccNone-_-None.ascx", "ThumbNailMenu");

			Assert.Contains("Result: 0 Unable to locate the sub document item for container uccNone and item None.ascx", printed);
		}

		[Fact]
		public void ClickingTheThumbnailEditsTheLastOneShownAndFailsWhenNoneIsKept()
		{
			Runner host = Open();
			// Selecting the family after the preview does not clear LastThumbnailNode, so the
			// click still edits Beta. After "close" the session is gone and the click fails.
			host.Run("select " + Node.Beta, "ShowPageThumbnail", "select " + Node.Family);

			Assert.Contains(Editor + "Beta.aspx, Beta, Beta, " + Node.Applet + ") -> PageEditorClosed", host.Run("ThumbNailClicked"));
			host.Run("close");
			Assert.Contains("Result: 0 Unable to find the session identifier for the thumbnail node", host.Run("ThumbNailClicked"));
		}

		[Fact]
		public void ClosingThePageEditorRefreshesThePageNodeByItsFilesState()
		{
			Runner host = Open();
			host.Run("select " + Node.Beta);

			// The page form sends two values: the page name and the applet moniker.
			string printed = host.Run("PageEditorClosed Beta.aspx " + Node.Applet).Replace("\r", "");

			// The node is reset, given its icon and menu, and has its children added again,
			// starting with the link group. The preview is shown again with the file's content.
			Assert.Contains("CmdResetNode MenuTree " + Node.Beta + "\nCmdSetTreeNodeIcon MenuTree " + Node.Beta + " icon=page\nCmdAddTreeContextMenuCommands MenuTree " + Node.Beta + " menu: Edit Beta page -> ThumbNailMenu\nCmdAddTreeNode MenuTree " + Node.Beta + " <- PAGELINKGROUP", printed);
			Assert.Contains("<p>beta page</p>", printed);
		}

		[Fact]
		public void ClosingThePageEditorOfAnotherLayoutAppletRefreshesItsPageNode()
		{
			Runner host = Open();
			host.Run("select " + Node.OrdersHome);

			string printed = host.Run("PageEditorClosed ContentHome.aspx Demo.Orders.OrderApplet").Replace("\r", "");

			Assert.Contains("CmdResetNode MenuTree " + Node.OrdersHome + "\nCmdSetTreeNodeIcon MenuTree " + Node.OrdersHome + " icon=page\n", printed);
		}

		[Theory]
		[InlineData(Node.UccNotes, "Notes.ascx", "uccNotes", "Edit uccNotes - Notes.ascx user control item -> ThumbNailMenu")]
		[InlineData(Node.TabExtra, "Extra.ascx", "tabMain", "Edit Extra tab pane item -> ThumbNailMenu")]
		public void ClosingAnItemEditorRefreshesThatItemsNode(string node, string control, string container, string menu)
		{
			Runner host = Open();
			host.Run("select " + node);

			// In the item form the values are control, applet, an x, true, an x, host page and
			// container. The x places hold an arbitrary value.
			string printed = host.Run("PageEditorClosed " + control + " " + Node.Applet + " x true x ContentHome.aspx " + container).Replace("\r", "");

			// After the refresh the menu text carries the container name, for example "uccNotes -
			// Notes.ascx".
			Assert.Contains("CmdResetNode MenuTree " + node + "\nCmdSetTreeNodeIcon MenuTree " + node + " icon=page\nCmdAddTreeContextMenuCommands MenuTree " + node + " menu: " + menu + "\nCmdNoMoreTreeNodes MenuTree " + node + "\n", printed);
		}

		[Fact]
		public void ClosingAContainedAppletRefreshesItsLinkControlNode()
		{
			Runner host = Open();
			host.Run("select " + Node.NotesControl);

			// In the contained applet form, the link moniker is the second value, the applet the
			// fifth and the page the sixth.
			string printed = host.Run("PageEditorClosed x Agency.Links.PageNotes x x " + Node.Applet + " ContentHome.aspx").Replace("\r", "");

			Assert.Contains("CmdResetNode MenuTree " + Node.NotesControl + "\nCmdSetTreeNodeIcon MenuTree " + Node.NotesControl + " icon=page\nCmdAddTreeContextMenuCommands MenuTree " + Node.NotesControl + " menu: Edit PageNotesControl  -> ThumbNailMenu | Delete PageNotesControl  -> DeleteControlCollection\nCmdNoMoreTreeNodes", printed);
		}

		/// <summary>
		/// A single value, or a page that the applet does not have, prints only Success.
		/// </summary>
		[Theory]
		[InlineData("Beta.aspx")]
		[InlineData("Gone.aspx " + Node.Applet)]
		public void ClosingTheEditorWithFewerThanTwoValuesOrOnAPageTheAppletNoLongerHasChangesNothing(string values)
		{
			Runner host = Open();
			host.Run("select " + Node.Beta);

			Assert.Equal("Result: Success\n", host.Run("PageEditorClosed " + values).Replace("\r", ""));
		}

		[Theory]
		[InlineData(Node.Beta, "Beta.aspx.temp", "pagetemp", "Edit Beta page -> ThumbNailMenu | Commit temporary changes -> CommitTempChanges | Discard temporary changes -> DiscardTempChanges")]
		[InlineData(Node.UccNotes, "Controls/Notes.ascx.changes", "pagesaved", "Edit uccNotes - Notes.ascx user control item -> ThumbNailMenu | Rollback to original version -> RollbackToOriginal")]
		public void AVersionUpdateRefreshesTheNodesIconAndMenuByItsFilesState(string node, string versionFile, string icon, string menu)
		{
			// A Notes backup is always written. Notes with changes gets pagesaved and rollback.
			// Beta with only a temp file gets pagetemp with commit and discard but no rollback.
			Runner host = Open(versionFile, "Controls/Notes.ascx.backup");
			host.Run("select " + node);

			string printed = host.Run("VersionPageUpdate " + node).Replace("\r", "");

			Assert.Contains("CmdSetTreeNodeIcon MenuTree " + node + " icon=" + icon + "\nCmdAddTreeContextMenuCommands MenuTree " + node + " menu: " + menu + "\n", printed);
		}
	}
}
