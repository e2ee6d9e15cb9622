<%@ WebHandler Language="C#" Class="Syvevia.Web.Samples.DataServices.UserService" %>
