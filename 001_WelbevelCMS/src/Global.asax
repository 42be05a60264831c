<%@ Application Codebehind="Global.asax.cs" Inherits="Welbevel.CMS.MvcApplication" Language="C#" %>
