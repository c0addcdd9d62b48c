<%@ Control Language="C#" AutoEventWireup="false" Inherits="DotNetNuke.Modules.RalnoRen.Edit" %>
<%@ Register TagPrefix="dnn" Namespace="DotNetNuke.UI.UserControls" Assembly="DotNetNuke" %>
<table>
    <tr><td>To</td><td><asp:TextBox ID="txtToMail" runat="server" /></td></tr>
    <tr><td>From</td><td><asp:TextBox ID="txtFromMail" runat="server" /></td></tr>
    <tr><td>Bcc</td><td><asp:TextBox ID="txtBCCMail" runat="server" /></td></tr>
    <tr><td>Subject</td><td><asp:TextBox ID="txtSubject" runat="server" /></td></tr>
    <tr><td>Auto-reply subject</td><td><asp:TextBox ID="txtreplysubject" runat="server" /></td></tr>
    <tr><td>Send auto-reply</td><td><asp:CheckBox ID="chksendreply" runat="server" /></td></tr>
    <tr><td>Show captcha</td><td><asp:CheckBox ID="captcha" runat="server" /></td></tr>
    <tr><td>Use the host's SMTP server</td><td><asp:CheckBox ID="checkdnnsmtp" runat="server" /></td></tr>
    <tr><td>SMTP server</td><td><asp:TextBox ID="txtsmtpserver" runat="server" /></td></tr>
    <tr><td>SMTP user name</td><td><asp:TextBox ID="txtsmtpusername" runat="server" /></td></tr>
    <tr><td>SMTP password</td><td><asp:TextBox ID="txtsmtppassword" runat="server" /></td></tr>
    <tr><td>SMTP port</td><td><asp:TextBox ID="txtsmtpport" runat="server" /></td></tr>
    <tr><td>SMTP uses SSL</td><td><asp:CheckBox ID="checkuseSSL" runat="server" /></td></tr>
    <tr><td>Auto-reply text</td><td><dnn:TextEditor ID="txtreplymail" runat="server" Rows="6" /></td></tr>
</table>
<asp:LinkButton ID="linkupdate" runat="server" Text="Update" OnClick="linkupdate_Click" />
