using System;
using System.Data;
using System.Web.UI;

namespace SolsaRa
{
    public partial class PaymentReceiptControl : UserControl
    {
        /// <summary>
        /// Shows each field of the receipt that PaymentResponseControl left in Session["Receipt"]
        /// with its value. Without a receipt it shows nothing.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            DataTable receipt = (DataTable)Session["Receipt"];
            if (receipt != null)
            {
                dvReceipt.DataSource = receipt;
                dvReceipt.DataBind();
            }
        }
    }
}
