<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="PaymentResponseControl.ascx.cs" Inherits="SolsaRa.PaymentResponseControl" %>
<%@ Register Src="~/PaymentReceiptControl.ascx" TagPrefix="uc" TagName="PaymentReceiptControl" %>
<asp:UpdatePanel ID="UpdatePanel1" runat="server">
    <ContentTemplate>
        <asp:Panel ID="pnlReceipt" runat="server">
            <asp:Panel ID="pnlReceiptCard" runat="server" Visible="false">
                <uc:PaymentReceiptControl ID="PaymentReceiptControl" runat="server" />
            </asp:Panel>
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
