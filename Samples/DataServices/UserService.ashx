<%@ WebHandler Language="C#" Class="Syvevia.DataServices.UserService" %>
