<%@ Control Language="C#" AutoEventWireup="false" Inherits="DotNetNuke.Modules.RalnoRen.View" %>
<%@ Register TagPrefix="telerik" Namespace="Telerik.Web.UI" Assembly="Telerik.Web.UI" %>
<table>
    <tr><td>Name</td><td><asp:TextBox ID="txtname" runat="server" /></td></tr>
    <tr><td>Surname</td><td><asp:TextBox ID="txtsurname" runat="server" /></td></tr>
    <tr><td>Contact No.</td><td><asp:TextBox ID="txtcontactno" runat="server" /></td></tr>
    <tr><td>E-mail</td><td><asp:TextBox ID="txtemail" runat="server" /></td></tr>
    <tr><td>Message</td><td><asp:TextBox ID="txtmessage" runat="server" TextMode="MultiLine" Rows="6" /></td></tr>
</table>
<asp:Panel ID="showcaptcha" runat="server">Type the code: <telerik:RadCaptcha ID="contactcaptcha" runat="server" /></asp:Panel>
<asp:Button ID="btnsubmit" runat="server" Text="Send" OnClick="btnsubmit_Click" />
<asp:Label ID="lblmsg" runat="server" />
