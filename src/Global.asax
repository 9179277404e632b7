<%@ Application Codebehind="Global.asax.cs" Inherits="RBSApi.WebApiApplication" Language="C#" %>
