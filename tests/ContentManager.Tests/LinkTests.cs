/*
 * Tests business object links and control collections. Each test selects a node and sends one
 * callback, then checks the printed commands and the files left on the site. Site files are
 * changed between calls to decide which branch a callback takes, for example adding a LINK entry
 * to App_Data/Agency.xml or writing a control file.
 */
using Xunit;

namespace ContentManager.Tests
{
	/// <summary>
	/// Business object links and control collections: create, delete, manage, title; add and delete a control collection
	/// </summary>
	public class LinkTests
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so every test gets its own site and
		/// file edits do not carry over from one test to another.
		/// </summary>
		private readonly Site m_Site = new Site("Browse");

		/// <summary>
		/// Open and select go in a single Run call, and the runner returned keeps that selection.
		/// </summary>
		private Runner Open(string node)
		{
			Runner host = m_Site.Start();
			host.Run("open", "select " + node);
			return host;
		}

		/// <summary>
		/// The cases are the home page's link group, Gamma's link group, Beta's link group (which
		/// is refused) and a page node (which is the wrong kind for linking).
		/// </summary>
		[Theory]
		[InlineData(Node.Links, "CallChildApplet Welririx.Core.AgencyUtils.LinkComponentToPageApplet (BusObjPageItem{PageName=ContentHome.aspx, PageTitle=Content Manager, PageDescription=Tree and thumbnail, ")]
		[InlineData("PAGELINKGROUP-_-" + Node.Applet + "-_-Gamma.aspx", "CallChildApplet Welririx.Core.AgencyUtils.LinkComponentToPageApplet (BusObjPageItem{PageName=Gamma.aspx, PageTitle=Gamma.aspx, PageDescription=Gamma, ")]
		[InlineData("PAGELINKGROUP-_-" + Node.Applet + "-_-Beta.aspx", "CmdShowMessageBox Ok [] You cannot add a business object to this form.")]
		[InlineData(Node.Beta, "CmdShowMessageBox Ok [] Invalid node type found for linking business object to page")]
		public void LinkingABusinessObjectLaunchesTheLinkAppletForAPageWithBusinessObjects(string node, string printed)
		{
			string launched = Open(node).Run("LinkBusinessObject");

			Assert.Contains(printed, launched);
			// Only a launched link applet carries the business object list and the
			// BusinessObjectLinkAppletClosed callback.
			if (printed.StartsWith("CallChildApplet"))
			{
				Assert.Contains("BusinessObjects=[Agency.Links.Order], SharedBy=", launched);
				Assert.Contains(", " + Node.Applet + ") -> BusinessObjectLinkAppletClosed", launched);
			}
		}

		[Fact]
		public void ClosingTheLinkAppletAddsTheGroupsLinksAgainOrSaysNoneWasFound()
		{
			Runner host = Open("PAGELINKGROUP-_-" + Node.Applet + "-_-Beta.aspx");
			// The first close finds no Memo link and reports it. The test then puts a LINK element
			// before the closing AGENCY tag so that the second close finds it.
			Assert.Contains("CmdShowMessageBox Ok [] Could not find new business page link in configuration file", host.Run("BusinessObjectLinkAppletClosed Agency.Links.Memo"));
			m_Site.Write("App_Data/Agency.xml", m_Site.Read("App_Data/Agency.xml").Replace("</AGENCY>", "<LINK family=\"Welririx.Admin.ContentManager\" component=\"ContentManagerApplet\" page=\"Beta.aspx\" namespace=\"Agency.Links\" name=\"Memo\" /></AGENCY>"));

			string printed = host.Run("BusinessObjectLinkAppletClosed Agency.Links.Memo").Replace("\r", "");

			// The group node is reset and then filled again with the new link under it.
			Assert.StartsWith("CmdResetNode MenuTree PAGELINKGROUP-_-" + Node.Applet + "-_-Beta.aspx\nCmdAddTreeNode MenuTree PAGELINKGROUP-_-" + Node.Applet + "-_-Beta.aspx expanded <- PAGELINK-_-" + Node.Applet + "-_-Beta.aspx-_-Agency.Links.Memo \"Memo\"", printed);
		}

