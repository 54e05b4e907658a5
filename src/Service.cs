/*
 * Windows service that runs a ServerHost on a fixed local HTTP address. OnStart calls OnStop
 * first, so a host left over from an earlier start is closed and disposed before a new one is
 * created.
 */
using System.ComponentModel;
using System.ServiceProcess;

namespace TechTalk.SpecRun.Server.Service
{
    class Service : ServiceBase
    {
        public const string ShortName = "SpecRun";
        public const string LongName = "TechTalk SpecRun";
        public const string Description = "SpecRun statistics host and adaptive test run service";

        private ServerHost host;
        private IContainer components;

        public Service()
        {
            InitializeComponent();
            CanStop = true;
            // This is set after InitializeComponent, which assigns a different name, so ShortName
            // wins and matches the name the installer registers.
            ServiceName = ShortName;
        }

        protected override void OnStart(string[] args)
        {
            OnStop();
            host = new ServerHost("http://localhost:6365");
        }

        protected override void OnStop()
        {
            if (host != null)
            {
                host.Close();
                host.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service";
        }
    }
}
