/*
 * Entry point that hands one Service instance to the Windows service control manager.
 */
using System.ServiceProcess;

namespace TechTalk.SpecRun.Server.Service
{
    class Program
    {
        static void Main(string[] args)
        {
            ServiceBase.Run(new Service());
        }
    }
}
