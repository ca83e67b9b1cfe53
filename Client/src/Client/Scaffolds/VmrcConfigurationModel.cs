using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// Wraps a VmrcConfiguration (the VMware remote console add-on's settings) for Cocoa bindings; every setter
    /// writes straight into it. The keys are those VMwareVmrcSettingsViewController binds and observes.
    /// </summary>
    public class VmrcConfigurationModel : NSObject
    {
        public VmrcConfigurationModel(VmrcConfiguration configuration)
        {
            Configuration = configuration;
        }

        public VmrcConfiguration Configuration { get; }

        [Export("Hostname")]
        public string Hostname
        {
            get => Configuration.Hostname;
            set
            {
                WillChangeValue("Hostname");
                Configuration.Hostname = value;
                DidChangeValue("Hostname");
            }
        }

        [Export("Password")]
        public string Password
        {
            get => Configuration.Password;
            set
            {
                WillChangeValue("Password");
                Configuration.Password = value;
                DidChangeValue("Password");
            }
        }

        [Export("PromptForVMName")]
        public bool PromptForVMName
        {
            get => Configuration.PromptForVMName;
            set
            {
                WillChangeValue("PromptForVMName");
                Configuration.PromptForVMName = value;
                DidChangeValue("PromptForVMName");
            }
        }

        [Export("VMid")]
        public string VMid
        {
            get => Configuration.VMid;
            set
            {
                WillChangeValue("VMid");
                Configuration.VMid = value;
                DidChangeValue("VMid");
            }
        }

        [Export("VMName")]
        public string VMName
        {
            get => Configuration.VMName;
            set
            {
                WillChangeValue("VMName");
                Configuration.VMName = value;
                DidChangeValue("VMName");
            }
        }

        [Export("VMWareConsole")]
        public VMWareConsoleType VMWareConsole
        {
            get => Configuration.VMWareConsole;
            set
            {
                WillChangeValue("VMWareConsole");
                Configuration.VMWareConsole = value;
                DidChangeValue("VMWareConsole");
            }
        }

        /// <summary>The wrapped configuration's XML, as the add-on's properties store it.</summary>
        public string ToXml() => Configuration.ToXml();
    }
}
