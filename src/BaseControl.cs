using System.Web;
using System.Web.UI;

namespace SolsaRa
{
    /// <summary>
    /// Base of the site's user controls: shows a message box at the top of the control.
    /// A timeout above 0 hides the box in the browser after that many milliseconds; -1 keeps it.
    /// </summary>
    public class BaseControl : UserControl
    {
        protected void ShowSuccess(string message, int timeout)
        {
            ShowMessage("success", "#3c763d", "#dff0d8", message, timeout);
        }

        protected void ShowWarning(string message, int timeout)
        {
            ShowMessage("warning", "#8a6d3b", "#fcf8e3", message, timeout);
        }

        protected void ShowError(string message, int timeout)
        {
            ShowMessage("error", "#a94442", "#f2dede", message, timeout);
        }

        private void ShowMessage(string kind, string color, string background, string message, int timeout)
        {
            string id = "message-" + kind;
            string html = "<div id=\"" + id + "\" class=\"message message-" + kind + "\" style=\"padding:12px;border:1px solid " + color
                + ";color:" + color + ";background:" + background + "\">" + HttpUtility.HtmlEncode(message) + "</div>";
            if (timeout > 0)
                html += "<script>setTimeout(function () { document.getElementById('" + id + "').style.display = 'none'; }, " + timeout + ");</script>";
            Controls.AddAt(0, new LiteralControl(html));
        }
    }
}
