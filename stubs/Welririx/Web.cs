// Stand-in for the platform: its page, script manager, applets and their context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml;
using Welririx.Business;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Agency;
using Welririx.UI.Web.ContentManager;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI
{
	/// <summary>
	/// Base of the platform's pages: an ASP.NET page that takes commands for its client
	/// </summary>
	public class Page : System.Web.UI.Page, IWelririxPage
	{
		private User m_CurrentUser = new User();
		private ArrayList m_Commands = new ArrayList();

		/// <summary>
		/// Title shown in the page's head
		/// </summary>
		public string HeaderTitle { get; set; }

		/// <summary>
		/// The signed-in user
		/// </summary>
		public User CurrentUser
		{
			get { return m_CurrentUser; }
		}

		/// <summary>
		/// The commands the page received, in order, for the host to send on
		/// </summary>
		public ArrayList Commands
		{
			get { return m_Commands; }
		}

		/// <summary>
		/// Queues a command for the client
		/// </summary>
		public Result AddCommand(object command)
		{
			m_Commands.Add(command);
			return Result.Success;
		}

		/// <summary>
		/// Shows HeaderTitle as the page's title
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			Title = HeaderTitle;
			base.OnPreRender(e);
		}
	}

	/// <summary>
	/// A script or stylesheet the page includes
	/// </summary>
	public class ScriptFileReference
	{
		private string m_FileName;

		/// <summary>
		/// Creates the reference to a .js or .css file
		/// </summary>
		public ScriptFileReference(string fileName, bool combined, string namespacePrefix)
		{
			m_FileName = fileName;
		}

		/// <summary>
		/// The tag that includes the file: a script for .js, a stylesheet link otherwise
		/// </summary>
		public override string ToString()
		{
			if (m_FileName.EndsWith(".js", StringComparison.OrdinalIgnoreCase))
			{
				return "<script type=\"text/javascript\" src=\"" + m_FileName + "\"></script>";
			}
			return "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + m_FileName + "\" />";
		}
	}

	/// <summary>
	/// Writes a page's script and stylesheet includes into its head
	/// </summary>
	public class ScriptManager
	{
		private List<ScriptFileReference> m_Includes = new List<ScriptFileReference>();

		/// <summary>
		/// Creates the manager for one request of the page
		/// </summary>
		public ScriptManager(System.Web.UI.Page page, StateBag viewState, HttpContext context)
		{
		}

		/// <summary>
		/// The files to include
		/// </summary>
		public List<ScriptFileReference> Includes
		{
			get { return m_Includes; }
		}

		/// <summary>
		/// Prefix of the page's client script namespace
		/// </summary>
		public string NamespacePrefix { get; set; }

		/// <summary>
		/// Writes each include into the page's head
		/// </summary>
		public void PreRenderScripts(StateBag viewState, System.Web.UI.Page page, HttpContext context)
		{
			foreach (ScriptFileReference include in m_Includes)
			{
				page.Header.Controls.Add(new LiteralControl(include.ToString()));
			}
		}
	}
}

namespace Welririx.UI.Web
{
	/// <summary>
	/// A page of the platform as its applets see it
	/// </summary>
	public interface IWelririxPage
	{
		/// <summary>
		/// Queues a command for the client
		/// </summary>
		Result AddCommand(object command);

		/// <summary>
		/// The signed-in user
		/// </summary>
		User CurrentUser { get; }
	}

	/// <summary>
	/// What an applet runs in: its page and its moniker
	/// </summary>
	public class VisualContext
	{
		/// <summary>
		/// Creates the context of an applet
		/// </summary>
		public VisualContext(object parent, IWelririxPage page, object viewState, object session, string moniker, object arguments)
		{
			Page = page;
			Moniker = moniker;
		}

		/// <summary>
		/// The page the applet's view is loaded in
		/// </summary>
		public IWelririxPage Page { get; set; }

		/// <summary>
		/// Moniker (full class name) of the applet
		/// </summary>
		public string Moniker { get; private set; }
	}

	/// <summary>
	/// An applet with a view: its state, its view, its messages and the applets it calls
	/// </summary>
	public class VisualApplet
	{
		private VisualContext m_Context;
		private Hashtable m_State = new Hashtable();

		/// <summary>
		/// Creates the applet class the context's moniker names. When the site has no such class, an
		/// applet the platform knows stands in for it: an APPLETS entry of the layout as a plain
		/// VisualApplet, an agency LINK's applet as an EnhContainedVisualApplet. NoDataFound otherwise.
		/// </summary>
		public static Result GetAppletInstance(out VisualApplet applet, VisualContext context, bool initialize)
		{
			applet = null;
			Type type = ServerApplication.FindType(context.Moniker);
			if (type == null || !typeof(VisualApplet).IsAssignableFrom(type))
			{
				type = KnownAppletType(context.Moniker);
			}
			if (type == null)
			{
				return Result.NoDataFound;
			}
			applet = (VisualApplet)Activator.CreateInstance(type);
			applet.m_Context = context;
			return Result.Success;
		}

		private static Type KnownAppletType(string moniker)
		{
			XmlTextReader reader = null;
			if (!ServerApplication.ContentConfig.FindAppletNode(moniker, ref reader).IsNoDataFound)
			{
				return typeof(VisualApplet);
			}
			bool linked = ServerApplication.LoadDocument("AgencyConfig").SelectNodes("/AGENCY/LINK").Cast<XmlElement>().Any(link => ServerApplication.Same(new AgencyPageExtension(link).AppletMoniker, moniker));
			return linked ? typeof(EnhContainedVisualApplet) : null;
		}

		/// <summary>
		/// The applet's moniker, as its class's full name would give it
		/// </summary>
		public override string ToString()
		{
			return m_Context.Moniker;
		}

