<%@ Page Language="C#" Inherits="SecUser.Remote.Web.HomePage" %>
