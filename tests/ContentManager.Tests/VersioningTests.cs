/*
 * Tests commit, discard and rollback for single nodes and for whole groups. Open gives every
 * editable file an "original" copy and an "edited" .temp copy, so the file contents show which
 * copy ended up where. Each action first prints a Yes/No box that names a follow-up callback, and
 * the answer comes back as that callback followed by Yes or No.
 */
using Xunit;

namespace ContentManager.Tests
{
	/// <summary>
	/// Versioning: commit, discard and roll back a page's or an item's changes, one file or a whole group
	/// </summary>
	public class VersioningTests
	{
		private readonly Site m_Site = new Site("Browse");

		private Runner Open(string node)
		{
			// All files are seeded the same way, so the group tests start with every item holding
			// temporary changes.
			foreach (string file in new[] { "Beta.aspx", "Controls/Notes.ascx", "Footer.ascx", "General.ascx", "Extra.ascx", "Agency/Agency_Links_PageNotesControl.ascx" })
			{
				m_Site.Write(file, "original").Write(file + ".temp", "edited");
			}
			Runner host = m_Site.Start();
			host.Run("open", "select " + node);
			return host;
		}

		[Theory]
		[InlineData(Node.Beta, "Beta.aspx")]
		[InlineData(Node.UccNotes, "Controls/Notes.ascx")]
		[InlineData(Node.TabGeneral, "General.ascx")]
		[InlineData(Node.NotesControl, "Agency/Agency_Links_PageNotesControl.ascx")]
		public void CommittingOnYesPutsTheTempFileInPlaceKeepsTheOriginalAndRefreshesTheNode(string node, string file)
		{
			Runner host = Open(node);

			// The box defaults to No, so nothing changes until the answer is sent.
			Assert.Contains("CmdShowMessageBox YesNo [No] Altered files can only be rolled back to the <b>original</b> document.  Do you still wish to continue? -> CommitTempChangesPrompt", host.Run("CommitTempChanges"));
			string printed = host.Run("CommitTempChangesPrompt Yes");

			// After Yes, the temp content becomes the file, the original moves to .backup, a
			// .changes file is created and the temp file is removed.
			Assert.Equal("edited", m_Site.Read(file));
			Assert.Equal("original", m_Site.Read(file + ".backup"));
			Assert.NotNull(m_Site.Read(file + ".changes"));
			Assert.Null(m_Site.Read(file + ".temp"));
			Assert.Contains("CmdSetTreeNodeIcon MenuTree " + node + " icon=pagesaved", printed);
			Assert.Contains(" | Rollback to original version -> RollbackToOriginal\nCmd", printed.Replace("\r", ""));
		}

		[Theory]
		[InlineData(Node.Beta, "CommitTempChanges", "CommitTempChangesPrompt", "Beta.aspx")]
		[InlineData(Node.UccNotes, "CommitTempChanges", "CommitTempChangesPrompt", "Controls/Notes.ascx")]
		[InlineData(Node.TabGeneral, "CommitTempChanges", "CommitTempChangesPrompt", "General.ascx")]
		[InlineData(Node.UccGroup, "CommitAllUccItemChanges", "CommitAllTempChangesPrompt", "Footer.ascx")]
		[InlineData(Node.TabGroup, "CommitAllTabPaneChanges", "CommitAllTempChangesPrompt", "Extra.ascx")]
		public void TheAnswerActsOnTheNodeThePromptOpenedOnWhateverIsSelectedSince(string node, string method, string prompt, string file)
		{
			Runner host = Open(node);
			// Another node is selected between the prompt and the answer, and the answer still
			// acts on the node that raised the prompt.
			host.Run(method, "select " + Node.OrdersHome);

			Assert.EndsWith("Result: Success\n", host.Run(prompt + " Yes").Replace("\r", ""));
			Assert.Equal("edited", m_Site.Read(file));
		}

		[Fact]
		public void AnsweringNoChangesNothing()
		{
			Runner host = Open(Node.Beta);
			host.Run("CommitTempChanges");

			Assert.Equal("Result: Success\n", host.Run("CommitTempChangesPrompt No").Replace("\r", ""));
			Assert.Equal("original", m_Site.Read("Beta.aspx"));
			Assert.Equal("edited", m_Site.Read("Beta.aspx.temp"));
		}

		[Fact]
		public void ASecondCommitKeepsTheFirstOriginalInTheBackup()
		{
			Runner host = Open(Node.Beta);
			host.Run("CommitTempChanges", "CommitTempChangesPrompt Yes");
			m_Site.Write("Beta.aspx.temp", "edited again");

			host.Run("CommitTempChanges", "CommitTempChangesPrompt Yes");

			Assert.Equal("edited again", m_Site.Read("Beta.aspx"));
			Assert.Equal("original", m_Site.Read("Beta.aspx.backup"));
		}

		[Fact]
		public void DiscardingOnYesDeletesTheTempFileOnlyAndRefreshesTheNode()
		{
			Runner host = Open(Node.Beta);
			Assert.Contains("-> DiscardTempChangesPrompt", host.Run("DiscardTempChanges"));

			string printed = host.Run("DiscardTempChangesPrompt Yes");

			// Discarding deletes only the temp file and leaves the page as it was.
			Assert.Null(m_Site.Read("Beta.aspx.temp"));
			Assert.Equal("original", m_Site.Read("Beta.aspx"));
			Assert.Contains("CmdSetTreeNodeIcon MenuTree " + Node.Beta + " icon=page\n", printed.Replace("\r", ""));
		}

