<%@ Page Language="C#" %>
<%@ Register Src="~/PaymentResponseControl.ascx" TagPrefix="uc" TagName="PaymentResponseControl" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Payment Response</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc:PaymentResponseControl ID="PaymentResponseControl1" runat="server" />
    </form>
</body>
</html>
