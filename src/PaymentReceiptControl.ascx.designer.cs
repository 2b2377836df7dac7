namespace SolsaRa
{
    public partial class PaymentReceiptControl
    {
        protected global::System.Web.UI.WebControls.DetailsView dvReceipt;
    }
}