		[Fact]
		public void DeletingALinkRemovesItForEveryAppletSharingThePageWithItsControlAndItsNode()
		{
			// The control file exists, so deleting the link must also delete that file.
			m_Site.Write("Agency/Agency_Links_PageNotesControl.ascx", "<p>notes</p>");
			Runner host = Open(Node.Notes);

			string printed = host.Run("DeletePageLink");

			Assert.Contains("CmdTreeDeleteNode MenuTree " + Node.Notes + "\nResult: Success", printed.Replace("\r", ""));
			// Every PageNotes entry is gone from the configuration. The Audit links of both
			// applets that use ContentHome.aspx stay.
			Assert.DoesNotContain("PageNotes", m_Site.Read("App_Data/Agency.xml"));
			Assert.Contains("component=\"ContentManagerApplet\" page=\"ContentHome.aspx\" namespace=\"Agency.Links\" name=\"Audit\"", m_Site.Read("App_Data/Agency.xml"));
			Assert.Contains("component=\"OrderApplet\" page=\"ContentHome.aspx\" namespace=\"Agency.Links\" name=\"Audit\"", m_Site.Read("App_Data/Agency.xml"));
			Assert.Null(m_Site.Read("Agency/Agency_Links_PageNotesControl.ascx"));
		}

		/// <summary>
		/// With no metadata written the table key is 12. Metadata giving key 7 changes it to 7. A
		/// family without the table fails with 44090. Audit uses a system table and is refused.
		/// </summary>
		[Theory]
		[InlineData(Node.Notes, null, "CallChildApplet Welririx.MetaData.MetaDataWizards.TableContentApplet (12, True)\nResult: Success")]
		[InlineData(Node.Notes, "<METADATA><FAMILY name=\"Agency.Links\"><TABLE common=\"PageNoteCollection\" key=\"7\" /></FAMILY></METADATA>", "TableContentApplet (7, True)\n")]
		[InlineData(Node.Notes, "<METADATA><FAMILY name=\"Agency.Links\" /></METADATA>", "Result: 44090 Unable to open table manager for link PageNotes.  The component Agency.Links.PageNoteCollection was not found in the database.")]
		[InlineData(Node.Audit, null, "CmdShowMessageBox Ok [] This link uses table Welririx.System.Audit.  This is a system table and cannot be edited.")]
		public void ManagingALinksBusinessObjectOpensItsTableUnlessItIsASystemTable(string node, string metaData, string printed)
		{
			// A null leaves the site's own MetaData.xml as it is.
			if (metaData != null)
			{
				m_Site.Write("App_Data/MetaData.xml", metaData);
			}

			Assert.Contains(printed, Open(node).Run("ManageLinksBusinessObject").Replace("\r", ""));
		}

		[Theory]
		[InlineData(Node.Notes, "(Notes, ContentHome.aspx, " + Node.Applet + ", PageNotes)")]
		[InlineData(Node.Audit, "(, ContentHome.aspx, " + Node.Applet + ", Audit)")]
		public void SettingALinksTitleLaunchesTheTitleApplet(string node, string arguments)
		{
			// Notes passes its title as the first argument, while Audit passes an empty one.
			Assert.Contains("CallChildApplet Welririx.Core.AgencyUtils.SetPageTitleApplet " + arguments + "\n", Open(node).Run("SetBusinessObjectPageTitle").Replace("\r", ""));
		}

		[Fact]
		public void AddingAControlCollectionLaunchesTheGeneratorForTheLinkAndItsPage()
		{
			string printed = Open(Node.Audit).Run("AddControlCollection");

			// The generator gets the parent and child monikers and the properties that join them,
			// along with the page item.
			Assert.Contains("CallChildApplet Welririx.Core.AgencyUtils.CreateAgencyControlCollectionApplet (ComponentLinkGenerator{ParentMoniker=Agency.Links.Order, ChildMoniker=Welririx.System.Audit, ChildProperty=OrderId, ParentProperty=Id, ClassName=Audit, PageItem=BusObjPageItem{PageName=ContentHome.aspx, ", printed);
			Assert.Contains("]}}) -> ControlCollectionAppletClosed", printed);
		}

