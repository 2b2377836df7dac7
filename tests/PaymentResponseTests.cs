/*
 * Drives the running site over HTTP. Each attempt posts a gateway reply and session fields to
 * PaymentGatewayReturn.aspx, follows the redirect to PaymentResponse.aspx, and reads the page's
 * message box. Before each step a test records the lengths of the log file and the payment record
 * file, then reads only the text appended since, so earlier runs and other tests' records don't
 * interfere. A second request in the same session checks that messages, receipts and saves happen
 * once per attempt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace SolsaRa.Tests
{
    /// <summary>
    /// Each test is a new browser, so a new session, on the site that ./run-tests started. The gateway return
    /// stand-in leaves in the session what the payment step would; the page, the log and the payment service
    /// stand-in's file are read as a user would.
    /// </summary>
    public class PaymentResponseTests
    {
        /// <summary>
        /// Expected values are in the "kind: text" form that Message builds from a message box's id
        /// suffix and decoded text.
        /// </summary>
        const string SystemError = "error: The payment could not be completed due to a system error. Please try again later or contact customer care.";
        const string Success = "success: Thank you, your payment was successful";
        /// <summary>
        /// Walks up from the test binaries to the folder holding the file named start, so these
        /// paths don't depend on the build output location.
        /// </summary>
        static readonly string Root = FindRoot(AppContext.BaseDirectory);
        static readonly string LogFile = Path.Combine(Root, "src", "App_Data", "PaymentResponse.log");
        static readonly string StoreFile = Path.Combine(Root, "run", "payments.txt");

        /// <summary>
        /// The cookie container keeps the session cookie between requests. xUnit builds a new class
        /// instance per test, so each test starts a fresh session.
        /// </summary>
        readonly HttpClient browser = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
        {
            BaseAddress = new Uri("http://127.0.0.1:8080/")
        };

        [Fact]
        public async Task FirstVisitShowsTheSystemErrorOnceAndARefreshDoesNothing()
        {
            // Log text written before this offset belongs to earlier requests and is skipped by
            // Since.
            long log = Length(LogFile);
            string page = await browser.GetStringAsync("PaymentResponse.aspx");
            Assert.Equal(SystemError, Message(page));
            Assert.Contains("========== Pre-Payment / System Error ==========", Since(LogFile, log));
            Assert.Contains("SystemErrorMessage: (none)", Since(LogFile, log));

            log = Length(LogFile);
            // A refresh in the same session shows no message and logs no BindResponse, so the
            // first view consumed what the session held.
            page = await browser.GetStringAsync("PaymentResponse.aspx");
            Assert.Null(Message(page));
            Assert.DoesNotContain("BindResponse", Since(LogFile, log));
        }

        [Fact]
        public async Task SuccessIsSavedWithTheEncryptedTokenAndShowsTheReceiptOnce()
        {
            long stored = Length(StoreFile);
            string page = await Pay("result=SUCCESS&order.id=GW-1&transaction.id=GT-1&transaction.amount=100.00&order.amount=100.00"
                + "&sourceOfFunds.provided.card.number=4111111111111111&sourceOfFunds.provided.card.brand=VISA"
                + "&sourceOfFunds.provided.card.expiry.month=5&sourceOfFunds.provided.card.expiry.year=27"
                + "&transaction.authorizationCode=AUTH42&sourceOfFunds.token=tok-4111", true, "REF-1");
            Assert.Equal(Success, Message(page));
            // The receipt's date must look like 05/03/2024 09:07 PM, with a two-digit month, day,
            // hour and minute and a four-digit year.
            Assert.Matches(@"<td>\d\d/\d\d/\d{4} \d\d:\d\d [AP]M</td>", page);
            // Each value must appear as a whole table cell. The requestor name's ampersand must be
            // HTML-encoded, and the card number must show only its last four digits.
            foreach (string value in new[] { "REF-1", "CR-REF-1", "Ann &amp; Lee", "ann@example.com", "INV-REF-1", "DEC-REF-1",
                "Importer REF-1", "WB-REF-1", "100.00", "VISA", "************1111", "5-27", "AUTH42" })
                Assert.Contains("<td>" + value + "</td>", page);

            string saved = Since(StoreFile, stored);
            // The trailing newline ends the match at the value, so a longer value such as REF-10
            // wouldn't pass.
            Assert.Contains("OrderId: REF-1\n", saved);
            Assert.Contains("TransactionId: UUID-REF-1\n", saved);
            Assert.Contains("InvoiceNo: INV-REF-1\n", saved);
            // The stored token is captured up to the first whitespace. It must not be the reply's
            // token, and it must decode from Base64 to at least 32 bytes.
            string token = Regex.Match(saved, @"Token: (\S+)").Groups[1].Value;
            Assert.NotEqual("tok-4111", token);
            Assert.True(Convert.FromBase64String(token).Length >= 32);

            stored = Length(StoreFile);
            // Refreshing after success shows neither the message nor the receipt (no CardNumber
            // row) and leaves the record file unchanged.
            page = await browser.GetStringAsync("PaymentResponse.aspx");
            Assert.Null(Message(page));
            Assert.DoesNotContain("CardNumber", page);
            Assert.Equal(stored, Length(StoreFile));
        }

        [Fact]
        public async Task SuccessWhoseSaveFailsShowsTheWarningWithoutReceipt()
        {
            long stored = Length(StoreFile);
            // A non-numeric amount makes saving fail, so the user gets the warning instead of
            // success, with no receipt and no record.
            string page = await Pay("result=SUCCESS&transaction.amount=abc&sourceOfFunds.provided.card.number=4111111111111111", true, "REF-2");
            Assert.Equal("warning: Your payment was captured successfully, and will be credited to your Wallet balance within the coming 24 hours", Message(page));
            Assert.DoesNotContain("CardNumber", page);
            Assert.Equal(stored, Length(StoreFile));
        }

        [Fact]
        public async Task FailedPaymentIsLoggedSavedAndExplained()
        {
            long log = Length(LogFile), stored = Length(StoreFile);
            // With no PayDetails, both the shown reference and the stored OrderId fall back to the
            // reply's order.id, GW-3.
            string page = await Pay("result=FAILURE&order.id=GW-3&response.gatewayCode=DECLINED&response.acquirerMessage=Do not honour", true, null);
            Assert.Equal("error: Your payment was declined by the issuing bank. Do not honour. (Reference: GW-3)", Message(page));
            Assert.Contains("========== Payment Failure Details ==========", Since(LogFile, log));
            string saved = Since(StoreFile, stored);
            Assert.Contains("Result: FAILURE\n", saved);
            Assert.Contains("OrderId: GW-3\n", saved);
        }

        [Fact]
        public async Task SystemErrorMessageIsShownForItsAttemptOnly()
        {
            // The posted SystemErrorMessage replaces the generic text for this attempt only; the
            // next post without it gets SystemError again.
            string page = await Post(new Dictionary<string, string> { ["SystemErrorMessage"] = "The card session expired." });
            Assert.Equal("error: The payment could not be completed. The card session expired.", Message(page));

            page = await Post(new Dictionary<string, string>());
            Assert.Equal(SystemError, Message(page));
        }

        [Fact]
        public async Task RiskRejectionWinsAndNamesItsRejectingRulesWithThePayDetailsReference()
        {
            // The risk rejection wins over the DECLINED gateway code. Its reason lists rule a
            // (REJECT) and rule b (no outcome) but not rule c (ACCEPT). The reference comes from
            // PayDetails even though this session didn't pay.
            string page = await Pay("result=FAILURE&response.gatewayCode=DECLINED&risk.response.gatewayCode=RISK_REJECTED"
                + "&risk.response.rules.a.description=Too many attempts&risk.response.rules.a.outcome=REJECT"
                + "&risk.response.rules.b.description=Card country"
                + "&risk.response.rules.c.description=Amount limit&risk.response.rules.c.outcome=ACCEPT", false, "REF-4");
            Assert.Equal("error: Your payment was blocked by the bank's risk system. Reason: Too many attempts; Card country. (Reference: REF-4)", Message(page));
        }

        [Fact]
        public async Task SuccessShowsItsMessageWithoutSaveOrReceiptWhenThereIsNothingToKeep()
        {
            long stored = Length(StoreFile);
            // Without PAY, the success message shows but nothing is saved and no receipt appears.
            string page = await Pay("result=SUCCESS&transaction.amount=5.00&sourceOfFunds.provided.card.number=4111111111111111", false, "REF-5");
            Assert.Equal(Success, Message(page));
            Assert.DoesNotContain("CardNumber", page);
            Assert.Equal(stored, Length(StoreFile));

            // With PAY but a three-digit card number, the record is saved, yet the receipt still
            // doesn't appear.
            page = await Pay("result=SUCCESS&transaction.amount=5.00&sourceOfFunds.provided.card.number=411", true, "REF-6");
            Assert.Equal(Success, Message(page));
            Assert.DoesNotContain("CardNumber", page);
            Assert.Contains("OrderId: REF-6\n", Since(StoreFile, stored));
        }

        /// <summary>
        /// A payment attempt: the gateway's reply, PAY when this session paid, and PayDetails for the reference when given.
        /// </summary>
        Task<string> Pay(string reply, bool pay, string reference)
        {
            var form = new Dictionary<string, string> { ["reply"] = reply };
            // Omitting PAY leaves the session marked as not having paid.
            if (pay)
                form["PAY"] = "1";
            if (reference != null)
            {
                // These fields stand for PayDetails. Each value derives from the reference, so
                // assertions can tell attempts apart, for example CR-REF-1 and WB-REF-1.
                form["reference_number"] = reference;
                form["transaction_uuid"] = "UUID-" + reference;
                form["CustomerID"] = "C-" + reference;
                form["InvoiceNo"] = "INV-" + reference;
                form["Email"] = "ann@example.com";
                form["CustomerReference"] = "CR-" + reference;
                form["RequestorName"] = "Ann & Lee";
                form["DeclarationNumber"] = "DEC-" + reference;
                form["Importer"] = "Importer " + reference;
                form["WaybillNo"] = "WB-" + reference;
            }
            return Post(form);
        }

        async Task<string> Post(Dictionary<string, string> form)
        {
            // HttpClient follows redirects by default, so the response is the page reached after
            // the gateway return redirect.
            HttpResponseMessage response = await browser.PostAsync("PaymentGatewayReturn.aspx", new FormUrlEncodedContent(form));
            Assert.Equal("/PaymentResponse.aspx", response.RequestMessage.RequestUri.AbsolutePath);
            return await response.Content.ReadAsStringAsync();
        }

        static string Message(string page)
        {
            // Takes the first message box and its text up to the next tag, then decodes the
            // HtmlEncode applied when the box was written. Returns null when the page has no box.
            Match box = Regex.Match(page, "<div id=\"message-(\\w+)\"[^>]*>([^<]*)</div>");
            return box.Success ? box.Groups[1].Value + ": " + WebUtility.HtmlDecode(box.Groups[2].Value) : null;
        }

        static long Length(string file)
        {
            // A missing file counts as length 0, so a test can start before the file has been
            // written.
            return File.Exists(file) ? new FileInfo(file).Length : 0;
        }

        static string Since(string file, long length)
        {
            // FileShare.ReadWrite lets this read while the site or the payment service holds the
            // file open. FileMode.Open requires the file to exist by now.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(length, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        static string FindRoot(string folder)
        {
            // At a drive root, GetDirectoryName returns null and Path.Combine throws, so a missing
            // start file fails the type's static setup.
            return File.Exists(Path.Combine(folder, "start")) ? folder : FindRoot(Path.GetDirectoryName(folder));
        }
    }
}
