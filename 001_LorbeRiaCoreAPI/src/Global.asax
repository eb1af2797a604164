<%@ Application Codebehind="Global.asax.cs" Inherits="LorbeRia.CoreAPI.WebApiApplication" Language="C#" %>
