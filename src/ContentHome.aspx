<%@ Page Language="C#" AutoEventWireup="false" CodeBehind="ContentHome.aspx.cs" Inherits="Welririx.Admin.ContentManager.ContentHome" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<html>
<head runat="server">
<title></title>
</head>
<body>
<form id="ContentHomeForm" runat="server">
<wx:GroupBox ID="GroupBox1" runat="server">
<wx:Tree ID="MenuTree" runat="server" />
</wx:GroupBox>
<wx:Splitter ID="Splitter1" runat="server" />
<wx:GroupBox ID="GroupBox2" runat="server">
<wx:UserControlContainer ID="uccThumbNail" runat="server" />
</wx:GroupBox>
<wx:GroupBox ID="GroupBox3" runat="server">
<wx:NavigationBar ID="NavigationBar1" runat="server" />
<wx:Button ID="button1" runat="server" />
<wx:Button ID="button2" runat="server" />
</wx:GroupBox>
</form>
</body>
</html>
