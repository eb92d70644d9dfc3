/*
 * Tests the layout tree by starting a runner on the "Browse" site, selecting a node id and sending
 * AddChildNodes, then checking the tree commands that were printed. Node ids grow by adding
 * "-_-KIND-_-name" segments to the parent's id, so a subfamily or applet id always starts with the
 * id of the node above it. Tests that care about order search the printed text from the previous
 * match onward. Failures show up as a final "Result:" line that carries an error number, where a
 * success would print "Result: Success".
 */
using Xunit;

namespace ContentManager.Tests
{
	/// <summary>
	/// Browse the layout tree: expand families, subfamilies and applets; open on a given page
	/// </summary>
	public class BrowseTests
	{
		/// <summary>
		/// Runs "open" with no arguments, so the tree starts at its default root. Any test that
		/// selects a node needs this step first.
		/// </summary>
		private static Runner Open(Site site)
		{
			Runner host = site.Start();
			host.Run("open");
			return host;
		}

		[Fact]
		public void ExpandingAFamilyAddsItsSubfamiliesAndApplets()
		{
			// One Run call takes several commands in turn and returns their output joined
			// together, so the select and the expand both appear in printed.
			string printed = Open(new Site("Browse")).Run("select " + Node.Family, "AddChildNodes");

			// Shared is expected to report children=True and Empty children=False, so the flag
			// changes from one subfamily to the next and is not fixed.
			Assert.Contains(Node.Family + " <- " + Node.Family + "-_-SUBFAMILY-_-Shared \"Shared\" icon=none children=True", printed);
			Assert.Contains(Node.Family + " <- " + Node.Family + "-_-SUBFAMILY-_-Empty \"Empty\" icon=none children=False", printed);
			Assert.Contains(Node.Family + " <- " + Node.AppletNode + " \"Content Manager\" icon=none", printed);
			Assert.Contains(Node.Family + " <- " + Node.Family + "-_-APPLET-_-Demo.Orders.EmptyApplet \"Empty\" icon=none", printed);
			// An applet that the layout filters out gets no node of any kind.
			Assert.DoesNotContain("FrenchApplet", printed);
			// Removing carriage returns lets the "\n" endings match on any platform's newline
			// convention.
			Assert.EndsWith("Result: Success\n", printed.Replace("\r", ""));
		}

		[Fact]
		public void SubfamiliesFollowTheLocaleAndLicenceFilters()
		{
			// The same runner is kept so the expand can be repeated after the licence is added,
			// with no second open.
			Runner host = Open(new Site("Browse"));
			string printed = host.Run("select " + Node.Family, "AddChildNodes");
			Assert.DoesNotContain("SUBFAMILY-_-Quebec", printed);
			Assert.DoesNotContain("SUBFAMILY-_-Licensed", printed);

			// No select is sent again, so the expand acts on the node that is still selected. The
			// licence only brings back the Licensed subfamily, and Quebec stays hidden.
			host.AddLicence("LIC-SUB");
			printed = host.Run("AddChildNodes");

			Assert.Contains(Node.Family + "-_-SUBFAMILY-_-Licensed \"Licensed\"", printed);
			Assert.DoesNotContain("SUBFAMILY-_-Quebec", printed);
		}

		[Theory]
		[InlineData("Missing", "44106 The applet requested could not be found in the content layout file. moniker= Demo.Orders.NotInApplets")]
		[InlineData("NoMoniker", "44082 No mon attribute was found on the defined applet tag")]
		public void AFamilysBrokenAppletFailsTheExpand(string family, string error)
		{
			// The family id is written out in full because these broken families are not Node
			// constants. The error text is the last line of output.
			string printed = Open(new Site("Browse")).Run("select GROUPING-_-Administration-_-FAMILY-_-" + family, "AddChildNodes");

			Assert.EndsWith("Result: " + error + "\n", printed.Replace("\r", ""));
		}

		[Fact]
		public void ExpandingNestedSubfamiliesAddsTheirSubfamiliesAndApplets()
		{
			Runner host = Open(new Site("Browse"));
			string shared = Node.Family + "-_-SUBFAMILY-_-Shared";

			// Expanding one level returns only that level's children. The Nested applet shows up
			// only after Nested itself is expanded.
			Assert.Contains(shared + " <- " + shared + "-_-SUBFAMILY-_-Nested \"Nested\" icon=none children=True", host.Run("select " + shared, "AddChildNodes"));
			Assert.Contains(shared + "-_-SUBFAMILY-_-Nested <- " + shared + "-_-SUBFAMILY-_-Nested-_-APPLET-_-Demo.Orders.OrderApplet \"Orders\"", host.Run("select " + shared + "-_-SUBFAMILY-_-Nested", "AddChildNodes"));
		}

