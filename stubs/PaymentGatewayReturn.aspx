<%-- Stand-in for the payment gateway and the earlier payment step, which can't be had here. Served in the site
     through the link src/PaymentGatewayReturn.aspx. On POST it starts a new attempt and leaves in the session what
     they leave, taken from the form alone, then sends the browser on to PaymentResponse.aspx. --%>
<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.HttpMethod != "POST")
            return;
        Session["PageRefresh"] = null;
        if (!string.IsNullOrEmpty(Request.Form["reply"]))
            Session["respValues"] = HttpUtility.ParseQueryString(Request.Form["reply"]);
        if (Request.Form["PAY"] != null)
            Session["PAY"] = Request.Form["PAY"];
        if (Request.Form["SystemErrorMessage"] != null)
            Session["SystemErrorMessage"] = Request.Form["SystemErrorMessage"];
        if (Request.Form["reference_number"] != null)
        {
            DataTable payDetails = new DataTable("PayDetails");
            foreach (string column in new[] { "reference_number", "transaction_uuid", "CustomerID", "InvoiceNo", "Email",
                "CustomerReference", "RequestorName", "DeclarationNumber", "Importer", "WaybillNo" })
                payDetails.Columns.Add(column);
            DataRow row = payDetails.NewRow();
            foreach (DataColumn column in payDetails.Columns)
                row[column] = Request.Form[column.ColumnName];
            payDetails.Rows.Add(row);
            Session["PayDetails"] = payDetails;
        }
        Response.Redirect("PaymentResponse.aspx", false);
    }
</script>
