// Stand-in for the platform: the layout, system, agency and metadata configuration it reads, and its user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Xml;
using Welririx.Core;
using Welririx.Core.AgencyUtils;
using Welririx.Core.Business;
using Welririx.UI.Web.ContentManager;

namespace Welririx.Localization
{
	/// <summary>
	/// The content layout file (appSetting ContentLayout), read forward only. Every call opens a new
	/// reader that skips whitespace and leaves it on the element asked for.
	/// </summary>
	public class ContentConfig
	{
		/// <summary>
		/// Leaves the reader on GROUPINGS
		/// </summary>
		public Result GetGroupingsNode(ref XmlTextReader reader)
		{
			reader = Open();
			return MoveTo(reader, r => r.Name == "GROUPINGS");
		}

		/// <summary>
		/// Leaves the reader on that FAMILY of that GROUPING
		/// </summary>
		public Result FindFamilyNode(string group, string family, ref XmlTextReader reader)
		{
			string grouping = null;
			reader = Open();
			return MoveTo(reader, r =>
			{
				if (r.Name == "GROUPING")
				{
					grouping = r.GetAttribute("name");
				}
				return r.Name == "FAMILY" && ServerApplication.Same(grouping, group) && ServerApplication.Same(r.GetAttribute("name"), family);
			});
		}

		/// <summary>
		/// Leaves the reader on the applet's entry under APPLETS
		/// </summary>
		public Result FindAppletNode(string mon, ref XmlTextReader reader)
		{
			reader = Open();
			return MoveTo(reader, r => r.Name == "APPLET" && r.Depth == 2 && ServerApplication.Same(r.GetAttribute("mon"), mon));
		}

		private static XmlTextReader Open()
		{
			XmlTextReader reader = new XmlTextReader(new StringReader(File.ReadAllText(ServerApplication.MapSetting("ContentLayout"))));
			reader.WhitespaceHandling = WhitespaceHandling.None;
			return reader;
		}

		private static Result MoveTo(XmlTextReader reader, Func<XmlTextReader, bool> match)
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element && match(reader))
				{
					return Result.Success;
				}
			}
			return Result.NoDataFound;
		}
	}
}

namespace Welririx.Globalization
{
	/// <summary>
	/// The system configuration: Web.config
	/// </summary>
	public class SysConfig
	{
		/// <summary>
		/// The site's culture (globalization culture)
		/// </summary>
		public CultureInfo Culture
		{
			get { return new CultureInfo(((GlobalizationSection)WebConfigurationManager.GetSection("system.web/globalization")).Culture); }
		}

		/// <summary>
		/// The file name the appSetting of that key holds, null when there is none
		/// </summary>
		public string GetConfigurationFileName(string id)
		{
			return WebConfigurationManager.AppSettings[id];
		}
	}
}

namespace Welririx.Business
{
	/// <summary>
	/// The signed-in user. Nothing is purchased: the licence list starts empty.
	/// </summary>
	public class User
	{
		private Hashtable m_ServerLicenses = new Hashtable();

		/// <summary>
		/// The server licences the user has purchased, keyed by licence
		/// </summary>
		public Hashtable GetPurchasedServerLicList()
		{
			return m_ServerLicenses;
		}
	}
}

namespace Welririx.Core.AgencyUtils
{
	/// <summary>
	/// Where the agency's control files live (appSetting AgencySourcePath)
	/// </summary>
	public static class AgencyConfig
	{
		/// <summary>
		/// The virtual folder, such as ~/Agency/
		/// </summary>
		public static string RelativeSourceFilePath
		{
			get { return WebConfigurationManager.AppSettings["AgencySourcePath"]; }
		}