		[Fact]
		public void ExpandingAnAppletAddsItsChildAppletsThenItsPagesByNameEachWithItsGroupsInOrder()
		{
			Site site = new Site("Browse");
			// With the link's control file present, the PageNotes link is listed with
			// children=True and its control node.
			site.Write("Agency/Agency_Links_PageNotesControl.ascx", "<p>notes</p>");

			string printed = Open(site).Run("select " + Node.AppletNode, "AddChildNodes").Replace("\r", "");

			// Child applets come first, then pages in name order with case ignored: alpha, Beta,
			// the home page, Gamma. Under the home page, each group lists its items before the
			// next group starts.
			string[] order =
			{
				Node.AppletNode + " <- " + Node.AppletNode + "-_-APPLET-_-Demo.Orders.ChildApplet \"Child Applet\"",
				Node.AppletNode + " <- PAGE-_-" + Node.Applet + "-_-alpha.aspx \"Alpha\" icon=page children=True tooltip=\"Alpha\\nFirst\" menu: Edit Alpha page -> ThumbNailMenu\n",
				Node.AppletNode + " <- " + Node.Beta + " \"Beta\" icon=page children=True tooltip=\"Beta\" menu",
				Node.AppletNode + " <- " + Node.Home + " \"Content Manager\"",
				Node.Home + " <- " + Node.Links + " \"Business Object Links\" icon=none children=True menu: Create data link to page Content Manager -> LinkBusinessObject\n",
				Node.Links + " <- " + Node.Audit + " \"Audit\" icon=page children=False menu: Add control collection to page link Audit  -> AddControlCollection | Delete page link Audit  -> DeletePageLink",
				Node.Links + " <- " + Node.Notes + " \"PageNotes\" icon=page children=True menu: Delete page link PageNotes  -> DeletePageLink",
				Node.Notes + " <- " + Node.NotesControl + " \"PageNotesControl\" icon=page children=False menu: Edit PageNotesControl  -> ThumbNailMenu | Delete PageNotesControl  -> DeleteControlCollection\n",
				Node.Home + " <- " + Node.TabGroup + " \"Tab Pane Items\" icon=none",
				Node.TabGroup + " <- " + Node.TabGeneral + " \"General Tab\" icon=page children=False menu: Edit General Tab tab pane item -> ThumbNailMenu\n",
				Node.TabGroup + " <- " + Node.TabExtra + " \"Extra\"",
				Node.Home + " <- " + Node.UccGroup + " \"UserControl Items\" icon=none",
				Node.UccGroup + " <- " + Node.UccNotes + " \"uccNotes - Notes.ascx\" icon=page children=False menu: Edit Notes.ascx user control item -> ThumbNailMenu\n",
				Node.AppletNode + " <- PAGE-_-" + Node.Applet + "-_-Gamma.aspx \"Gamma.aspx\"",
			};
			// The search starts where the previous line was found. If Beta came before alpha,
			// looking for Beta from alpha's position would give -1 and fail.
			int at = 0;
			foreach (string line in order)
			{
				at = printed.IndexOf(line, at);
				Assert.True(at >= 0, "missing, or out of order: " + line);
			}
			// Only the lowercase alpha.aspx id may appear.
			Assert.DoesNotContain("ALPHA.aspx", printed);
			// Beta gets no tab-pane or user-control group.
			Assert.DoesNotContain(Node.Beta + " <- TABITEMS", printed);
			Assert.DoesNotContain(Node.Beta + " <- UCCITEMS", printed);
		}

