// Stand-in for the platform: results, the server application's settings and files, monikers.
using System;
using System.Web.Compilation;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Xml;
using Welririx.Business;
using Welririx.UI.Web.ContentManager;
using Welririx.Globalization;
using Welririx.Localization;

namespace Welririx.Core
{
	/// <summary>
	/// Severity of a result: an error has failed, anything else has not
	/// </summary>
	public enum ResultSeverity
	{
		Success,
		Error
	}

	/// <summary>
	/// Outcome of a platform call: success, no data found (a success), or a coded error
	/// </summary>
	public class Result
	{
		/// <summary>
		/// The call succeeded
		/// </summary>
		public static readonly Result Success = new Result(0, ResultSeverity.Success, "Success");

		/// <summary>
		/// The call succeeded but found nothing
		/// </summary>
		public static readonly Result NoDataFound = new Result(0, ResultSeverity.Success, "NoDataFound");

		private int m_Code;
		private ResultSeverity m_Severity;
		private string m_Message;
		private Exception m_Exception;

		/// <summary>
		/// Creates a result with its code, severity and message
		/// </summary>
		public Result(int code, ResultSeverity severity, string message) : this(code, severity, message, null)
		{
		}

		/// <summary>
		/// Creates a result with its code, severity, message and the exception behind it
		/// </summary>
		public Result(int code, ResultSeverity severity, string message, Exception exception)
		{
			m_Code = code;
			m_Severity = severity;
			m_Message = message;
			m_Exception = exception;
		}

		/// <summary>
		/// Code of the result
		/// </summary>
		public int Code
		{
			get { return m_Code; }
		}

		/// <summary>
		/// True unless the result is an error
		/// </summary>
		public bool IsSuccess
		{
			get { return m_Severity != ResultSeverity.Error; }
		}

		/// <summary>
		/// True when the result is an error
		/// </summary>
		public bool HasFailed
		{
			get { return !IsSuccess; }
		}

		/// <summary>
		/// True when the call succeeded but found nothing
		/// </summary>
		public bool IsNoDataFound
		{
			get { return object.ReferenceEquals(this, NoDataFound); }
		}

		/// <summary>
		/// Throws a ResultException when the result has failed
		/// </summary>
		public void Assert()
		{
			if (HasFailed)
			{
				throw new ResultException(this);
			}
		}

		/// <summary>
		/// The first of the two results that failed, else the first
		/// </summary>
		public static Result operator +(Result a, Result b)
		{
			return (a.IsSuccess && b.HasFailed) ? b : a;
		}

		/// <summary>
		/// The message, led by the code when the result has failed
		/// </summary>
		public override string ToString()
		{
			if (IsSuccess)
			{
				return m_Message;
			}
			string text = m_Code + " " + m_Message;
			if (m_Exception != null)
			{
				text += " (" + (m_Exception is ResultException ? m_Exception.Message : m_Exception.GetType().Name + ": " + m_Exception.Message) + ")";
			}
			return text;
		}
	}

	/// <summary>
	/// Carries a failed result out of a call
	/// </summary>
	public class ResultException : Exception
	{
		/// <summary>
		/// Creates the exception for a failed result
		/// </summary>
		public ResultException(Result result) : base(result.ToString())
		{
			Result = result;
		}

		/// <summary>
		/// The failed result
		/// </summary>
		public Result Result { get; private set; }
	}

	/// <summary>
	/// The server application: its configuration, its files and its components
	/// </summary>
	public static class ServerApplication
	{
		/// <summary>
		/// The content layout file (appSetting ContentLayout)
		/// </summary>
		public static ContentConfig ContentConfig
		{
			get { return new ContentConfig(); }
		}

		/// <summary>
		/// The system configuration (Web.config)
		/// </summary>
		public static SysConfig SysConfig
		{
			get { return new SysConfig(); }
		}

		/// <summary>
		/// The agency links of one page of one applet (appSetting AgencyConfig)
		/// </summary>
		public static Result GetPageExtensionCollection(string family, string component, string page, ref AgencyPageExtensionColl coll)
		{
			coll = new AgencyPageExtensionColl();
			foreach (XmlElement link in LoadDocument("AgencyConfig").SelectNodes("/AGENCY/LINK"))
			{
				if (AgencyPageExtension.IsLinkOf(link, family, component, page))
				{
					coll.List.Add(new AgencyPageExtension(link));
				}
			}
			return Result.Success;
		}

		/// <summary>
		/// Creates an instance of the component class the moniker names
		/// </summary>
		public static object NewComponent(string moniker, object context, User user)
		{
			return Activator.CreateInstance(FindType(moniker));
		}

		/// <summary>
		/// The class of that full name in the site's assemblies, or null
		/// </summary>
		internal static Type FindType(string name)
		{
			return BuildManager.GetType(name, false, true);
		}

		/// <summary>
		/// The physical path of the file an appSetting names
		/// </summary>
		internal static string MapSetting(string key)
		{
			return HostingEnvironment.MapPath(WebConfigurationManager.AppSettings[key]);
		}

		/// <summary>
		/// Loads the XML file an appSetting names
		/// </summary>
		internal static XmlDocument LoadDocument(string key)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(MapSetting(key));
			return doc;
		}

		/// <summary>
		/// The attribute's value, null when the element has none
		/// </summary>
		internal static string Attribute(XmlElement element, string name)
		{
			return element.HasAttribute(name) ? element.GetAttribute(name) : null;
		}

		/// <summary>
		/// Names and monikers match without regard to case
		/// </summary>
		internal static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}
	}
}

namespace Welririx.Core.Business
{
	/// <summary>
	/// A moniker is a full class name: family (namespace) and component name
	/// </summary>
	public static class Moniker
	{
		/// <summary>
		/// The part after the last dot, all of it when there is none
		/// </summary>
		public static string GetCompName(string moniker)
		{
			return moniker.Substring(moniker.LastIndexOf('.') + 1);
		}

		/// <summary>
		/// The part before the last dot
		/// </summary>
		public static string GetFamilyName(string moniker)
		{
			return moniker.LastIndexOf('.') < 0 ? string.Empty : moniker.Substring(0, moniker.LastIndexOf('.'));
		}
	}
}
