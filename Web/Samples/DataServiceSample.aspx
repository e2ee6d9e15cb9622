<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DataServiceSample.aspx.cs" Inherits="Syvevia.Web.Samples.DataServiceSample" %>
<%@ Register Assembly="Syvevia" Namespace="Syvevia.Web" TagPrefix="syv" %>
<%@ Register Assembly="Syvevia" Namespace="Syvevia.Web.UI" TagPrefix="syv" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Syvevia.NET data service sample</title>
    <syv:ClientResourceControl ID="ClientResourceControl" runat="server">
        <JavaScript>
            <syv:ClientResourceGroup EnableProcessing="true">
                <syv:ClientResource Path="~/Scripts/page.js" />
            </syv:ClientResourceGroup>
        </JavaScript>
    </syv:ClientResourceControl>
</head>
<body>
    <h1>Syvevia.NET data service sample</h1>
    <p>Try <a href="DataServices/UserService.ashx/GetUser?Id=1">DataServices/UserService.ashx/GetUser?Id=1</a>.</p>
</body>
</html>
