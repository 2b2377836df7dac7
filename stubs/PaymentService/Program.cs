// Stand-in for the back-end payment service (a WCF service over the maker's database), which can't be had here.
// Hosts the site's own contract at the address of the client endpoint in the Web.config given as the first
// argument; AddPayment2 appends every field of the payment log it receives to the file given as the second.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using SolsaRa;
using SolsaRa.DTO_s;

namespace PaymentService
{
    public class PaymentService : IPaymentService
    {
        public static string StoreFile;
        private static readonly object fileLock = new object();

        public bool AddPayment2(PaymentLogDTO2 paymentLog)
        {
            StringBuilder record = new StringBuilder("---- AddPayment2 " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);
            foreach (var property in typeof(PaymentLogDTO2).GetProperties().OrderBy(p => p.Name))
                record.Append(property.Name).Append(": ").Append(property.GetValue(paymentLog)).Append(Environment.NewLine);
            lock (fileLock)
            {
                File.AppendAllText(StoreFile, record.ToString());
            }
            return true;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = XDocument.Load(args[0]).Descendants("endpoint").First(e => (string)e.Attribute("name") == "PaymentService").Attribute("address").Value;
            PaymentService.StoreFile = args[1];
            using (ServiceHost host = new ServiceHost(typeof(PaymentService)))
            {
                host.AddServiceEndpoint(typeof(IPaymentService), new BasicHttpBinding(), address);
                host.Open();
                Console.WriteLine("Payment service stand-in on " + address + ", storing into " + args[1]);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
