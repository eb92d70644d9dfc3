<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupBox ID="EditorPane" runat="server" />
<wx:NavBarHolder ID="NavBarProxy" runat="server" />
