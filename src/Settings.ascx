<%@ Control Language="C#" AutoEventWireup="false" Inherits="DotNetNuke.Modules.RalnoRen.Settings" %>