		[Fact]
		public void APagesOrItemsIconAndMenuFollowItsTempChangesAndBackupFiles()
		{
			Site site = new Site("Browse");
			// Write returns the site, so calls chain. Beta has temp, changes and backup files,
			// Notes has changes and backup, Footer has only a backup, and General has only a temp
			// file.
			site.Write("Beta.aspx.temp", "b").Write("Beta.aspx.changes", "c").Write("Beta.aspx.backup", "o");
			site.Write("Controls/Notes.ascx.changes", "c").Write("Controls/Notes.ascx.backup", "o");
			site.Write("Footer.ascx.backup", "o");
			site.Write("General.ascx.temp", "g");

			string printed = Open(site).Run("select " + Node.AppletNode, "AddChildNodes");

			// A temp file gives the pagetemp icon with commit and discard. The backup adds
			// rollback.
			Assert.Contains(Node.Beta + " \"Beta\" icon=pagetemp children=True tooltip=\"Beta\" menu: Edit Beta page -> ThumbNailMenu | Commit temporary changes -> CommitTempChanges | Discard temporary changes -> DiscardTempChanges | Rollback to original version -> RollbackToOriginal", printed);
			Assert.Contains(Node.UccNotes + " \"uccNotes - Notes.ascx\" icon=pagesaved children=False menu: Edit Notes.ascx user control item -> ThumbNailMenu | Rollback to original version -> RollbackToOriginal", printed);
			// A backup alone, with no changes file, leaves the plain icon and no rollback entry.
			Assert.Contains("uccFooter-_-Footer.ascx \"uccFooter - Footer.ascx\" icon=page children=False menu: Edit Footer.ascx user control item -> ThumbNailMenu\n", printed.Replace("\r", ""));
			// A temp file with no backup offers commit and discard but no rollback.
			Assert.Contains(Node.TabGeneral + " \"General Tab\" icon=pagetemp children=False menu: Edit General Tab tab pane item -> ThumbNailMenu | Commit temporary changes -> CommitTempChanges | Discard temporary changes -> DiscardTempChanges\n", printed.Replace("\r", ""));
		}

		[Fact]
		public void AnAppletWithNoPagesSaysSo()
		{
			string printed = Open(new Site("Browse")).Run("select " + Node.Family + "-_-APPLET-_-Demo.Orders.EmptyApplet", "AddChildNodes");

			// An applet with no pages shows a message box instead of adding nodes.
			Assert.Contains("CmdShowMessageBox Ok [] No pages have been defined for the applet\n", printed.Replace("\r", ""));
		}

		/// <summary>
		/// An id with too few segments fails with 44102. A PAGE segment under a family is a kind
		/// that is not known there and fails with 44101.
		/// </summary>
		[Theory]
		[InlineData("GROUPING-_-Administration", "44102 Invalid node length found for the id. NodeID = GROUPING-_-Administration")]
		[InlineData(Node.Family + "-_-PAGE-_-x", "44101 Invalid node was found. NodeID = " + Node.Family + "-_-PAGE-_-x")]
		public void ANodeIdTooShortOrOfAnUnknownKindFails(string node, string error)
		{
			string printed = Open(new Site("Browse")).Run("select " + node, "AddChildNodes");

			Assert.EndsWith("Result: " + error + "\n", printed.Replace("\r", ""));
		}

		[Fact]
		public void OpeningOnAPageExpandsTheTreeToItAndSelectsIt()
		{
			string shared = Node.Family + "-_-SUBFAMILY-_-Shared";
			// The runner is started here without the Open helper, because open needs the applet
			// moniker, root path and page name.
			string printed = new Site("Browse").Start().Run("open Demo.Orders.OrderApplet ~/Orders/ ContentHome.aspx").Replace("\r", "");

			Assert.Contains("View: ~/ContentHome.aspx (new window)", printed);
			// The grouping is expanded first, then each subfamily downward. The page node is added
			// before its applet is expanded, and the page is selected last.
			string[] order =
			{
				"CmdTreeExpandNode MenuTree GROUPING-_-Administration\n",
				"CmdTreeExpandNode MenuTree " + Node.Family + "\n",
				"CmdTreeExpandNode MenuTree " + shared + "\n",
				"CmdTreeExpandNode MenuTree " + shared + "-_-SUBFAMILY-_-Nested\n",
				shared + "-_-SUBFAMILY-_-Nested-_-APPLET-_-Demo.Orders.OrderApplet <- PAGE-_-Demo.Orders.OrderApplet-_-ContentHome.aspx \"Orders\"",
				"CmdTreeExpandNode MenuTree " + shared + "-_-SUBFAMILY-_-Nested-_-APPLET-_-Demo.Orders.OrderApplet\n",
				"CmdTreeSelectNode MenuTree PAGE-_-Demo.Orders.OrderApplet-_-ContentHome.aspx\nResult: Success\n",
			};
			int at = 0;
			foreach (string line in order)
			{
				at = printed.IndexOf(line, at);
				Assert.True(at >= 0, "missing, or out of order: " + line);
			}
		}

		[Fact]
		public void OpeningOnAnAppletTheLayoutDoesNotHoldWarns()
		{
			// An applet moniker that is not in the layout produces a page-level warning and no
			// selection.
			string printed = new Site("Browse").Start().Run("open Demo.Unknown ~ ContentHome.aspx");

			Assert.Contains("CmdSetPageLevelMsg Warning: Content Manager cannot find the page.", printed);
		}
	}
}
