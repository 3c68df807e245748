// Stand-in for the example service, a server outside this repo: hosts Service1 at the address
// that ExampleUsage configures, until the process is stopped.
using System;
using System.ServiceModel;
using System.Threading;
using ServiceExample.Contracts;

namespace ServiceExample
{
    class Program
    {
        static void Main(string[] args)
        {
            var address = "http://localhost:8733/Design_Time_Addresses/ServiceExample/Service1/";
            var host = new ServiceHost(typeof(Service1));
            host.AddServiceEndpoint(typeof(IService1), new BasicHttpBinding(), address);
            host.Open();
            Console.WriteLine("Listening at " + address);
            // Stdin is not read, so the service can run in the background.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
