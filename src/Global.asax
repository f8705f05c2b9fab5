<%@ Application Codebehind="Global.asax.cs" Inherits="FormPlugin_Dermatology.Global" Language="C#" %>
