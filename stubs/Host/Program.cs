// Stand-in for the platform's host: runs the site's ASP.NET in this process, starts the Content
// Manager applet, loads its view and calls its methods one typed line at a time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.Host
{
	/// <summary>
	/// ContentManagerHost.exe [SITE]: reads lines from standard input and prints what each did
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Starts ASP.NET for the site (default: the folder above bin/) and runs each line read
		/// </summary>
		public static int Main(string[] args)
		{
			string site = (args.Length > 0) ? Path.GetFullPath(args[0]) : Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location));
			HostWorker worker = (HostWorker)ApplicationHost.CreateApplicationHost(typeof(HostWorker), "/", site);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				Console.Write(worker.Run(line));
			}
			return 0;
		}
	}

	/// <summary>
	/// The host's part inside the site's ASP.NET: the applet, its page and the tree's selection
	/// </summary>
	public class HostWorker : MarshalByRefObject
	{
		private const string AppletMoniker = "Welririx.Admin.ContentManager.ContentManagerApplet";

		private string m_Selected;

		/// <summary>
		/// The applet, once opened
		/// </summary>
		public VisualApplet Applet { get; private set; }

		/// <summary>
		/// The applet's view, once loaded
		/// </summary>
		public Welririx.UI.Page Page { get; private set; }

		/// <summary>
		/// Lives as long as the process
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>
		/// Runs one line (open, select NODE, close, METHOD [VALUE...]) and returns what it printed:
		/// the commands the page received, then the Result
		/// </summary>
		public string Run(string line)
		{
			StringWriter output = new StringWriter();
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return string.Empty;
			}
			Result retVal = Result.Success;
			try
			{
				if (words[0] == "open")
				{
					retVal = Open(words.Skip(1).ToArray(), output);
				}
				else if (words[0] == "select")
				{
					m_Selected = line.Trim().Substring("select".Length).Trim();
				}
				else if (Applet == null)
				{
					retVal = new Result(1, ResultSeverity.Error, "Open the applet first.");
				}
				else if (words[0] == "close")
				{
					InRequest(() => { Applet.Close(); return Result.Success; });
				}
				else
				{
					retVal = Call(words[0], words.Skip(1).ToArray());
				}
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException)
				{
					e = e.InnerException;
				}
				retVal = new Result(1, ResultSeverity.Error, "Unexpected error", e);
			}
			if (Page != null)
			{
				foreach (object command in Page.Commands)
				{
					output.WriteLine(command);
				}
				Page.Commands.Clear();
			}
			output.WriteLine("Result: " + retVal);
			return output.ToString();
		}

		/// <summary>
		/// Creates the applet, calls InitView with the values, then loads its view, prints the
		/// view's HTML and runs the applet's view load
		/// </summary>
		private Result Open(string[] values, TextWriter output)
		{
			VisualApplet applet;
			Result retVal = VisualApplet.GetAppletInstance(out applet, new VisualContext(null, null, null, null, AppletMoniker, null), false);
			Applet = applet;
			Page = null;
			if (applet != null)
			{
				retVal = Call("InitView", values);
			}
			if (retVal.IsSuccess && applet != null && applet.ViewPage != null)
			{
				output.WriteLine("Result: " + retVal);
				output.WriteLine("View: " + applet.ViewPage + (applet.ViewInNewWindow ? " (new window)" : " (current window)"));
				HttpContext.Current = NewContext(output);
				Page = (Welririx.UI.Page)BuildManager.CreateInstanceFromVirtualPath(applet.ViewPage, typeof(Welririx.UI.Page));
				Page.ProcessRequest(HttpContext.Current);
				HttpContext.Current.Response.Flush();
				output.WriteLine();
				retVal = InRequest(() => applet.LoadView(Page));
			}
			return retVal;
		}

		/// <summary>
		/// Calls the applet's public method by name: a params object[] method takes every value
		/// (true/false as bool, null as null, else the text), any other the values as its text
		/// </summary>
		private Result Call(string name, string[] values)
		{
			foreach (MethodInfo method in Applet.GetType().GetMethods().Where(m => m.Name == name))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
				{
					object[] vals = values.Select(v => (v == "true" || v == "false") ? (object)(v == "true") : (v == "null" ? null : v)).ToArray();
					return InRequest(() => (Result)method.Invoke(Applet, new object[] { vals }));
				}
				if (parameters.Length == values.Length)
				{
					return InRequest(() => (Result)method.Invoke(Applet, values));
				}
			}
			return new Result(1, ResultSeverity.Error, "The applet has no public method " + name + " that takes " + values.Length + " values.");
		}

		/// <summary>
		/// Runs the call inside one request that posts the tree's selection
		/// </summary>
		private Result InRequest(Func<Result> call)
		{
			HttpContext.Current = NewContext(TextWriter.Null);
			try
			{
				return call();
			}
			finally
			{
				HttpContext.Current = null;
			}
		}

		private HttpContext NewContext(TextWriter output)
		{
			string query = (m_Selected == null) ? string.Empty : "MenuTree=" + HttpUtility.UrlEncode(m_Selected);
			return new HttpContext(new SimpleWorkerRequest(Path.GetFileName(Applet.ViewPage ?? string.Empty), query, output));
		}
	}
}
