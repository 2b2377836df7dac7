/*
 * Turns the payment gateway's response, which is kept in session, into a saved payment record and
 * a message for the customer. OnInit calls BindResponse once per response. BindResponse reads the
 * fields in Session["respValues"], branches on "result", saves them through
 * InserTransactionDetails, and then either builds a receipt with SetPrint or an error message with
 * BuildUserErrorMessage. InserTransactionDetails fills the payLogDTO and cardValid fields, and
 * SetPrint reads them afterwards, so that order must hold within the request. BindResponse ends by
 * setting Session["PageRefresh"] and clearing the per-payment session keys, so a refresh does not
 * process the same response twice.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Collections.Specialized;
using SolsaRa.DTO_s;
using System.Web.UI.WebControls;
using System.ServiceModel;
using DUC.Utilities.CryptoEngine;

namespace SolsaRa
{
    public partial class PaymentResponseControl : BaseControl
    {
        /// <summary>
        /// Shared between InserTransactionDetails, which fills it from the gateway response, and
        /// SetPrint, which reads it in the same request to build the receipt row. If
        /// InserTransactionDetails returns early because Session["PAY"] is null, the object keeps
        /// its default values.
        /// </summary>
        private SolsaRa.DTO_s.PaymentLogDTO2 payLogDTO = new SolsaRa.DTO_s.PaymentLogDTO2();
        /// <summary>
        /// Expiry text for the receipt, built as month + "-" + year in InserTransactionDetails. For
        /// example, month "7" and year "27" give "7-27". A missing part is null, which concatenates
        /// as empty, so a missing month gives "-27".
        /// </summary>
        string cardValid = string.Empty;

        /// <summary>
        /// Processing runs during Init rather than Load. BindResponse is only reached on a GET
        /// request while Session["PageRefresh"] is unset. BindResponse sets that key on every
        /// completed or caught run, so a browser refresh of the result page skips the work while
        /// the key stays set.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Logger.WriteLog("\n\n -------------- Begins Payment Response Processing --------------");
            // Both conditions are needed: postbacks from the control's own update panel must not
            // reprocess the payment, and neither must a plain reload once PageRefresh has been
            // set.
            if (!IsPostBack && Session["PageRefresh"] == null)
                {
                    BindResponse();
                }
        }
        /// <summary>
        /// for session refresh
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only logs; no payment processing happens here. Any exception is caught and
            // discarded, so logging cannot break page loading.
            try
            {
                if (!IsPostBack && Session["PageRefresh"] == null)
                {
                    Logger.WriteLog("\nMethod : PaymentResponse:Page_Load -->  Session[PageRefresh] is null");
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Binds the response in controls
        /// </summary>
        private void BindResponse()
        {
            // Two top-level branches decide the outcome. Without a stored gateway response it
            // shows a system error. With one, it saves the response and shows success, warning or
            // error depending on "result" and on whether the save worked. Both branches, and the
            // catch, set PageRefresh and call ClearSessions last.
            try
            {
                Logger.WriteLog("\nMethod : BindResponse");

                // A null value means no gateway response was stored for this visit, which is
                // handled as a pre-payment or system failure rather than a declined payment.
                if (Session["respValues"] != null)
                {
                    // The hard cast needs the session value to be a NameValueCollection. Any other
                    // type throws InvalidCastException, which the outer catch turns into the
                    // generic error message.
                    NameValueCollection objResponse = (NameValueCollection)Session["respValues"];
                    //clear session values
                    Session["PaidAmt"] = null;
                    // The values are cleared before processing so amounts or references from an
                    // earlier payment cannot show. InserTransactionDetails sets PaidAmt again from
                    // "transaction.amount" when it saves.
                    Session["ReferenceNo"] = null;

                    string result = null;
                    // The result is upper-cased so "success" or "Success" match the check below.
                    if (objResponse["result"] != null)
                        result = objResponse["result"].ToString().ToUpper();

                    if (result != null)
                    {
                        Logger.WriteLog("\nMethod : BindResponse -->result = " + result);

                    }
                    else
                    {
                        Logger.WriteLog("\nMethod : BindResponse -->result = null");
                    }
                    // The receipt is cleared up front; only SetPrint on the success path fills it
                    // again. Every failure path leaves it null.
                    Session["Receipt"] = null;
                    // Only a result equal to "SUCCESS" after upper-casing counts as paid. A
                    // missing, empty or other value, such as "FAILURE", takes the failure branch.
                    if (result != null && result.Equals("SUCCESS"))
                    {
                        // InserTransactionDetails also returns true when Session["PAY"] is null
                        // without writing anything, so the success path runs in that case too.
                        if (InserTransactionDetails(objResponse))
                        {
                            // Marks the session as topped up only when the save reported success.
                            Session["__HasToppedUp__"] = 1;
                            // Must come after InserTransactionDetails, because it reads payLogDTO
                            // and cardValid, which that call fills.
                            SetPrint();
                            ShowSuccess("Thank you, your payment was successful", 2000);
                            pnlReceiptCard.Visible = true;
                        }
                        else
                        {
                            // The gateway reported success but the save failed. The customer gets
                            // a warning that the credit will follow instead of an error, and no
                            // receipt is built.
                            Logger.WriteLog("\nMethod : BindResponse -->  Payment insert to DB failed for SUCCESS payment");
                            ShowWarning("Your payment was captured successfully, and will be credited to your Wallet balance within the coming 24 hours", -1);
                        }
                    }
                    else
                    {
                        // Logging runs before the save attempt so the raw gateway fields are
                        // recorded whatever the save does. The logging method catches its own
                        // exceptions.
                        LogPaymentFailureDetails(objResponse);

                        // Attempt to persist failed transaction details for reconciliation
                        bool failedPaymentSaved = InserTransactionDetails(objResponse);
                        if (!failedPaymentSaved)
                            Logger.WriteLog("\nMethod : BindResponse -->  Payment insert to DB failed for unsuccessful payment");

                        // This overwrites the amount that InserTransactionDetails just copied from
                        // "transaction.amount", so a failed payment always shows "0" as paid.
                        // Moving this line above the save would lose that.
                        Session["PaidAmt"] = "0";

                        // The message shown combines the main reason, the gateway's detail and a
                        // reference number; see BuildUserErrorMessage.
                        string rejectionReason = BuildUserErrorMessage(objResponse);
                        Logger.WriteLog("\nMethod : BindResponse --> User message: " + rejectionReason);
                        ShowError(rejectionReason, -1);
                    }
                    Logger.WriteLog("\nxxxxxxxxxxxxxx Ends Payment Response Processing xxxxxxxxxxxxxx");
                }
                else
                {
                    Logger.WriteLog("\nxxxxxxxxxxxxxx Ends Payment Response Processing - Session[respValues] is null xxxxxxxxxxxxxx");

                    // The "as" cast gives null when the key is missing or not a string, which
                    // leads to the generic system-error text below.
                    string sysError = Session["SystemErrorMessage"] as string;

                    Logger.WriteLog("\n========== Pre-Payment / System Error ==========");
                    Logger.WriteLog("SystemErrorMessage: " + (sysError ?? "(none)"));
                    Logger.WriteLog("================================================");

                    if (!string.IsNullOrEmpty(sysError))
                    {
                        // The stored system message is appended to a fixed prefix so the customer
                        // sees the specific cause.
                        ShowError("The payment could not be completed. " + sysError, -1);
                    }
                    else
                    {
                        ShowError("The payment could not be completed due to a system error. Please try again later or contact customer care.", -1);
                    }

                    // Cleared after use so a later visit does not show the same system error
                    // again.
                    Session["SystemErrorMessage"] = null;
                }
                // Set after both branches so any reload of this page skips BindResponse while the
                // key stays set; see OnInit.
                Session["PageRefresh"] = "NOTALLOWED";

                // Runs last, because InserTransactionDetails and BuildUserErrorMessage read
                // Session["PAY"] and Session["respValues"] before this clears them.
                ClearSessions();

            }

            catch (Exception ex)
            {
                // Set in the catch too, so a response that threw is not reprocessed on refresh.
                Session["PageRefresh"] = "NOTALLOWED";
                Logger.WriteLog("\nMethod : BindResponse --> Exception Details: " + ex.ToString());
                ShowError("Sorry, an error occurred while processing the operation", -1);
                // Per-payment keys are cleared even after an exception, so a stale gateway
                // response cannot be picked up on a later visit.
                ClearSessions();
            }
        }

        /// <summary>
        /// Logs all relevant gateway fields from a failed/rejected transaction response
        /// to aid debugging and reconciliation.
        /// </summary>
        private void LogPaymentFailureDetails(NameValueCollection r)
        {
            // Writes the gateway fields that explain a failure, one line each, and prints "(null)"
            // for absent keys. Any exception is logged and discarded, so this method cannot
            // interrupt BindResponse.
            try
            {
                // With no response there is nothing to log, so the method returns quietly.
                if (r == null)
                    return;

                Logger.WriteLog("\n========== Payment Failure Details ==========");

                // ---- General response ----
                Logger.WriteLog("result                       : " + (r["result"] ?? "(null)"));
                Logger.WriteLog("response.gatewayCode         : " + (r["response.gatewayCode"] ?? "(null)"));
                Logger.WriteLog("response.gatewayRecommendation: " + (r["response.gatewayRecommendation"] ?? "(null)"));
                Logger.WriteLog("response.acquirerCode        : " + (r["response.acquirerCode"] ?? "(null)"));
                Logger.WriteLog("response.acquirerMessage     : " + (r["response.acquirerMessage"] ?? "(null)"));

                // ---- Error details ----
                Logger.WriteLog("error.cause                  : " + (r["error.cause"] ?? "(null)"));
                Logger.WriteLog("error.explanation            : " + (r["error.explanation"] ?? "(null)"));
                Logger.WriteLog("error.field                  : " + (r["error.field"] ?? "(null)"));
                Logger.WriteLog("error.validationType         : " + (r["error.validationType"] ?? "(null)"));

                // ---- Risk evaluation (often the reason for RISK_REJECTED / BLOCKED) ----
                Logger.WriteLog("risk.response.gatewayCode    : " + (r["risk.response.gatewayCode"] ?? "(null)"));
                Logger.WriteLog("risk.response.review.decision: " + (r["risk.response.review.decision"] ?? "(null)"));
                Logger.WriteLog("risk.response.totalScore     : " + (r["risk.response.totalScore"] ?? "(null)"));

                // Log all risk rule triggers
                foreach (string key in r.Keys)
                {
                    if (key != null && key.StartsWith("risk.response.rules."))
                    {
                        Logger.WriteLog("  " + key + " = " + r[key]);
                    }
                }

                // ---- Order / Transaction context ----
                Logger.WriteLog("order.id                     : " + (r["order.id"] ?? "(null)"));
                Logger.WriteLog("order.status                 : " + (r["order.status"] ?? "(null)"));
                Logger.WriteLog("order.amount                 : " + (r["order.amount"] ?? "(null)"));
                Logger.WriteLog("order.currency               : " + (r["order.currency"] ?? "(null)"));
                Logger.WriteLog("transaction.id               : " + (r["transaction.id"] ?? "(null)"));
                Logger.WriteLog("transaction.type             : " + (r["transaction.type"] ?? "(null)"));

                // ---- Source of funds (helps identify card issues) ----
                Logger.WriteLog("sourceOfFunds.provided.card.number: " + (r["sourceOfFunds.provided.card.number"] ?? "(null)"));
                Logger.WriteLog("sourceOfFunds.provided.card.brand : " + (r["sourceOfFunds.provided.card.brand"] ?? "(null)"));

                Logger.WriteLog("==============================================");
            }
            catch (Exception ex)
            {
                Logger.WriteLog("LogPaymentFailureDetails failed: " + ex.ToString());
            }
        }

        /// <summary>
        /// Builds a clear, user-facing error message from the gateway response
        /// so the customer knows exactly why their payment was not authorized.
        /// </summary>
        private string BuildUserErrorMessage(NameValueCollection r)
        {
            // The message is built in three parts: a main sentence picked from gateway codes, an
            // optional detail, and an optional reference. The null case returns a fixed generic
            // sentence with no reference.
            if (r == null)
                return "The payment could not be completed. Please try again or contact customer care.";

            string gatewayCode = r["response.gatewayCode"];
            string riskGatewayCode = r["risk.response.gatewayCode"];
            string riskReviewDecision = r["risk.response.review.decision"];

            // ---- Primary reason ----
            string primary;
            // The checks run in this order, and the first match wins. A RISK_REJECTED risk code
            // wins over any response.gatewayCode, so a response that carries both it and DECLINED
            // shows the risk-system sentence. All comparisons ignore case.
            if (!string.IsNullOrEmpty(riskGatewayCode) &&
                riskGatewayCode.Equals("RISK_REJECTED", StringComparison.OrdinalIgnoreCase))
            {
                primary = "Your payment was blocked by the bank's risk system.";
            }
            else if (!string.IsNullOrEmpty(gatewayCode) &&
                     gatewayCode.Equals("BLOCKED", StringComparison.OrdinalIgnoreCase))
            {
                primary = "Your payment was blocked.";
            }
            else if (!string.IsNullOrEmpty(gatewayCode) &&
                     gatewayCode.Equals("DECLINED", StringComparison.OrdinalIgnoreCase))
            {
                primary = "Your payment was declined by the issuing bank.";
            }
            else if (!string.IsNullOrEmpty(gatewayCode) &&
                     gatewayCode.Equals("AUTHENTICATION_FAILED", StringComparison.OrdinalIgnoreCase))
            {
                primary = "3D Secure authentication failed.";
            }
            else if (!string.IsNullOrEmpty(gatewayCode) &&
                     gatewayCode.Equals("EXPIRED_CARD", StringComparison.OrdinalIgnoreCase))
            {
                primary = "The card has expired.";
            }
            else if (!string.IsNullOrEmpty(gatewayCode) &&
                     gatewayCode.Equals("INSUFFICIENT_FUNDS", StringComparison.OrdinalIgnoreCase))
            {
                primary = "Insufficient funds on the card.";
            }
            else if (r["InternalError"] != null)
            {
                primary = "An internal error occurred while processing your payment.";
            }
            else
            {
                primary = "The payment could not be completed.";
            }

            // ---- Supplementary detail ----
            string detail = null;

            // Check if there are any risk rules that failed
            System.Collections.Generic.List<string> triggeredRules = new System.Collections.Generic.List<string>();
            // Finds failed risk rules by their description keys. For
            // "risk.response.rules.2.description", the sibling "risk.response.rules.2.outcome" is
            // looked up. The description is kept when that outcome is missing, empty or "REJECT"
            // in any case; an outcome such as "ACCEPT" leaves it out. Empty descriptions are
            // skipped.
            foreach (string key in r.Keys)
            {
                if (key != null &&
                    key.StartsWith("risk.response.rules.") &&
                    key.EndsWith(".description"))
                {
                    string outcomeKey = key.Substring(0, key.Length - ".description".Length) + ".outcome";
                    string outcome = r[outcomeKey];
                    if (string.IsNullOrEmpty(outcome) || outcome.Equals("REJECT", StringComparison.OrdinalIgnoreCase))
                    {
                        string desc = r[key];
                        if (!string.IsNullOrEmpty(desc))
                            triggeredRules.Add(desc);
                    }
                }
            }

            // Gateway's error explanation is usually the most helpful
            if (triggeredRules.Count > 0)
            {
                // Rule descriptions are joined with "; ". Two rules with descriptions "A" and "B"
                // give "Reason: A; B".
                detail = "Reason: " + string.Join("; ", triggeredRules);
            }
            else if (!string.IsNullOrEmpty(r["error.explanation"]))
            {
                detail = r["error.explanation"];
            }
            else if (!string.IsNullOrEmpty(r["response.acquirerMessage"]))
            {
                detail = r["response.acquirerMessage"];
            }
            else if (!string.IsNullOrEmpty(gatewayCode))
            {
                // Reached only when there are no rules, no explanation and no acquirer message.
                // With gatewayCode "DECLINED", the text becomes "Your payment was declined by the
                // issuing bank. Gateway code: DECLINED.".
                detail = "Gateway code: " + gatewayCode;
            }
            else if (!string.IsNullOrEmpty(r["error.cause"]))
            {
                detail = "Cause: " + r["error.cause"];
            }

            // ---- Assemble ----
            var sb = new System.Text.StringBuilder(primary);
            // The detail is added after one space and ends with a period. With no detail, the main
            // sentence stands alone.
            if (!string.IsNullOrEmpty(detail))
                sb.Append(" ").Append(detail).Append(".");

            // Add reference number if available so user can contact support
            string refNo = r["order.id"];
            // Falls back to the first row's reference_number in Session["PayDetails"] when the
            // response has no order.id. A bad cast, an empty table or a missing column is ignored,
            // leaving refNo empty.
            if (string.IsNullOrEmpty(refNo) && Session["PayDetails"] != null)
            {
                try
                {
                    DataTable payDt = (DataTable)Session["PayDetails"];
                    if (payDt.Rows.Count > 0)
                        refNo = payDt.Rows[0]["reference_number"].ToString();
                }
                catch { /* ignore */ }
            }

            // A reference such as "12345" adds " (Reference: 12345)", so the customer can quote it
            // when contacting support.
            if (!string.IsNullOrEmpty(refNo))
                sb.Append(" (Reference: ").Append(refNo).Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// Removes the per-payment session keys. PayDetails, PaidAmt, Receipt and PageRefresh are
        /// not touched here, so the receipt, the paid amount and the refresh guard stay after
        /// processing.
        /// </summary>
        private void ClearSessions()
        {
            Session["SessionId"] = null;
            Session["3DSecureId"] = null;
            Session["respValues"] = null;
            Session["PAY"] = null;
            Session["Tokenization"] = null;
        }
        /// <summary>
        /// //inset payment transaction details to the database
        /// </summary>
        /// <param name="objResponse"></param>
        /// <returns>true if success</returns>
        private bool InserTransactionDetails(NameValueCollection objResponse)
        {
            // The return value tells BindResponse whether to treat the payment as saved. It is
            // true when the call to AddPayment2 reports success or when Session["PAY"] is null. It
            // is false for an empty response or any exception.
            bool retVal = false;
            // With no PAY entry in session, nothing is saved and payLogDTO is left unfilled, yet
            // true is returned.
            if (Session["PAY"] == null)
            {
                retVal = true;
                return retVal;
            }
            try
            {
                // A null or empty response is only logged and returns false.
                if (objResponse != null && objResponse.Keys.Count > 0)
                {
                    Logger.WriteLog("Method : InserTransactionDetails --> Begin inserting Payment Response to the database");
                    // PaidAmt keeps the amount as the gateway sent it, as text; BindResponse later
                    // overwrites it with "0" on failure paths.
                    if (objResponse["transaction.amount"] != null)
                    {
                        Session["PaidAmt"] = objResponse["transaction.amount"].ToString();
                    }
                    // Identifiers come from the response when order.id is present and from the
                    // first PayDetails row otherwise. The PayDetails block below overwrites both
                    // values again whenever that session entry exists.
                    if (objResponse["order.id"] != null)
                    {
                        payLogDTO.TransactionId = (objResponse["transaction.id"] != null && objResponse["transaction.id"] != "" ? objResponse["transaction.id"].ToString() : null);
                        payLogDTO.OrderId = (objResponse["order.id"] != null && objResponse["order.id"] != "" ? objResponse["order.id"].ToString() : null);
                    }
                    else
                    {
                        if (Session["PayDetails"] != null)
                        {
                            DataTable dt = (DataTable)Session["PayDetails"];
                            // Rows[0] needs at least one row. An empty table throws, the general
                            // catch handles it and the method returns false.
                            payLogDTO.OrderId = dt.Rows[0]["reference_number"].ToString();
                            payLogDTO.TransactionId = dt.Rows[0]["transaction_uuid"].ToString();
                        }
                    }
                    payLogDTO.OnlinePaymentLogID = -1;
                    payLogDTO.TransactionAuthorizationCode = (objResponse["transaction.authorizationCode"] != null && objResponse["transaction.authorizationCode"] != "" ? objResponse["transaction.authorizationCode"].ToString() : null);
                    // Amounts are parsed with Convert.ToDecimal under the current culture. A
                    // missing or empty value gives 0, while text that does not parse throws and
                    // the whole save returns false.
                    payLogDTO.TransactionAmount = (objResponse["transaction.amount"] != null && objResponse["transaction.amount"] != "" ? Convert.ToDecimal(objResponse["transaction.amount"].ToString()) : 0);
                    // An absent creation time falls back to the current server time. An
                    // unparseable one throws and aborts the save. This date also becomes the
                    // receipt date in SetPrint.
                    payLogDTO.PaymentDate = (objResponse["order.creationTime"] != null && objResponse["order.creationTime"] != "" ? Convert.ToDateTime(objResponse["order.creationTime"]) : DateTime.Now);
                    payLogDTO.ResponseGatewayCode = (objResponse["response.gatewayCode"] != null && objResponse["response.gatewayCode"] != "" ? objResponse["response.gatewayCode"].ToString() : null);
                    payLogDTO.TransactionReceipt = (objResponse["transaction.receipt"] != null && objResponse["transaction.receipt"] != "" ? objResponse["transaction.receipt"].ToString() : null);
                    payLogDTO.Result = (objResponse["result"] != null && objResponse["result"] != "" ? objResponse["result"].ToString() : null);
                    payLogDTO.TDS_acsEci = (objResponse["authentication.3ds.acsEci"] != null && objResponse["authentication.3ds.acsEci"] != "" ? objResponse["authentication.3ds.acsEci"].ToString() : null);
                    payLogDTO.TDSAuthenticationStatus = (objResponse["3DSecure.authenticationStatus"] != null && objResponse["3DSecure.authenticationStatus"] != "" ? objResponse["3DSecure.authenticationStatus"].ToString() : null);
                    payLogDTO.TDSAuthenticationToken = (objResponse["authentication.3ds.authenticationToken"] != null && objResponse["authentication.3ds.authenticationToken"] != "" ? objResponse["authentication.3ds.authenticationToken"].ToString() : null);
                    payLogDTO.TDSEnrollmentStatus = (objResponse["3DSecure.enrollmentStatus"] != null && objResponse["3DSecure.enrollmentStatus"] != "" ? objResponse["3DSecure.enrollmentStatus"].ToString() : null);
                    payLogDTO.TDSXid = (objResponse["authentication.3ds.transactionId"] != null && objResponse["authentication.3ds.transactionId"] != "" ? objResponse["authentication.3ds.transactionId"].ToString() : null);
                    payLogDTO.TDSSecureId = (objResponse["3DSecureId"] != null && objResponse["3DSecureId"] != "" ? objResponse["3DSecureId"].ToString() : null);
                    payLogDTO.ArCardSecurityCodeError = (objResponse["authorizationResponse.cardSecurityCodeError"] != null && objResponse["authorizationResponse.cardSecurityCodeError"] != "" ? objResponse["authorizationResponse.cardSecurityCodeError"].ToString() : null);
                    payLogDTO.ArCommercialCardIndicator = (objResponse["authorizationResponse.commercialCardIndicator"] != null && objResponse["authorizationResponse.commercialCardIndicator"] != "" ? objResponse["authorizationResponse.commercialCardIndicator"].ToString() : null);
                    payLogDTO.ArDate = (objResponse["authorizationResponse.date"] != null && objResponse["authorizationResponse.date"] != "" ? objResponse["authorizationResponse.date"].ToString() : null);
                    payLogDTO.ArFinancialNetworkCode = (objResponse["authorizationResponse.financialNetworkCode"] != null && objResponse["authorizationResponse.financialNetworkCode"] != "" ? objResponse["authorizationResponse.financialNetworkCode"].ToString() : null);
                    payLogDTO.ArFinancialNetworkDate = (objResponse["authorizationResponse.financialNetworkDate"] != null && objResponse["authorizationResponse.financialNetworkDate"] != "" ? objResponse["authorizationResponse.financialNetworkDate"].ToString() : null);
                    payLogDTO.ArProcessingCode = (objResponse["authorizationResponse.processingCode"] != null && objResponse["authorizationResponse.processingCode"] != "" ? objResponse["authorizationResponse.processingCode"].ToString() : null);
                    payLogDTO.ArResponseCode = (objResponse["authorizationResponse.responseCode"] != null && objResponse["authorizationResponse.responseCode"] != "" ? objResponse["authorizationResponse.responseCode"].ToString() : null);
                    payLogDTO.ArStan = (objResponse["authorizationResponse.stan"] != null && objResponse["authorizationResponse.stan"] != "" ? objResponse["authorizationResponse.stan"].ToString() : null);
                    payLogDTO.ArTime = (objResponse["authorizationResponse.time"] != null && objResponse["authorizationResponse.time"] != "" ? objResponse["authorizationResponse.time"].ToString() : null);
                    payLogDTO.ArTransactionIdentifier = (objResponse["authorizationResponse.transactionIdentifier"] != null && objResponse["authorizationResponse.transactionIdentifier"] != "" ? objResponse["authorizationResponse.transactionIdentifier"].ToString() : null);
                    payLogDTO.Browser = (objResponse["device.browser"] != null && objResponse["device.browser"] != "" ? objResponse["device.browser"].ToString() : null);
                    payLogDTO.GatewayEntryPoint = (objResponse["gatewayEntryPoint"] != null && objResponse["gatewayEntryPoint"] != "" ? objResponse["gatewayEntryPoint"].ToString() : null);
                    payLogDTO.IpAddress = (objResponse["device.ipAddress"] != null && objResponse["device.ipAddress"] != "" ? objResponse["device.ipAddress"].ToString() : null);
                    payLogDTO.Merchant = (objResponse["merchant"] != null && objResponse["merchant"] != "" ? objResponse["merchant"].ToString() : null);
                    payLogDTO.OrderAmount = (objResponse["order.amount"] != null && objResponse["order.amount"] != "" ? Convert.ToDecimal(objResponse["order.amount"].ToString()) : 0);
                    payLogDTO.OrderCreationTime = (objResponse["order.creationTime"] != null && objResponse["order.creationTime"] != "" ? objResponse["order.creationTime"].ToString() : null);
                    payLogDTO.OrderCurrency = (objResponse["order.currency"] != null && objResponse["order.currency"] != "" ? objResponse["order.currency"].ToString() : null);
                    payLogDTO.OrderStatus = (objResponse["order.status"] != null && objResponse["order.status"] != "" ? objResponse["order.status"].ToString() : null);
                    payLogDTO.OrderTotalAuthorizedAmount = (objResponse["order.totalAuthorizedAmount"] != null && objResponse["order.totalAuthorizedAmount"] != "" ? Convert.ToDecimal(objResponse["order.totalAuthorizedAmount"].ToString()) : 0);
                    payLogDTO.OrderTotalCapturedAmount = (objResponse["order.totalCapturedAmount"] != null && objResponse["order.totalCapturedAmount"] != "" ? Convert.ToDecimal(objResponse["order.totalCapturedAmount"].ToString()) : 0);
                    payLogDTO.OrderTotalRefundedAmount = (objResponse["order.totalRefundedAmount"] != null && objResponse["order.totalRefundedAmount"] != "" ? Convert.ToDecimal(objResponse["order.totalRefundedAmount"].ToString()) : 0);
                    payLogDTO.ResponseAcquirerCode = (objResponse["response.acquirerCode"] != null && objResponse["response.acquirerCode"] != "" ? objResponse["response.acquirerCode"].ToString() : null);
                    payLogDTO.ResponseAcquirerMessage = (objResponse["response.acquirerMessage"] != null && objResponse["response.acquirerMessage"] != "" ? objResponse["response.acquirerMessage"].ToString() : null);
                    payLogDTO.ResponseCscAcquirerCode = (objResponse["response.cardSecurityCode.acquirerCode"] != null && objResponse["response.cardSecurityCode.acquirerCode"] != "" ? objResponse["response.cardSecurityCode.acquirerCode"].ToString() : null);
                    payLogDTO.ResponseCscGatewayCode = (objResponse["response.cardSecurityCode.gatewayCode"] != null && objResponse["response.cardSecurityCode.gatewayCode"] != "" ? objResponse["response.cardSecurityCode.gatewayCode"].ToString() : null);
                    payLogDTO.Result = (objResponse["result"] != null && objResponse["result"] != "" ? objResponse["result"].ToString() : null);
                    payLogDTO.RRGatewayCode = (objResponse["risk.response.gatewayCode"] != null && objResponse["risk.response.gatewayCode"] != "" ? objResponse["risk.response.gatewayCode"].ToString() : null);
                    payLogDTO.RrReviewDecision = (objResponse["risk.response.review.decision"] != null && objResponse["risk.response.review.decision"] != "" ? objResponse["risk.response.review.decision"].ToString() : null);
                    payLogDTO.SofPCardBrand = (objResponse["sourceOfFunds.provided.card.brand"] != null && objResponse["sourceOfFunds.provided.card.brand"] != "" ? objResponse["sourceOfFunds.provided.card.brand"].ToString() : null);
                    // Expiry month and year are parsed with int.Parse and default to 1 when
                    // missing. Non-numeric text throws, and the record is not saved.
                    payLogDTO.SofPCardExpiryMonth = (objResponse["sourceOfFunds.provided.card.expiry.month"] != null && objResponse["sourceOfFunds.provided.card.expiry.month"] != "" ? int.Parse(objResponse["sourceOfFunds.provided.card.expiry.month"].ToString()) : 1);
                    payLogDTO.SofPCardExpiryYear = (objResponse["sourceOfFunds.provided.card.expiry.year"] != null && objResponse["sourceOfFunds.provided.card.expiry.year"] != "" ? int.Parse(objResponse["sourceOfFunds.provided.card.expiry.year"].ToString()) : 1);
                    payLogDTO.SofPCardFundingMethod = (objResponse["sourceOfFunds.provided.card.fundingMethod"] != null && objResponse["sourceOfFunds.provided.card.fundingMethod"] != "" ? objResponse["sourceOfFunds.provided.card.fundingMethod"].ToString() : null);
                    payLogDTO.SofPCardIssuer = (objResponse["sourceOfFunds.provided.card.issuer"] != null && objResponse["sourceOfFunds.provided.card.issuer"] != "" ? objResponse["sourceOfFunds.provided.card.issuer"].ToString() : null);
                    payLogDTO.SofPCardNumber = (objResponse["sourceOfFunds.provided.card.number"] != null && objResponse["sourceOfFunds.provided.card.number"] != "" ? objResponse["sourceOfFunds.provided.card.number"].ToString() : null);
                    payLogDTO.SofPCardScheme = (objResponse["sourceOfFunds.provided.card.scheme"] != null && objResponse["sourceOfFunds.provided.card.scheme"] != "" ? objResponse["sourceOfFunds.provided.card.scheme"].ToString() : null);
                    payLogDTO.SofType = (objResponse["sourceOfFunds.type"] != null && objResponse["sourceOfFunds.type"] != "" ? objResponse["sourceOfFunds.type"].ToString() : null);
                    payLogDTO.TimeOfRecord = (objResponse["timeOfRecord"] != null && objResponse["timeOfRecord"] != "" ? objResponse["timeOfRecord"].ToString() : null);
                    payLogDTO.TransactionCurrency = (objResponse["transaction.currency"] != null && objResponse["transaction.currency"] != "" ? objResponse["transaction.currency"].ToString() : null);
                    payLogDTO.TransactionFrequency = (objResponse["transaction.frequency"] != null && objResponse["transaction.frequency"] != "" ? objResponse["transaction.frequency"].ToString() : null);
                    payLogDTO.TransactionSource = (objResponse["transaction.source"] != null && objResponse["transaction.source"] != "" ? objResponse["transaction.source"].ToString() : null);
                    payLogDTO.TransactionTerminal = (objResponse["transaction.terminal"] != null && objResponse["transaction.terminal"] != "" ? objResponse["transaction.terminal"].ToString() : null);
                    payLogDTO.TransactionType = (objResponse["transaction.type"] != null && objResponse["transaction.type"] != "" ? objResponse["transaction.type"].ToString() : null);
                    payLogDTO.TxnAcquirerBatch = (objResponse["transaction.acquirer.batch"] != null && objResponse["transaction.acquirer.batch"] != "" ? objResponse["transaction.acquirer.batch"].ToString() : null);
                    payLogDTO.TxnAcquirerDate = (objResponse["transaction.acquirer.date"] != null && objResponse["transaction.acquirer.date"] != "" ? objResponse["transaction.acquirer.date"].ToString() : null);
                    payLogDTO.TxnAcquirerId = (objResponse["transaction.acquirer.id"] != null && objResponse["transaction.acquirer.id"] != "" ? objResponse["transaction.acquirer.id"].ToString() : null);
                    payLogDTO.TxnAcquirerMerchantid = (objResponse["transaction.acquirer.merchantId"] != null && objResponse["transaction.acquirer.merchantId"] != "" ? objResponse["transaction.acquirer.merchantId"].ToString() : null);
                    payLogDTO.TxnAcquirerTransactionid = (objResponse["transaction.acquirer.transactionId"] != null && objResponse["transaction.acquirer.transactionId"] != "" ? objResponse["transaction.acquirer.transactionId"].ToString() : null);
                    payLogDTO.Version = (objResponse["version"] != null && objResponse["version"] != "" ? objResponse["version"].ToString() : null);
                    // When PayDetails exists, its first row supplies the order and transaction
                    // IDs, replacing any values taken from the response. It also supplies the
                    // customer, last-updated user and invoice number.
                    if (Session["PayDetails"] != null)
                    {
                        DataTable dt = (DataTable)Session["PayDetails"];
                        payLogDTO.OrderId = dt.Rows[0]["reference_number"].ToString();
                        payLogDTO.TransactionId = dt.Rows[0]["transaction_uuid"].ToString();
                        payLogDTO.CustomerID = dt.Rows[0]["CustomerID"].ToString();
                        payLogDTO.LastUpdatedUserId = dt.Rows[0]["CustomerID"].ToString();
                        payLogDTO.InvoiceNo = dt.Rows[0]["InvoiceNo"].ToString();
                    }

                    payLogDTO.LastUpdatedDate = DateTime.Now;
                    // Built from the raw expiry text rather than the parsed integers, so the
                    // receipt shows what the gateway sent. With month "07" and year "27" it reads
                    // "07-27".
                    cardValid = (objResponse["sourceOfFunds.provided.card.expiry.month"] != null && objResponse["sourceOfFunds.provided.card.expiry.month"] != "" ? objResponse["sourceOfFunds.provided.card.expiry.month"].ToString() : null) + "-" + (objResponse["sourceOfFunds.provided.card.expiry.year"] != null && objResponse["sourceOfFunds.provided.card.expiry.year"] != "" ? objResponse["sourceOfFunds.provided.card.expiry.year"].ToString() : null);
                    // The gateway code wins when its key is present. If that value is an empty
                    // string, ErrorCause becomes null, and error.cause is not consulted.
                    if (objResponse["response.gatewayCode"] != null)
                    {
                        payLogDTO.ErrorCause = (objResponse["response.gatewayCode"] != null && objResponse["response.gatewayCode"] != "" ? objResponse["response.gatewayCode"].ToString() : null);
                    }
                    else
                    {
                        payLogDTO.ErrorCause = (objResponse["error.cause"] != null && objResponse["error.cause"] != "" ? objResponse["error.cause"].ToString() : null);
                    }
                    payLogDTO.ErrorExplanation = (objResponse["error.explanation"] != null && objResponse["error.explanation"] != "" ? objResponse["error.explanation"].ToString() : null);

                    // The stored token is encrypted with CryptoEngine.Encrypt; a missing or empty
                    // token is stored as null.
                    payLogDTO.Token = (objResponse["sourceOfFunds.token"] != null && objResponse["sourceOfFunds.token"] != "" ? CryptoEngine.Encrypt(objResponse["sourceOfFunds.token"].ToString(), true) : null);
                    Logger.WriteLog("Gateway response encrypted token --> " + payLogDTO.Token);

                    // The web API result becomes the return value, which decides between the
                    // success receipt and the warning in BindResponse.
                    retVal = ConsumeWebAPI.PaymentGateway.AddPayment2(payLogDTO);

                    Logger.WriteLog("Method : InserTransactionDetails --> Inserted Payment Response details to the database. DB Response = " + retVal.ToString());
                }
                else
                {
                    Logger.WriteLog("Method : InserTransactionDetails --> Cyber source response value is null or Namevalue collection is empty");
                }
            }
            catch (FaultException ex)
            {
                Logger.WriteLog("Method : InserTransactionDetails --> Fault Exception Details: " + ex.ToString());
                retVal = false;
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Method : InserTransactionDetails --> Exception Details: " + ex.ToString());
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Set datasored for Report
        /// </summary>
        private void SetPrint()
        {
            try
            {
                // Builds a one-row receipt table only for a result of "SUCCESS". Any exception is
                // logged and discarded, which leaves Session["Receipt"] null as BindResponse set
                // it.
                if (payLogDTO.Result.ToUpper() == "SUCCESS")
                {
                    // Every column is typed as string, so values are formatted before they go in.
                    DataTable dataset = new DataTable();
                    dataset.TableName = "PaymentReceipt";
                    dataset.Columns.Add(new DataColumn("Date", typeof(string)));
                    dataset.Columns.Add(new DataColumn("OrderNumber", typeof(string)));
                    dataset.Columns.Add(new DataColumn("CustomerNumber", typeof(string)));
                    dataset.Columns.Add(new DataColumn("FirstName", typeof(string)));
                    dataset.Columns.Add(new DataColumn("LastName", typeof(string)));
                    dataset.Columns.Add(new DataColumn("Address1", typeof(string)));
                    dataset.Columns.Add(new DataColumn("State", typeof(string)));
                    dataset.Columns.Add(new DataColumn("PostalCode", typeof(string)));
                    dataset.Columns.Add(new DataColumn("City", typeof(string)));
                    dataset.Columns.Add(new DataColumn("Country", typeof(string)));
                    dataset.Columns.Add(new DataColumn("Email", typeof(string)));
                    dataset.Columns.Add(new DataColumn("Amount", typeof(string)));
                    dataset.Columns.Add(new DataColumn("CardType", typeof(string)));
                    dataset.Columns.Add(new DataColumn("CardNumber", typeof(string)));
                    dataset.Columns.Add(new DataColumn("CardValidity", typeof(string)));
                    dataset.Columns.Add(new DataColumn("AuthCode", typeof(string)));
                    dataset.Columns.Add(new DataColumn("InvoiceNo", typeof(string)));
                    dataset.Columns.Add(new DataColumn("DeclarationNumber", typeof(string)));
                    dataset.Columns.Add(new DataColumn("Importer", typeof(string)));
                    dataset.Columns.Add(new DataColumn("WaybillNo", typeof(string)));
                    DataRow row = dataset.NewRow();
                    // The format gives a 12-hour clock with an AM/PM marker: a time of 14:05 shows
                    // as "02:05 PM".
                    row["Date"] = payLogDTO.PaymentDate.ToString("dd/MM/yyyy hh:mm tt");
                    row["OrderNumber"] = payLogDTO.OrderId;
                    // The customer, invoice and shipment columns come from the first PayDetails
                    // row. Without that session entry they stay unset in the row.
                    if (Session["PayDetails"] != null)
                    {
                        DataTable dt = (DataTable)Session["PayDetails"];
                        row["Email"] = dt.Rows[0]["Email"].ToString();
                        row["CustomerNumber"] = dt.Rows[0]["CustomerReference"].ToString();
                        row["FirstName"] = dt.Rows[0]["RequestorName"].ToString();
                        row["InvoiceNo"] = dt.Rows[0]["InvoiceNo"].ToString();
                        row["DeclarationNumber"] = dt.Rows[0]["DeclarationNumber"].ToString();
                        row["Importer"] = dt.Rows[0]["Importer"].ToString();
                        row["WaybillNo"] = dt.Rows[0]["WaybillNo"].ToString();

                    }

                    row["Amount"] = payLogDTO.OrderAmount.ToString();
                    row["CardType"] = payLogDTO.SofPCardBrand;
                    // Keeps the last four characters and pads on the left with '*' back to the
                    // original length, so a 16-character number shows as twelve asterisks and then
                    // its last four. A value shorter than four characters, or a null one, throws,
                    // and the receipt is not stored.
                    row["CardNumber"] = payLogDTO.SofPCardNumber.Substring(payLogDTO.SofPCardNumber.Length - 4).PadLeft(payLogDTO.SofPCardNumber.Length, '*');
                    row["CardValidity"] = cardValid;
                    row["AuthCode"] = payLogDTO.TransactionAuthorizationCode;
                    dataset.Rows.Add(row);

                    // The finished table is kept in session under "Receipt"; BindResponse then
                    // makes pnlReceiptCard visible.
                    Session["Receipt"] = dataset;
                    Logger.WriteLog("Method : SetPrint --> Data source set for report");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Method : SetPrint-->" + ex.ToString());
            }
        }

    }
}
