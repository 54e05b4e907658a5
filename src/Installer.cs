/*
 * Registers the Windows service with the install tool, which finds this class through the
 * RunInstaller attribute. The constructor adds a service installer named and described from the
 * constants on Service, set to start automatically, and a process installer that runs the service
 * under the NetworkService account.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace TechTalk.SpecRun.Server.Service
{
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        private IContainer components;

        public Installer()
        {
            InitializeComponent();

            ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller
            {
                Account = ServiceAccount.NetworkService
            };

            ServiceInstaller serviceInstaller = new ServiceInstaller
            {
                ServiceName = Service.ShortName,
                DisplayName = Service.LongName,
                Description = Service.Description,
                StartType = ServiceStartMode.Automatic
            };

            Installers.Add(serviceInstaller);
            Installers.Add(serviceProcessInstaller);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container exists only once InitializeComponent has run, so the null
            // check guards any path where it was never created.
            if (disposing && components != null) 
                components.Dispose();
           
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
