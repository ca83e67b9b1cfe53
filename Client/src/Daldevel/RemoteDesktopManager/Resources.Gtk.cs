// The Linux program's form of 024's class of the same name (024 src/Properties/Resources.cs): the resources under the
// name the front-end pieces import statically (using static Daldevel.RemoteDesktopManager.Resources), over the core's
// Properties.Resources, as the macOS program's class is over its own.
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The resources under the name the views of this namespace use (it takes the place of the core's namespace of the
    /// same name here).
    /// </summary>
    public class Resources : Properties.Resources
    {
        /// <summary>The VMware Remote Console's image (the status tooltip of its opening); its art is not in the first commit.</summary>
        public static Daldevel.Drawing.Image VMRCTemplate => new Daldevel.Drawing.Image(nameof(VMRCTemplate), Managers.ImageResources.LargeSize);
    }
}
