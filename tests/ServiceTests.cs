/*
 * Tests the service's installer settings, and that a started service serves the outcome history on
 * localhost:6365, rejects a malformed batch whole, orders tests by it and stops answering once
 * stopped.
 */
using System.Linq;
using System.Net;
using System.ServiceProcess;
using Xunit;

namespace TechTalk.SpecRun.Server.Service.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void InstallerRegistersAnAutomaticServiceUnderNetworkService()
        {
            Installer installer = new Installer();
            ServiceInstaller service = installer.Installers.OfType<ServiceInstaller>().Single();
            Assert.Equal(Service.ShortName, service.ServiceName);
            Assert.Equal(ServiceStartMode.Automatic, service.StartType);
            Assert.Equal(ServiceAccount.NetworkService, installer.Installers.OfType<ServiceProcessInstaller>().Single().Account);
        }

        [Fact]
        public void StartedServiceKeepsOutcomesAndOrdersTestsUntilStopped()
        {
            StartedService service = new StartedService();
            // Twice, as a restart does.
            service.StartAsHost();
            service.StartAsHost();
            WebClient client = new WebClient { BaseAddress = "http://localhost:6365/" };
            client.UploadString("publish", "Login,Failed\nLogin,Succeeded\nSearch,Succeeded\nSearch,Failed\n");
            // "Passed" is not an accepted outcome, so this whole batch, its valid first line
            // included, leaves the history unchanged.
            Assert.Contains("(400)", Assert.Throws<WebException>(() => client.UploadString("publish", "Login,Failed\nLogin,Passed")).Message);

            Assert.Equal("Login,Failed Succeeded\nSearch,Succeeded Failed\n", client.DownloadString("statistics"));
            // Login last succeeded and goes last, while New has no history and Search last failed,
            // so both keep their posted order.
            Assert.Equal("New\nSearch\nLogin\n", client.UploadString("adaptive", "Login\nNew\nSearch"));
            service.Stop();
            // After Stop, nothing answers on the port.
            Assert.Throws<WebException>(() => client.DownloadString("statistics"));
        }

        /// <summary>
        /// Reaches OnStart through a subclass so the service starts without a service controller.
        /// </summary>
        private class StartedService : Service
        {
            public void StartAsHost()
            {
                OnStart(new string[0]);
            }
        }
    }
}
