// Stand-in for the platform: the pages of its applets and the files behind them.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web.ContentManager
{
	/// <summary>
	/// A user control a page swaps into one of its containers
	/// </summary>
	public class UserContainerPageItem
	{
		/// <summary>
		/// Creates the item from its USERCONTROL element
		/// </summary>
		internal UserContainerPageItem(XmlElement element)
		{
			UccName = ServerApplication.Attribute(element, "ucc");
			UserControlName = ServerApplication.Attribute(element, "name");
			UserControlPath = ServerApplication.Attribute(element, "path");
		}

		/// <summary>
		/// The container's name
		/// </summary>
		public string UccName { get; private set; }

		/// <summary>
		/// The user control's file name
		/// </summary>
		public string UserControlName { get; private set; }

		/// <summary>
		/// The user control's folder, null unless it has its own
		/// </summary>
		public string UserControlPath { get; private set; }
	}

	/// <summary>
	/// A tab page a page loads into one of its tab panes
	/// </summary>
	public class TabContainerPageItem
	{
		/// <summary>
		/// Creates the item from its TABPAGE element
		/// </summary>
		internal TabContainerPageItem(XmlElement element)
		{
			TabPaneName = ServerApplication.Attribute(element, "pane");
			TabPageName = ServerApplication.Attribute(element, "page");
			TabPageTitle = ServerApplication.Attribute(element, "title");
			UserControlName = ServerApplication.Attribute(element, "control");
			UserControlPath = ServerApplication.Attribute(element, "path");
		}

		/// <summary>
		/// The tab pane's name
		/// </summary>
		public string TabPaneName { get; private set; }

		/// <summary>
		/// The tab page's name
		/// </summary>
		public string TabPageName { get; private set; }

		/// <summary>
		/// The tab page's title, null when it has none
		/// </summary>
		public string TabPageTitle { get; private set; }

		/// <summary>
		/// The user control's file name
		/// </summary>
		public string UserControlName { get; private set; }

		/// <summary>
		/// The user control's folder, null unless it has its own
		/// </summary>
		public string UserControlPath { get; private set; }
	}

	/// <summary>
	/// A page of an applet; also the comparer that sorts pages by name
	/// </summary>
	public class BusObjPageItem : IComparer
	{
		private ArrayList m_UserContainerItems = new ArrayList();
		private ArrayList m_TabContainers = new ArrayList();
		private ArrayList m_BusinessObjects = new ArrayList();

		/// <summary>
		/// Creates the page
		/// </summary>
		public BusObjPageItem(string name, string title, string description)
		{
			PageName = name;
			PageTitle = title;
			PageDescription = description;
			SharedBy = new string[0];
		}

		/// <summary>
		/// The page's file name
		/// </summary>
		public string PageName { get; private set; }

		/// <summary>
		/// The page's title, null when it has none
		/// </summary>
		public string PageTitle { get; set; }

		/// <summary>
		/// The page's description
		/// </summary>
		public string PageDescription { get; set; }

		/// <summary>
		/// The page's folder, null unless it has its own
		/// </summary>
		public string RootPath { get; private set; }

		/// <summary>
		/// The user controls the page swaps in (UserContainerPageItem)
		/// </summary>
		public ArrayList UserContainerItems
		{
			get { return m_UserContainerItems; }
		}

		/// <summary>
		/// The tab pages the page loads (TabContainerPageItem)
		/// </summary>
		public ArrayList TabContainers
		{
			get { return m_TabContainers; }
		}

		/// <summary>
		/// Monikers of the business objects the page shows
		/// </summary>
		public ArrayList BusinessObjects
		{
			get { return m_BusinessObjects; }
		}

		/// <summary>
		/// Monikers of the other applets that share the page
		/// </summary>
		public string[] SharedBy { get; private set; }

		/// <summary>
		/// Orders two pages by name
		/// </summary>
		public int Compare(object x, object y)
		{
			return string.Compare(((BusObjPageItem)x).PageName, ((BusObjPageItem)y).PageName, StringComparison.InvariantCulture);
		}

		/// <summary>
		/// Reads the page from its PAGE element
		/// </summary>
		internal static BusObjPageItem Read(XmlElement page)
		{
			BusObjPageItem item = new BusObjPageItem(ServerApplication.Attribute(page, "name"), ServerApplication.Attribute(page, "title"), ServerApplication.Attribute(page, "description"));
			item.RootPath = ServerApplication.Attribute(page, "rootPath");
			foreach (XmlElement element in page.SelectNodes("USERCONTROL"))
			{
				item.UserContainerItems.Add(new UserContainerPageItem(element));
			}
			foreach (XmlElement element in page.SelectNodes("TABPAGE"))
			{
				item.TabContainers.Add(new TabContainerPageItem(element));
			}
			foreach (XmlElement element in page.SelectNodes("BUSINESSOBJECT"))
			{
				item.BusinessObjects.Add(element.GetAttribute("mon"));
			}
			item.SharedBy = page.SelectNodes("SHAREDBY").Cast<XmlElement>().Select(e => e.GetAttribute("mon")).ToArray();
			return item;
		}
	}

	/// <summary>
	/// The pages of an applet
	/// </summary>
	public class BusObjPageCollection : ArrayList
	{
	}

	/// <summary>
	/// Finds the pages of an applet in the content layout
	/// </summary>
	public static class PageFinder
	{
		/// <summary>
		/// The PAGE entries of the applet and its rootPath; error 44019 when it has none
		/// </summary>
		public static Result ReturnPagesForMoniker(IWelririxPage page, string mon, out string rootPath, out BusObjPageCollection coll)
		{
			rootPath = null;
			coll = new BusObjPageCollection();
			foreach (XmlElement applet in ServerApplication.LoadDocument("ContentLayout").SelectNodes("/CONTENTLAYOUT/APPLETS/APPLET"))
			{
				if (ServerApplication.Same(applet.GetAttribute("mon"), mon))
				{
					rootPath = ServerApplication.Attribute(applet, "rootPath");
					foreach (XmlElement element in applet.SelectNodes("PAGE"))
					{
						coll.Add(BusObjPageItem.Read(element));
					}
					break;
				}
			}
			if (coll.Count == 0)
			{
				return new Result(44019, ResultSeverity.Error, "No pages have been defined for the applet " + mon);
			}
			return Result.Success;
		}
	}

	/// <summary>
	/// Loads page files into an editor and versions them: FILE.temp holds pending edits, FILE.backup
	/// the first original and FILE.changes the record of committed changes
	/// </summary>
	public class PageManager
	{
		/// <summary>
		/// Creates the manager for a page
		/// </summary>
		public PageManager(System.Web.UI.Page page, bool thumbnail)
		{
		}

		/// <summary>
		/// Puts the file's markup into the editor pane; failed when the file is missing
		/// </summary>
		public Result LoadAS_X(GroupBox editorPane, NavBarHolder navBar, string physicalPath)
		{
			if (!File.Exists(physicalPath))
			{
				return new Result(44201, ResultSeverity.Error, "The file " + physicalPath + " was not found.");
			}
			editorPane.Controls.Add(new LiteralControl(File.ReadAllText(physicalPath)));
			return Result.Success;
		}

		/// <summary>
		/// Commits FILE.temp over FILE, keeping the first original in FILE.backup
		/// </summary>
		public static Result MergeTemporaryChanges(string path)
		{
			return ChangeFile(path, file =>
			{
				if (!File.Exists(file + ".backup"))
				{
					File.Copy(file, file + ".backup");
				}
				File.Copy(file + ".temp", file, true);
				File.AppendAllText(file + ".changes", DateTime.Now.ToString("s") + " committed" + Environment.NewLine);
				File.Delete(file + ".temp");
			});
		}

		/// <summary>
		/// Deletes FILE.temp
		/// </summary>
		public static Result DiscardTemporaryChanges(string path)
		{
			return ChangeFile(path, file => File.Delete(file + ".temp"));
		}

		/// <summary>
		/// Puts FILE.backup back over FILE and forgets the committed changes
		/// </summary>
		public static Result RollbackToOriginalFile(string path)
		{
			return ChangeFile(path, file =>
			{
				File.Copy(file + ".backup", file, true);
				File.Delete(file + ".backup");
				File.Delete(file + ".changes");
			});
		}

		private static Result ChangeFile(string path, Action<string> change)
		{
			Result retVal = Result.Success;
			try
			{
				change(HttpContext.Current.Server.MapPath(path));
			}
			catch (Exception e)
			{
				retVal = new Result(44202, ResultSeverity.Error, "Unable to change the file " + path, e);
			}
			return retVal;
		}
	}
}
