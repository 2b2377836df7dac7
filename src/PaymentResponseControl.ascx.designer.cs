namespace SolsaRa
{
    public partial class PaymentResponseControl
    {
        protected global::System.Web.UI.WebControls.Panel pnlReceipt;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.Panel pnlReceiptCard;

        protected global::SolsaRa.PaymentReceiptControl PaymentReceiptControl;
    }
}
