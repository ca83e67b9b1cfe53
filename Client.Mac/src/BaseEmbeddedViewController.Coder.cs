using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The nib form of the embedded views' base: a view archived in a nib (the ping view) is made through it.
    /// </summary>
    public partial class BaseEmbeddedViewController
    {
        [Export("initWithCoder:")]
        public BaseEmbeddedViewController(NSCoder coder) : base(coder)
        {
        }
    }
}