		/// <summary>
		/// The folder on disk, with a trailing separator
		/// </summary>
		public static string PhysicalSourceFilePath
		{
			get { return HostingEnvironment.MapPath(RelativeSourceFilePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar; }
		}

		/// <summary>
		/// The control file of a link: namespace with underscores, then the name and "Control.ascx"
		/// </summary>
		internal static string ControlFileName(string appletMoniker)
		{
			return Moniker.GetFamilyName(appletMoniker).Replace(".", "_") + "_" + Moniker.GetCompName(appletMoniker) + "Control.ascx";
		}
	}
}

namespace Welririx.UI.Web.ContentManager
{
	/// <summary>
	/// One LINK of the agency file: a business object linked to a page of an applet
	/// </summary>
	public class AgencyPageExtension
	{
		/// <summary>
		/// Reads the link from its LINK element
		/// </summary>
		internal AgencyPageExtension(XmlElement link)
		{
			AppletNamespace = ServerApplication.Attribute(link, "namespace");
			AppletName = ServerApplication.Attribute(link, "name");
			Title = ServerApplication.Attribute(link, "title");
			ParentMoniker = ServerApplication.Attribute(link, "parent");
			ParentProperty = ServerApplication.Attribute(link, "parentProperty");
			ChildMoniker = ServerApplication.Attribute(link, "child");
			ChildProperty = ServerApplication.Attribute(link, "childProperty");
		}

		/// <summary>
		/// True when the LINK belongs to that page of that applet
		/// </summary>
		internal static bool IsLinkOf(XmlElement link, string family, string component, string page)
		{
			return ServerApplication.Same(link.GetAttribute("family"), family) && ServerApplication.Same(link.GetAttribute("component"), component) && ServerApplication.Same(link.GetAttribute("page"), page);
		}

		/// <summary>
		/// Namespace of the link's applet
		/// </summary>
		public string AppletNamespace { get; private set; }

		/// <summary>
		/// Name of the link's applet
		/// </summary>
		public string AppletName { get; private set; }

		/// <summary>
		/// Full moniker of the link's applet
		/// </summary>
		public string AppletMoniker
		{
			get { return AppletNamespace + "." + AppletName; }
		}

		/// <summary>
		/// Page title of the link, null when it has none
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// Moniker of the parent business object
		/// </summary>
		public string ParentMoniker { get; private set; }

		/// <summary>
		/// Property of the parent business object
		/// </summary>
		public string ParentProperty { get; private set; }

		/// <summary>
		/// Moniker of the child business object
		/// </summary>
		public string ChildMoniker { get; private set; }

		/// <summary>
		/// Property of the child business object
		/// </summary>
		public string ChildProperty { get; private set; }

		/// <summary>
		/// True when the link's control file is in the agency source folder
		/// </summary>
		public bool HasControl
		{
			get { return File.Exists(AgencyConfig.PhysicalSourceFilePath + AgencyConfig.ControlFileName(AppletMoniker)); }
		}
	}

	/// <summary>
	/// The agency links of one page
	/// </summary>
	public class AgencyPageExtensionColl : IEnumerable
	{
		private List<AgencyPageExtension> m_List = new List<AgencyPageExtension>();

		/// <summary>
		/// The links
		/// </summary>
		public List<AgencyPageExtension> List
		{
			get { return m_List; }
		}

		/// <summary>
		/// Sorts the links by applet name
		/// </summary>
		public void Sort()
		{
			m_List.Sort((a, b) => string.Compare(a.AppletName, b.AppletName, StringComparison.InvariantCulture));
		}

		/// <summary>
		/// Enumerates the links
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return m_List.GetEnumerator();
		}
	}
}

namespace Welririx.UI.Business
{
	/// <summary>
	/// Removes links and control collections from the agency
	/// </summary>
	public static class AgencyCompLinkManager
	{
		/// <summary>
		/// Removes the link from that page of that applet, and its control file
		/// </summary>
		public static Result DeleteComponentLink(string extMoniker, string family, string component, string page)
		{
			return DeleteComponentLink(extMoniker, family, component, page, true);
		}

		/// <summary>
		/// Removes the link from that page of that applet, and its control file when asked
		/// </summary>
		public static Result DeleteComponentLink(string extMoniker, string family, string component, string page, bool deleteControl)
		{
			XmlDocument doc = ServerApplication.LoadDocument("AgencyConfig");
			foreach (XmlElement link in doc.SelectNodes("/AGENCY/LINK").Cast<XmlElement>().ToList())
			{
				if (AgencyPageExtension.IsLinkOf(link, family, component, page) && ServerApplication.Same(new AgencyPageExtension(link).AppletMoniker, extMoniker))
				{
					link.ParentNode.RemoveChild(link);
				}
			}
			doc.Save(ServerApplication.MapSetting("AgencyConfig"));
			return deleteControl ? DeleteControlCollection(extMoniker) : Result.Success;
		}

