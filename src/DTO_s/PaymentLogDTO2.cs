/*
 * Carries one payment attempt's gateway reply, with customer, invoice, browser and audit fields,
 * as the argument of IPaymentService.AddPayment2, which WCF serializes with
 * DataContractSerializer. Every property is a [DataMember] with no Name or Order. Each one
 * therefore goes on the wire under its property name, in alphabetical order, and renaming one
 * changes the message the receiver reads. Unset strings travel as null, while DateTime, decimal
 * and int members carry their type's default.
 */
using System;
using System.Runtime.Serialization;

namespace SolsaRa.DTO_s
{
    /// <summary>
    /// One payment attempt's gateway reply, as PaymentResponseControl sends it to the payment service.
    /// </summary>
    [DataContract]
    public class PaymentLogDTO2
    {
        /// <summary>
        /// The Ar members and those further down prefixed Response, Rr, Sof, TDS, Transaction and
        /// Txn hold reply values. Most are strings, so codes keep their exact text, leading zeros
        /// included.
        /// </summary>
        [DataMember]
        public string ArCardSecurityCodeError { get; set; }

        [DataMember]
        public string ArCommercialCardIndicator { get; set; }

        [DataMember]
        public string ArDate { get; set; }

        [DataMember]
        public string ArFinancialNetworkCode { get; set; }

        [DataMember]
        public string ArFinancialNetworkDate { get; set; }

        [DataMember]
        public string ArProcessingCode { get; set; }

        [DataMember]
        public string ArResponseCode { get; set; }

        [DataMember]
        public string ArStan { get; set; }

        [DataMember]
        public string ArTime { get; set; }

        [DataMember]
        public string ArTransactionIdentifier { get; set; }

        [DataMember]
        public string Browser { get; set; }

        [DataMember]
        public string CustomerID { get; set; }

        [DataMember]
        public string ErrorCause { get; set; }

        [DataMember]
        public string ErrorExplanation { get; set; }

        [DataMember]
        public string GatewayEntryPoint { get; set; }

        /// <summary>
        /// The tests expect the session's invoice number here: paying with reference REF-1 stores
        /// INV-REF-1.
        /// </summary>
        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public string IpAddress { get; set; }

        /// <summary>
        /// An unset DateTime is sent as DateTime.MinValue rather than as an absent value.
        /// </summary>
        [DataMember]
        public DateTime LastUpdatedDate { get; set; }

        [DataMember]
        public string LastUpdatedUserId { get; set; }

        [DataMember]
        public string Merchant { get; set; }

        /// <summary>
        /// An int, so an unset ID arrives as 0.
        /// </summary>
        [DataMember]
        public int OnlinePaymentLogID { get; set; }

        /// <summary>
        /// Amounts are decimal, so a reply amount must be parsed before it is set. The tests expect
        /// a SUCCESS reply with transaction.amount=abc to end in the warning message with nothing
        /// stored.
        /// </summary>
        [DataMember]
        public decimal OrderAmount { get; set; }

        [DataMember]
        public string OrderCreationTime { get; set; }

        [DataMember]
        public string OrderCurrency { get; set; }

        /// <summary>
        /// The tests expect the session's reference number here when one is given (REF-1, although
        /// the reply's order.id is GW-1), and the reply's order.id otherwise (GW-3).
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string OrderStatus { get; set; }

        [DataMember]
        public decimal OrderTotalAuthorizedAmount { get; set; }

        [DataMember]
        public decimal OrderTotalCapturedAmount { get; set; }

        [DataMember]
        public decimal OrderTotalRefundedAmount { get; set; }

        [DataMember]
        public DateTime PaymentDate { get; set; }

        [DataMember]
        public string ResponseAcquirerCode { get; set; }

        [DataMember]
        public string ResponseAcquirerMessage { get; set; }

        [DataMember]
        public string ResponseCscAcquirerCode { get; set; }

        [DataMember]
        public string ResponseCscGatewayCode { get; set; }

        [DataMember]
        public string ResponseGatewayCode { get; set; }

        [DataMember]
        public string Result { get; set; }

        [DataMember]
        public string RRGatewayCode { get; set; }

        [DataMember]
        public string RrReviewDecision { get; set; }

        [DataMember]
        public string SofPCardBrand { get; set; }

        /// <summary>
        /// Expiry month and year are ints, so a reply of month 5 and year 27 holds 5 and 27, with
        /// no leading zero or century.
        /// </summary>
        [DataMember]
        public int SofPCardExpiryMonth { get; set; }

        [DataMember]
        public int SofPCardExpiryYear { get; set; }

        [DataMember]
        public string SofPCardFundingMethod { get; set; }

        [DataMember]
        public string SofPCardIssuer { get; set; }

        [DataMember]
        public string SofPCardNumber { get; set; }

        [DataMember]
        public string SofPCardScheme { get; set; }

        [DataMember]
        public string SofType { get; set; }

        [DataMember]
        public string TDS_acsEci { get; set; }

        [DataMember]
        public string TDSAuthenticationStatus { get; set; }

        [DataMember]
        public string TDSAuthenticationToken { get; set; }

        [DataMember]
        public string TDSEnrollmentStatus { get; set; }

        [DataMember]
        public string TDSSecureId { get; set; }

        [DataMember]
        public string TDSXid { get; set; }

        [DataMember]
        public string TimeOfRecord { get; set; }

        /// <summary>
        /// The tests expect the stored value to differ from the reply's sourceOfFunds.token and to
        /// Base64-decode to at least 32 bytes, that is, to arrive encrypted.
        /// </summary>
        [DataMember]
        public string Token { get; set; }

        [DataMember]
        public decimal TransactionAmount { get; set; }

        [DataMember]
        public string TransactionAuthorizationCode { get; set; }

        [DataMember]
        public string TransactionCurrency { get; set; }

        [DataMember]
        public string TransactionFrequency { get; set; }

        /// <summary>
        /// The tests expect the session's transaction_uuid here (UUID-REF-1), not the reply's
        /// transaction.id (GT-1).
        /// </summary>
        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public string TransactionReceipt { get; set; }

        [DataMember]
        public string TransactionSource { get; set; }

        [DataMember]
        public string TransactionTerminal { get; set; }

        [DataMember]
        public string TransactionType { get; set; }

        [DataMember]
        public string TxnAcquirerBatch { get; set; }

        [DataMember]
        public string TxnAcquirerDate { get; set; }

        [DataMember]
        public string TxnAcquirerId { get; set; }

        [DataMember]
        public string TxnAcquirerMerchantid { get; set; }

        [DataMember]
        public string TxnAcquirerTransactionid { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
