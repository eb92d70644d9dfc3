// Stand-in for the platform: its web controls, its tree and the commands a page sends its client.
// Each command holds its arguments by reference and prints itself when the host sends it on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// A framed group of controls
	/// </summary>
	public class GroupBox : Panel
	{
	}

	/// <summary>
	/// The tree view
	/// </summary>
	public class Tree : Panel
	{
	}

	/// <summary>
	/// A container views are swapped into
	/// </summary>
	public class UserControlContainer : Panel
	{
	}

	/// <summary>
	/// A navigation bar
	/// </summary>
	public class NavigationBar : Panel
	{
	}

	/// <summary>
	/// A navigation bar's place in a swapped view
	/// </summary>
	public class NavBarHolder : Panel
	{
	}

	/// <summary>
	/// A splitter between two panes
	/// </summary>
	public class Splitter : Panel
	{
	}

	/// <summary>
	/// A button
	/// </summary>
	public class Button : System.Web.UI.WebControls.Button
	{
	}

	/// <summary>
	/// The selection of a tree posted with a request
	/// </summary>
	public class TreeSelectionState
	{
		/// <summary>
		/// Creates the selection of one node
		/// </summary>
		public TreeSelectionState(string actionNodeId)
		{
			ActionNodeId = actionNodeId;
		}

		/// <summary>
		/// The node acted on
		/// </summary>
		public string ActionNodeId { get; private set; }
	}

	/// <summary>
	/// An item of a context menu: its text and the applet method it calls
	/// </summary>
	public class MenuCommand
	{
		private string m_Text;
		private string m_Method;

		/// <summary>
		/// Creates the menu item
		/// </summary>
		public MenuCommand(string text, string method)
		{
			m_Text = text;
			m_Method = method;
		}

		/// <summary>
		/// text -> method
		/// </summary>
		public override string ToString()
		{
			return m_Text + " -> " + m_Method;
		}
	}

	/// <summary>
	/// A context menu
	/// </summary>
	public class MenuCommandCollection : List<MenuCommand>
	{
		/// <summary>
		/// The items, separated by " | "
		/// </summary>
		public override string ToString()
		{
			return string.Join(" | ", this);
		}
	}

	/// <summary>
	/// A node of the tree
	/// </summary>
	public class TreeNodeWeb
	{
		private MenuCommandCollection m_ContextMenu = new MenuCommandCollection();

		/// <summary>
		/// Creates a node that may have children
		/// </summary>
		public TreeNodeWeb(string nodeId, string text)
		{
			NodeId = nodeId;
			Text = text;
			MightHaveChildren = true;
		}

		/// <summary>
		/// Id of the node
		/// </summary>
		public string NodeId { get; private set; }

		/// <summary>
		/// Text of the node
		/// </summary>
		public string Text { get; private set; }

		/// <summary>
		/// Icon of the node
		/// </summary>
		public string IconUrl { get; set; }

		/// <summary>
		/// Tooltip of the node
		/// </summary>
		public string ToolTip { get; set; }

		/// <summary>
		/// False when the tree draws no expander for the node
		/// </summary>
		public bool MightHaveChildren { get; set; }

		/// <summary>
		/// Context menu of the node
		/// </summary>
		public MenuCommandCollection ContextMenu
		{
			get { return m_ContextMenu; }
		}

		/// <summary>
		/// id "text" icon, children, tooltip and menu
		/// </summary>
		public override string ToString()
		{
			string text = NodeId + " \"" + Text + "\" icon=" + IconUrl + " children=" + MightHaveChildren;
			if (ToolTip != null)
			{
				text += " tooltip=\"" + ToolTip.Replace(Environment.NewLine, "\\n") + "\"";
			}
			return text + " menu: " + m_ContextMenu;
		}
	}

	/// <summary>
	/// A command on one node of a tree
	/// </summary>
	public class TreeCommand
	{
		private string m_TreeId;
		private string m_NodeId;

		/// <summary>
		/// Creates the command for a node of a tree
		/// </summary>
		protected TreeCommand(string treeId, string nodeId)
		{
			m_TreeId = treeId;
			m_NodeId = nodeId;
		}

		/// <summary>
		/// What the command carries besides the node
		/// </summary>
		protected virtual string Detail
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Command, tree, node and detail
		/// </summary>
		public override string ToString()
		{
			return GetType().Name + " " + m_TreeId + " " + m_NodeId + Detail;
		}
	}

	/// <summary>
	/// Adds a node under a parent
	/// </summary>
	public class CmdAddTreeNode : TreeCommand
	{
		private TreeNodeWeb m_Node;
		private bool m_Expand;

		/// <summary>
		/// Adds the node under the parent, the parent expanded when asked
		/// </summary>
		public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node, bool expandParent) : base(treeId, parentNodeId)
		{
			m_Node = node;
			m_Expand = expandParent;
		}

		/// <summary>
		/// The node added
		/// </summary>
		protected override string Detail
		{
			get { return (m_Expand ? " expanded <- " : " <- ") + m_Node; }
		}
	}

	/// <summary>
	/// Expands a node
	/// </summary>
	public class CmdTreeExpandNode : TreeCommand
	{
		/// <summary>
		/// Expands the node
		/// </summary>
		public CmdTreeExpandNode(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}
	}

	/// <summary>
	/// Selects a node
	/// </summary>
	public class CmdTreeSelectNode : TreeCommand
	{
		/// <summary>
		/// Selects the node
		/// </summary>
		public CmdTreeSelectNode(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}
	}

	/// <summary>
	/// Removes a node's children and menu so they can be added again
	/// </summary>
	public class CmdResetNode : TreeCommand
	{
		/// <summary>
		/// Resets the node
		/// </summary>
		public CmdResetNode(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}
	}

	/// <summary>
	/// Tells the tree a node has no more children
	/// </summary>
	public class CmdNoMoreTreeNodes : TreeCommand
	{
		/// <summary>
		/// Marks the node childless
		/// </summary>
		public CmdNoMoreTreeNodes(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}
	}

	/// <summary>
	/// Deletes a node
	/// </summary>
	public class CmdTreeDeleteNode : TreeCommand
	{
		/// <summary>
		/// Deletes the node
		/// </summary>
		public CmdTreeDeleteNode(string treeId, string nodeId) : base(treeId, nodeId)
		{
		}
	}

	/// <summary>
	/// Sets a node's icon
	/// </summary>
	public class CmdSetTreeNodeIcon : TreeCommand
	{
		private string m_Icon;

		/// <summary>
		/// Sets the node's icon
		/// </summary>
		public CmdSetTreeNodeIcon(string treeId, string nodeId, string icon) : base(treeId, nodeId)
		{
			m_Icon = icon;
		}

		/// <summary>
		/// The icon
		/// </summary>
		protected override string Detail
		{
			get { return " icon=" + m_Icon; }
		}
	}

	/// <summary>
	/// Adds items to a node's context menu, or replaces it
	/// </summary>
	public class CmdAddTreeContextMenuCommands : TreeCommand
	{
		private bool m_Replace;
		private MenuCommandCollection m_Menu;

		/// <summary>
		/// Adds the items, replacing the menu when asked
		/// </summary>
		public CmdAddTreeContextMenuCommands(string treeId, string nodeId, bool replace, MenuCommandCollection menu) : base(treeId, nodeId)
		{
			m_Replace = replace;
			m_Menu = menu;
		}

		/// <summary>
		/// The menu
		/// </summary>
		protected override string Detail
		{
			get { return (m_Replace ? " menu: " : " menu+: ") + m_Menu; }
		}
	}

	/// <summary>
	/// Shows a message at the top of the page
	/// </summary>
	public class CmdSetPageLevelMsg
	{
		private string m_Level;
		private string m_Message;

		/// <summary>
		/// Shows the message at that level
		/// </summary>
		public CmdSetPageLevelMsg(string level, string message, bool append)
		{
			m_Level = level;
			m_Message = message;
		}

		/// <summary>
		/// Level and message
		/// </summary>
		public override string ToString()
		{
			return "CmdSetPageLevelMsg " + m_Level + ": " + m_Message;
		}
	}

	/// <summary>
	/// Runs a script in the client
	/// </summary>
	public class CmdRenderScript
	{
		private string m_Script;

		/// <summary>
		/// Runs the script
		/// </summary>
		public CmdRenderScript(string script)
		{
			m_Script = script;
		}

		/// <summary>
		/// The script
		/// </summary>
		public override string ToString()
		{
			return "CmdRenderScript " + m_Script;
		}
	}

	/// <summary>
	/// A view swapped into a container of the page: the control holding the view
	/// </summary>
	public class CmdSwapView : Control
	{
		private string m_Container;
		private string m_Path;

		/// <summary>
		/// Creates the command for the view at that path in that container
		/// </summary>
		public CmdSwapView(string container, string path)
		{
			m_Container = container;
			m_Path = path;
		}

		/// <summary>
		/// Container, view and the view's HTML
		/// </summary>
		public override string ToString()
		{
			StringWriter html = new StringWriter();
			RenderChildren(new HtmlTextWriter(html));
			return "CmdSwapView " + m_Container + " " + m_Path + Environment.NewLine + html.ToString().Trim();
		}
	}

	/// <summary>
	/// Shows a message box; a question's answer calls the callback with the button chosen
	/// </summary>
	public class CmdShowMessageBox
	{
		/// <summary>
		/// Kind of message box
		/// </summary>
		public enum MessageBoxType
		{
			Ok,
			YesNo
		}

		/// <summary>
		/// Buttons of a message box
		/// </summary>
		public enum MessageBoxButton
		{
			Yes,
			No
		}

		private string m_Title;
		private string m_Message;
		private MessageBoxType m_Type;
		private EventDelegate m_Callback;
		private MessageBoxButton[] m_Buttons;

		/// <summary>
		/// Creates the message box
		/// </summary>
		public CmdShowMessageBox(string title, string message, MessageBoxType type, EventDelegate callback, MessageBoxButton[] buttons)
		{
			m_Title = title;
			m_Message = message;
			m_Type = type;
			m_Callback = callback;
			m_Buttons = buttons ?? new MessageBoxButton[0];
		}

		/// <summary>
		/// Type, buttons, title, message and callback
		/// </summary>
		public override string ToString()
		{
			return "CmdShowMessageBox " + m_Type + " [" + string.Join(",", m_Buttons) + "] " + (m_Title == null ? "" : m_Title + ": ") + m_Message + (m_Callback == null ? "" : " -> " + m_Callback.Method.Name);
		}
	}

	/// <summary>
	/// Launches a child applet of another product with its arguments; its close calls the callback
	/// </summary>
	public class CmdCallChildApplet
	{
		private string m_Moniker;
		private EventDelegate m_Callback;
		private object[] m_Args;

		/// <summary>
		/// Creates the launch
		/// </summary>
		public CmdCallChildApplet(string moniker, EventDelegate callback, object[] args)
		{
			m_Moniker = moniker;
			m_Callback = callback;
			m_Args = args;
		}

		/// <summary>
		/// Moniker, arguments and callback
		/// </summary>
		public override string ToString()
		{
			return "CallChildApplet " + m_Moniker + " (" + string.Join(", ", m_Args.Select(Describe)) + ")" + (m_Callback == null ? "" : " -> " + m_Callback.Method.Name);
		}

		private static string Describe(object value)
		{
			if (value == null)
			{
				return "null";
			}
			if (value is string || value.GetType().IsPrimitive)
			{
				return value.ToString();
			}
			if (value is IEnumerable)
			{
				return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Describe)) + "]";
			}
			return value.GetType().Name + "{" + string.Join(", ", value.GetType().GetProperties().Select(p => p.Name + "=" + Describe(p.GetValue(value, null)))) + "}";
		}
	}
}
