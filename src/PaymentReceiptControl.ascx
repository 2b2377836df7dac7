<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="PaymentReceiptControl.ascx.cs" Inherits="SolsaRa.PaymentReceiptControl" %>
<asp:DetailsView ID="dvReceipt" runat="server" AutoGenerateRows="true" GridLines="None" />