		/// <summary>
		/// On another applet's page, a known applet launches the generator with its own page title
		/// (Orders). A search form is refused. An applet that cannot be created fails with 44123.
		/// </summary>
		[Theory]
		[InlineData("Demo.Orders.OrderApplet-_-ContentHome.aspx", "CallChildApplet Welririx.Core.AgencyUtils.CreateAgencyControlCollectionApplet (ComponentLinkGenerator{ParentMoniker=Agency.Links.Order, ChildMoniker=Welririx.System.Audit, ChildProperty=OrderId, ParentProperty=Id, ClassName=Audit, PageItem=BusObjPageItem{PageName=ContentHome.aspx, PageTitle=Orders, ")]
		[InlineData("Demo.Orders.OrderSearchApplet-_-Find.aspx", "CmdShowMessageBox Ok [] This page is used as part of a search form.  Search forms cannot have control collections attached.")]
		[InlineData("Demo.Gone.LostApplet-_-Lost.aspx", "Result: 44123 Unable to create an instance of the specified applet. mon = Demo.Gone.LostApplet")]
		public void AddingAControlCollectionToAnotherAppletsPageNeedsAnAppletThePlatformKnowsAndNoSearchForm(string page, string printed)
		{
			Assert.Contains(printed, Open("PAGELINK-_-" + page + "-_-Agency.Links.Audit").Run("AddControlCollection"));
		}

		[Fact]
		public void ClosingTheGeneratorAddsTheControlNodeAndDropsAddFromTheLinksMenu()
		{
			Runner host = Open(Node.Audit);
			// Before the control file exists, closing the generator prints only Success.
			Assert.Equal("Result: Success\n", host.Run("ControlCollectionAppletClosed").Replace("\r", ""));
			// Once the file exists, the next close adds the control node and drops "Add control
			// collection" from the link's menu.
			m_Site.Write("Agency/Agency_Links_AuditControl.ascx", "<p>audit</p>");

			string printed = host.Run("ControlCollectionAppletClosed").Replace("\r", "");

			Assert.Contains("CmdAddTreeNode MenuTree " + Node.Audit + " <- EXTENSIONCONTROL-_-" + Node.Applet + "-_-ContentHome.aspx-_-Agency.Links.Audit \"AuditControl\" icon=page children=False menu: Edit AuditControl  -> ThumbNailMenu | Delete AuditControl  -> DeleteControlCollection\n", printed);
			Assert.Contains("CmdAddTreeContextMenuCommands MenuTree " + Node.Audit + " menu: Delete page link Audit  -> DeletePageLink | Manage this link's business object -> ManageLinksBusinessObject | Set Page Title -> SetBusinessObjectPageTitle\n", printed);
		}

		[Fact]
		public void DeletingAControlCollectionDeletesItsFileAndNodeAndOffersAddAgain()
		{
			m_Site.Write("Agency/Agency_Links_PageNotesControl.ascx", "<p>notes</p>");

			string printed = Open(Node.NotesControl).Run("DeleteControlCollection").Replace("\r", "");

			Assert.Null(m_Site.Read("Agency/Agency_Links_PageNotesControl.ascx"));
			// After the control node is deleted, the link's menu offers "Add control collection"
			// again.
			Assert.StartsWith("CmdTreeDeleteNode MenuTree " + Node.NotesControl + "\nCmdAddTreeContextMenuCommands MenuTree " + Node.Notes + " menu: Add control collection to page link PageNotes  -> AddControlCollection | Delete page link PageNotes  -> DeletePageLink", printed);
			// The thumbnail pane goes back to the plain view.
			Assert.Contains("CmdSwapView uccThumbNail ~/ThumbNailPage.ascx", printed);
			Assert.EndsWith("Result: Success\n", printed);
		}
	}
}
