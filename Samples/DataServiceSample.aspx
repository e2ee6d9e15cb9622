<%@ Page Language="C#" AutoEventWireup="true" Inherits="Syvevia.DataServiceSample" %>
<%@ Register Assembly="Syvevia" Namespace="Syvevia.Controls" TagPrefix="syv" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Syvevia data service sample</title>
    <syv:ClientResourceControl ID="ClientResourceControl" runat="server">
        <CSS>
            <syv:ClientResource Path="~/styles/sample.css" />
        </CSS>
        <JavaScripts>
            <syv:ClientResource Path="~/scripts/sample.js" />
        </JavaScripts>
    </syv:ClientResourceControl>
</head>
<body>
    <h1>Syvevia data service sample</h1>
</body>
</html>
