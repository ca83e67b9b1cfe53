/*
 * Gives optional VPN add-ons the same icon lookup and installation-path match as the session
 * variant, but uses the VPN palette type.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace RemoteDesktopManager.AddOn
{
    public abstract class BaseVPNAddOnOptional : BaseVPNAddOn, IAddOnOptionalInfo
    {
        //Indicate that this BaseVPNAddOnOptional is an integrated to RDM product
        public bool IsIntegratedAddOn { get; set; }


        public override Image LargeImage => ImageResources.GetSvgLargeImage(SvgName, ImagePaletteType.VPN);
        public override Image SmallImage => ImageResources.GetSvgSmallImage(SvgName, ImagePaletteType.VPN);

        /// <summary>
        /// By default this is an exact, case-sensitive comparison with Name; a subclass can
        /// override it.
        /// </summary>
        public virtual bool IsApplicationInstallationPath(string name) => Name == name;

    }
}
