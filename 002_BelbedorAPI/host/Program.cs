using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Belbedor.API.Server;
using Belbedor.API.Services;

namespace Belbedor.API.Host
{
    /// <summary>
    /// The self-hosted API server: loads the server configuration file named on the command line,
    /// opens a service host for each API service and runs until stopped (Ctrl+C or end of input).
    /// </summary>
    internal static class Program
    {
        private const int MinimumPoolThreads = 200;

        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Belbedor.API.Host.exe <APIServerConfig.xml>");
                return 2;
            }

            // Mono's WCF keeps pool threads waiting in each host's listeners; with the pool's
            // default minimum, the requests of two dozen hosts wait for threads that come slowly.
            ThreadPool.SetMinThreads(MinimumPoolThreads, MinimumPoolThreads);

            ServerApplicationContext context = ServerApplicationContext.Load(args[0]);
            var hosts = new List<ServiceHost>();
            foreach (Type serviceType in typeof(ServiceBase).Assembly.GetTypes().Where(t => t.IsDefined(typeof(APIServiceAttribute), false)))
            {
                var host = new APIServiceHost(context.GetServiceInstance(serviceType), context.Configuration);
                host.Open();
                hosts.Add(host);
                foreach (ServiceEndpoint endpoint in host.Description.Endpoints)
                {
                    Console.WriteLine("{0} {1}", endpoint.Binding.Name, endpoint.ListenUri);
                }
            }
            Console.WriteLine("Listening. Press Ctrl+C to stop.");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
            stop.WaitOne();

            foreach (ServiceHost host in hosts)
            {
                host.Close();
            }
            return 0;
        }
    }
}
