/*
 * Supplies optional session add-ons with icons drawn from the Session palette and a default
 * installation-path name match. Their connectors get shared helpers that launch an external
 * program and wrap the started process in an ExternalConnectionAddOnResult.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using System.Diagnostics;

namespace RemoteDesktopManager.AddOn
{
    public abstract class BaseSessionAddOnOptional : BaseSessionAddOn, IAddOnOptionalInfo
    {
        //Indicate that this BaseSessionAddonOptional is an integrated to RDM product
        public bool IsIntegratedAddOn { get; set; }

        /// <summary>
        /// Both sizes are looked up from the same SvgName with the Session palette type, so
        /// changing SvgName changes both icons.
        /// </summary>
        public override Image LargeImage => ImageResources.GetSvgLargeImage(SvgName, ImagePaletteType.Session);
        public override Image SmallImage => ImageResources.GetSvgSmallImage(SvgName, ImagePaletteType.Session);

        /// <summary>
        /// By default this is an exact, case-sensitive comparison with Name; it is virtual so a
        /// subclass can replace the test.
        /// </summary>
        public virtual bool IsApplicationInstallationPath(string name) => Name == name;
    }

    public abstract class BaseSessionAddOnOptionalConnector : BaseSessionAddOnConnector
    {
        /// <summary>
        /// This overload passes an empty argument string, the path-and-argument overload forwards
        /// both values to ProcessManager.Start, and the ProcessStartInfo overload calls
        /// Process.Start directly.
        /// </summary>
        protected static ExternalConnectionAddOnResult Start(string cmd) => new ExternalConnectionAddOnResult(ProcessManager.Start(cmd, "", exit: true));
        protected static ExternalConnectionAddOnResult Start(ProcessStartInfo processStartInfo) => new ExternalConnectionAddOnResult(Process.Start(processStartInfo));
        protected static ExternalConnectionAddOnResult Start(string installationPath, string argument) => new ExternalConnectionAddOnResult(ProcessManager.Start(installationPath, argument, exit: true));
    }
}
