/*
 * Hosts ServiceAPI5net over WCF web HTTP at the address in the first argument, or else the
 * BaseAddress app setting, and parks the main thread forever so the host keeps running.
 */
using System;
using System.Configuration;
using System.ServiceModel.Web;
using System.Threading;

namespace API5net
{
    // Self-host of ServiceAPI5net (the IIS application ServiceAPI5net.svc elsewhere)
    public static class Program
    {
        public static void Main(string[] args)
        {
            string baseAddress = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["BaseAddress"];
            var host = new WebServiceHost(typeof(ServiceAPI5net), new Uri(baseAddress));
            host.Open();
            Console.WriteLine("API5net listening on " + baseAddress);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
