using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using Welririx.Admin.ContentManager;
using Welririx.Core;
using Welririx.Host;

namespace ContentManager.Tests
{
	/// <summary>
	/// Ids of the tree's nodes in the test data
	/// </summary>
	public static class Node
	{
		public const string Applet = "Welririx.Admin.ContentManager.ContentManagerApplet";
		public const string Family = "GROUPING-_-Administration-_-FAMILY-_-Content";
		public const string AppletNode = Family + "-_-APPLET-_-" + Applet;
		public const string Home = "PAGE-_-" + Applet + "-_-ContentHome.aspx";
		public const string Beta = "PAGE-_-" + Applet + "-_-Beta.aspx";
		public const string OrdersHome = "PAGE-_-Demo.Orders.OrderApplet-_-ContentHome.aspx";
		public const string Links = "PAGELINKGROUP-_-" + Applet + "-_-ContentHome.aspx";
		public const string Notes = "PAGELINK-_-" + Applet + "-_-ContentHome.aspx-_-Agency.Links.PageNotes";
		public const string Audit = "PAGELINK-_-" + Applet + "-_-ContentHome.aspx-_-Agency.Links.Audit";
		public const string NotesControl = "EXTENSIONCONTROL-_-" + Applet + "-_-ContentHome.aspx-_-Agency.Links.PageNotes";
		public const string UccGroup = "UCCITEMS-_-" + Applet + "-_-ContentHome.aspx";
		public const string UccNotes = "UCCITEM-_-" + Applet + "-_-ContentHome.aspx-_-uccNotes-_-Notes.ascx";
		public const string TabGroup = "TABITEMS-_-" + Applet + "-_-ContentHome.aspx";
		public const string TabGeneral = "TABITEM-_-" + Applet + "-_-ContentHome.aspx-_-tabMain-_-General";
		public const string TabExtra = "TABITEM-_-" + Applet + "-_-ContentHome.aspx-_-tabMain-_-Extra";
	}

	/// <summary>
	/// A copy of the site (src/ with its bin/) in a folder of its own, whose files a test may change
	/// before it starts the host in it
	/// </summary>
	public sealed class Site
	{
		/// <summary>
		/// The folder of the copy
		/// </summary>
		public readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sites", Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Copies the shipped site; with data, replaces its layout, agency and metadata files with
		/// the test data of that name (Data/NAME.Layout.xml and so on) where there is one
		/// </summary>
		public Site(string data = null)
		{
			string source = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(source, "ContentManager.sln")))
			{
				source = Path.GetDirectoryName(source);
			}
			source = Path.Combine(source, "src");
			foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories).Where(f => !f.StartsWith(Path.Combine(source, "obj"))))
			{
				string copy = Path.Combine(Root, file.Substring(source.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			File.Copy(typeof(Site).Assembly.Location, Path.Combine(Root, "bin", "ContentManager.Tests.dll"));
			foreach (string kind in new[] { "Content_Layout", "Agency", "MetaData" })
			{
				string testData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", data + "." + kind + ".xml");
				if (data != null && File.Exists(testData))
				{
					File.Copy(testData, Path.Combine(Root, "App_Data", kind + ".xml"), true);
				}
			}
		}

		/// <summary>
		/// Writes a file of the site, its folder made when missing
		/// </summary>
		public Site Write(string path, string text)
		{
			string file = Path.Combine(Root, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
			return this;
		}

		/// <summary>
		/// A file of the site, null when it is missing
		/// </summary>
		public string Read(string path)
		{
			string file = Path.Combine(Root, path);
			return File.Exists(file) ? File.ReadAllText(file) : null;
		}

		/// <summary>
		/// Starts ASP.NET for the site and the host in it
		/// </summary>
		public Runner Start()
		{
			return (Runner)ApplicationHost.CreateApplicationHost(typeof(Runner), "/", Root);
		}
	}

	/// <summary>
	/// The host inside the site's ASP.NET, and what only a test may do there
	/// </summary>
	public class Runner : MarshalByRefObject
	{
		private HostWorker m_Host = new HostWorker();

		/// <summary>
		/// Lives as long as the test run
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Runs the lines through the host and returns what they printed
		/// </summary>
		public string Run(params string[] lines)
		{
			return string.Concat(lines.Select(m_Host.Run));
		}

		/// <summary>
		/// A state value of the applet as text: a string as it is, an object as its public fields
		/// </summary>
		public string State(string key)
		{
			object value = m_Host.Applet.GetStateValue(key);
			if (value == null || value is string)
			{
				return (string)value ?? "null";
			}
			return string.Join("; ", value.GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(value)));
		}

		/// <summary>
		/// Adds a purchased licence to the user of the loaded page
		/// </summary>
		public void AddLicence(string key)
		{
			m_Host.Page.CurrentUser.GetPurchasedServerLicList().Add(key, key);
		}

		/// <summary>
		/// Adds the groupings and families to the tree of the loaded page, and returns the commands
		/// and the Result as the host prints them
		/// </summary>
		public string AddGroupingsAndFamilies()
		{
			HttpContext.Current = new HttpContext(new SimpleWorkerRequest("ContentHome.aspx", string.Empty, TextWriter.Null));
			Result retVal = ContentLayout.AddGroupingsAndFamilies("MenuTree", "Root", m_Host.Page);
			string printed = string.Concat(m_Host.Page.Commands.Cast<object>().Select(c => c + Environment.NewLine));
			m_Host.Page.Commands.Clear();
			return printed + "Result: " + retVal + Environment.NewLine;
		}
	}
}