		[Fact]
		public void RollingBackOnYesRestoresTheOriginalAndRefreshesTheNode()
		{
			Runner host = Open(Node.Beta);
			// The commit comes first so that a backup and a changes file exist to roll back from.
			host.Run("CommitTempChanges", "CommitTempChangesPrompt Yes");
			Assert.Contains("-> RollbackToOriginalPrompt", host.Run("RollbackToOriginal"));

			string printed = host.Run("RollbackToOriginalPrompt Yes");

			Assert.Equal("original", m_Site.Read("Beta.aspx"));
			Assert.Null(m_Site.Read("Beta.aspx.backup"));
			Assert.Null(m_Site.Read("Beta.aspx.changes"));
			Assert.Contains("CmdSetTreeNodeIcon MenuTree " + Node.Beta + " icon=page\nCmdAddTreeContextMenuCommands MenuTree " + Node.Beta + " menu: Edit Beta page -> ThumbNailMenu\n", printed.Replace("\r", ""));
		}

		[Theory]
		[InlineData(Node.UccGroup, "CommitAllUccItemChanges", "CommitAllTempChangesPrompt", "Controls/Notes.ascx", "Footer.ascx", "edited", "UserControl Items")]
		[InlineData(Node.UccGroup, "DiscardAllUccItemChanges", "DiscardAllTempChangesPrompt", "Controls/Notes.ascx", "Footer.ascx", "original", "UserControl Items")]
		[InlineData(Node.UccGroup, "RollbackAllUccItemChanges", "RollbackAllToOriginalPrompt", "Controls/Notes.ascx", "Footer.ascx", "original", "UserControl Items")]
		[InlineData(Node.TabGroup, "CommitAllTabPaneChanges", "CommitAllTempChangesPrompt", "General.ascx", "Extra.ascx", "edited", "Tab Pane Items")]
		[InlineData(Node.TabGroup, "DiscardAllTabPaneChanges", "DiscardAllTempChangesPrompt", "General.ascx", "Extra.ascx", "original", "Tab Pane Items")]
		[InlineData(Node.TabGroup, "RollbackAllTabPaneChanges", "RollbackAllToOriginalPrompt", "General.ascx", "Extra.ascx", "original", "Tab Pane Items")]
		public void AGroupsMenuActsOnEveryItemOfTheGroupOnYesAndRebuildsTheGroup(string group, string method, string prompt, string first, string second, string content, string text)
		{
			Runner host = Open(group);
			// A rollback group needs files already committed: edited content, an original backup
			// and a changes marker, written after Open.
			if (method.StartsWith("Rollback"))
			{
				m_Site.Write(first, "edited").Write(first + ".backup", "original").Write(first + ".changes", "c");
				m_Site.Write(second, "edited").Write(second + ".backup", "original").Write(second + ".changes", "c");
			}

			Assert.Contains("CmdShowMessageBox YesNo [No] ", host.Run(method));
			string printed = host.Run(prompt + " Yes").Replace("\r", "");

			Assert.Equal(content, m_Site.Read(first));
			Assert.Equal(content, m_Site.Read(second));
			// The group node is deleted and added again, expanded, under the home page.
			Assert.StartsWith("CmdTreeDeleteNode MenuTree " + group + "\nCmdAddTreeNode MenuTree " + Node.Home + " expanded <- " + group + " \"" + text + "\"", printed);
			Assert.EndsWith("Result: Success\n", printed);
		}

		[Fact]
		public void AGroupStopsAtItsFirstFailingFile()
		{
			Runner host = Open(Node.UccGroup);
			// Putting a directory in place of Notes.ascx makes the first item's change fail.
			System.IO.File.Delete(System.IO.Path.Combine(m_Site.Root, "Controls", "Notes.ascx"));
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(m_Site.Root, "Controls", "Notes.ascx"));
			host.Run("CommitAllUccItemChanges");

			Assert.Contains("Result: 44202 Unable to change the file ~/Controls/Notes.ascx", host.Run("CommitAllTempChangesPrompt Yes"));
			// Footer.ascx keeps both of its copies, so the group stops at the failure and does not
			// go on to the next file.
			Assert.Equal("edited", m_Site.Read("Footer.ascx.temp"));
			Assert.Equal("original", m_Site.Read("Footer.ascx"));
		}

		/// <summary>
		/// The links node has no file path, so the commit fails with 44133. A user-control group
		/// command sent to a page node is rejected, and Beta.aspx is left unchanged.
		/// </summary>
		[Theory]
		[InlineData(Node.Links, "CommitTempChanges", "CommitTempChangesPrompt", "44133 Unable to commit changes.  Path for selected item could not be found.")]
		[InlineData(Node.Beta, "CommitAllUccItemChanges", "CommitAllTempChangesPrompt", "0 Action node supplied is not a tab item group.  Node: " + Node.Beta)]
		public void ACallbackOnANodeItCannotActOnFails(string node, string method, string prompt, string error)
		{
			Runner host = Open(node);
			host.Run(method);

			Assert.EndsWith("Result: " + error + "\n", host.Run(prompt + " Yes").Replace("\r", ""));
			Assert.Equal("original", m_Site.Read("Beta.aspx"));
		}
	}
}
