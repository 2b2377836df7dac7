using System.ServiceModel;
using SolsaRa.DTO_s;

namespace SolsaRa
{
    /// <summary>
    /// The back-end payment service's contract.
    /// </summary>
    [ServiceContract]
    public interface IPaymentService
    {
        [OperationContract]
        bool AddPayment2(PaymentLogDTO2 paymentLog);
    }

    /// <summary>
    /// Clients of the back-end services, each on the endpoint of Web.config's system.serviceModel/client with its name.
    /// </summary>
    public static class ConsumeWebAPI
    {
        private static readonly ChannelFactory<IPaymentService> paymentFactory = new ChannelFactory<IPaymentService>("PaymentService");

        public static IPaymentService PaymentGateway
        {
            get { return paymentFactory.CreateChannel(); }
        }
    }
}