		/// <summary>
		/// Deletes the control file of the link's applet
		/// </summary>
		public static Result DeleteControlCollection(string extMoniker)
		{
			File.Delete(AgencyConfig.PhysicalSourceFilePath + AgencyConfig.ControlFileName(extMoniker));
			return Result.Success;
		}
	}

	/// <summary>
	/// What the control collection generator is given: the link's business objects, class and page
	/// </summary>
	public class ComponentLinkGenerator
	{
		/// <summary>
		/// Creates the generator for a link between two business objects
		/// </summary>
		public ComponentLinkGenerator(string parentMoniker, string childMoniker, string childProperty, string parentProperty)
		{
			ParentMoniker = parentMoniker;
			ChildMoniker = childMoniker;
			ChildProperty = childProperty;
			ParentProperty = parentProperty;
		}

		/// <summary>
		/// Moniker of the parent business object
		/// </summary>
		public string ParentMoniker { get; private set; }

		/// <summary>
		/// Moniker of the child business object
		/// </summary>
		public string ChildMoniker { get; private set; }

		/// <summary>
		/// Property of the child business object
		/// </summary>
		public string ChildProperty { get; private set; }

		/// <summary>
		/// Property of the parent business object
		/// </summary>
		public string ParentProperty { get; private set; }

		/// <summary>
		/// Class name of the generated control collection
		/// </summary>
		public string ClassName { get; set; }

		/// <summary>
		/// Page the control collection is for
		/// </summary>
		public BusObjPageItem PageItem { get; set; }
	}
}

namespace Welririx.MetaData
{
	/// <summary>
	/// A table of the metadata, found by product family and common name
	/// </summary>
	public interface ITable
	{
		/// <summary>
		/// Forgets the family, common name and key
		/// </summary>
		void Clear();

		/// <summary>
		/// The table's product family
		/// </summary>
		ProductFamily ProductFamily { get; }

		/// <summary>
		/// The table's common name
		/// </summary>
		string CommonID { get; set; }

		/// <summary>
		/// Finds the table by common name in its family: Success, or NoDataFound
		/// </summary>
		Result LoadByID();

		/// <summary>
		/// The key of the table found
		/// </summary>
		string Key { get; }
	}

	/// <summary>
	/// A FAMILY of the metadata file (appSetting MetaData)
	/// </summary>
	public class ProductFamily
	{
		/// <summary>
		/// Name of the family
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Finds the family by name: Success, or NoDataFound
		/// </summary>
		public Result LoadByID()
		{
			return Find() == null ? Result.NoDataFound : Result.Success;
		}

		internal XmlElement Find()
		{
			return ServerApplication.LoadDocument("MetaData").SelectNodes("/METADATA/FAMILY").Cast<XmlElement>().FirstOrDefault(f => ServerApplication.Same(f.GetAttribute("name"), Name));
		}
	}

	/// <summary>
	/// A TABLE of the metadata file
	/// </summary>
	public class Table : ITable
	{
		/// <summary>
		/// Creates an empty table
		/// </summary>
		public Table()
		{
			Clear();
		}

		/// <summary>
		/// Forgets the family, common name and key
		/// </summary>
		public void Clear()
		{
			ProductFamily = new ProductFamily();
			CommonID = null;
			Key = null;
		}

		/// <summary>
		/// The table's product family
		/// </summary>
		public ProductFamily ProductFamily { get; private set; }

		/// <summary>
		/// The table's common name
		/// </summary>
		public string CommonID { get; set; }

		/// <summary>
		/// The key of the table found
		/// </summary>
		public string Key { get; private set; }

		/// <summary>
		/// Finds the table by common name in its family: Success, or NoDataFound
		/// </summary>
		public Result LoadByID()
		{
			XmlElement family = ProductFamily.Find();
			XmlElement table = (family == null) ? null : family.SelectNodes("TABLE").Cast<XmlElement>().FirstOrDefault(t => ServerApplication.Same(t.GetAttribute("common"), CommonID));
			if (table == null)
			{
				return Result.NoDataFound;
			}
			Key = table.GetAttribute("key");
			return Result.Success;
		}
	}
}