		/// <summary>
		/// The applet's context
		/// </summary>
		public VisualContext VContext
		{
			get { return m_Context; }
		}

		/// <summary>
		/// The page of the applet's context
		/// </summary>
		public IWelririxPage Page
		{
			get { return m_Context.Page; }
		}

		/// <summary>
		/// The signed-in user
		/// </summary>
		public User CurrentUser
		{
			get { return Page.CurrentUser; }
		}

		/// <summary>
		/// The applet entry's rootPath without its trailing slash
		/// </summary>
		public string PagePath
		{
			get
			{
				XmlTextReader reader = null;
				ServerApplication.ContentConfig.FindAppletNode(m_Context.Moniker, ref reader).Assert();
				return reader.GetAttribute("rootPath").TrimEnd('/');
			}
		}

		/// <summary>
		/// The view the applet asked for
		/// </summary>
		public string ViewPage { get; private set; }

		/// <summary>
		/// True when the view opens in a new window
		/// </summary>
		public bool ViewInNewWindow { get; private set; }

		/// <summary>
		/// Starts the applet
		/// </summary>
		public virtual Result InitView()
		{
			return Result.Success;
		}

		/// <summary>
		/// Fills the view once it has loaded
		/// </summary>
		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		/// <summary>
		/// Clears the applet's state when it ends
		/// </summary>
		protected virtual void CleanUpStateSettings()
		{
		}

		/// <summary>
		/// Binds the loaded view to the applet's context and fills it
		/// </summary>
		public Result LoadView(IWelririxPage page)
		{
			m_Context.Page = page;
			return InitialLoad();
		}

		/// <summary>
		/// Ends the applet
		/// </summary>
		public void Close()
		{
			CleanUpStateSettings();
		}

		/// <summary>
		/// A state value of the applet, null when there is none
		/// </summary>
		public T GetStateValue<T>(string key) where T : class
		{
			return m_State[key] as T;
		}

		/// <summary>
		/// A state value of the applet, null when there is none
		/// </summary>
		public object GetStateValue(string key)
		{
			return m_State[key];
		}

		/// <summary>
		/// Keeps a state value of the applet
		/// </summary>
		public void SaveStateValue(string key, object value)
		{
			m_State[key] = value;
		}

		/// <summary>
		/// Forgets a state value of the applet
		/// </summary>
		public void ClearStateValue(string key)
		{
			m_State.Remove(key);
		}

		/// <summary>
		/// The selection posted for that control in this request, null when none
		/// </summary>
		public object GetControlValue(string name)
		{
			string value = HttpContext.Current.Request[name];
			return (value == null) ? null : new TreeSelectionState(value);
		}

		/// <summary>
		/// Shows the view in the current window
		/// </summary>
		public Result SetViewPage(string path)
		{
			ViewPage = path;
			ViewInNewWindow = false;
			return Result.Success;
		}

		/// <summary>
		/// Shows the view in a new window
		/// </summary>
		public Result OpenWindow(string path)
		{
			ViewPage = path;
			ViewInNewWindow = true;
			return Result.Success;
		}

		/// <summary>
		/// Loads a user control into a container of the page
		/// </summary>
		public Result SwapView(string container, string path)
		{
			CmdSwapView swapCommand;
			return SwapView(container, path, out swapCommand);
		}

		/// <summary>
		/// Loads a user control into a container of the page, and gives the command that holds it
		/// </summary>
		public Result SwapView(string container, string path, out CmdSwapView swapCommand)
		{
			Control holder = FindControl<Control>(container);
			swapCommand = new CmdSwapView(container, path);
			swapCommand.Controls.Add(((System.Web.UI.Page)Page).LoadControl(path));
			holder.Controls.Clear();
			holder.Controls.Add(swapCommand);
			return Page.AddCommand(swapCommand);
		}

		/// <summary>
		/// The control of that id anywhere in the page, null when there is none
		/// </summary>
		public T FindControl<T>(string id) where T : Control
		{
			return FindControl<T>((Control)Page, id);
		}

		private static T FindControl<T>(Control parent, string id) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = (child.ID == id) ? child as T : FindControl<T>(child, id);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Shows a message
		/// </summary>
		public Result OpenMessageBox(string message)
		{
			return OpenMessageBox(null, message, Page);
		}

		/// <summary>
		/// Shows a message on a page
		/// </summary>
		public static Result OpenMessageBox(string message, IWelririxPage page)
		{
			return OpenMessageBox(null, message, page);
		}

		/// <summary>
		/// Shows a message with a title on a page
		/// </summary>
		public static Result OpenMessageBox(string title, string message, IWelririxPage page)
		{
			return page.AddCommand(new CmdShowMessageBox(title, message, CmdShowMessageBox.MessageBoxType.Ok, null, null));
		}

		/// <summary>
		/// Asks a question; the answer calls the callback with the button chosen
		/// </summary>
		public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, CmdShowMessageBox.MessageBoxButton[] buttons)
		{
			return Page.AddCommand(new CmdShowMessageBox(null, message, type, callback, buttons));
		}

		/// <summary>
		/// Launches a child applet with its arguments; its close calls the callback with its return values
		/// </summary>
		public Result CallChildApplet(string moniker, EventDelegate callback, params object[] args)
		{
			return Page.AddCommand(new CmdCallChildApplet(moniker, callback, args));
		}
	}
}

namespace Welririx.UI.Web.Agency
{
	/// <summary>
	/// An applet contained in an agency link's page
	/// </summary>
	public class EnhContainedVisualApplet : VisualApplet
	{
	}
}

namespace Welririx.UI.Web.Events
{
	/// <summary>
	/// Callback of a message box or a child applet, given the answer or the return values
	/// </summary>
	public delegate Result EventDelegate(params object[] vals);
}
