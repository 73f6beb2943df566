/*
 * Starts a WCF web host for Service1 at the BaseAddress setting and keeps the process alive.
 */
using System;
using System.Configuration;
using System.ServiceModel.Web;
using System.Threading;

namespace TalraFen
{
    // Self-host in IIS's place: serves Service1 at the base address from App.config.
    public class Program
    {
        public static void Main()
        {
            Start();
            Console.WriteLine("Service1 listening at " + ConfigurationManager.AppSettings["BaseAddress"]);
            // Open does not block, so the main thread sleeps forever to keep the process running.
            Thread.Sleep(Timeout.Infinite);
        }

        public static WebServiceHost Start()
        {
            WebServiceHost host = new WebServiceHost(typeof(Service1), new Uri(ConfigurationManager.AppSettings["BaseAddress"]));
            host.Open();
            return host;
        }
    }
}
