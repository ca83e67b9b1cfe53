/*
 * Adapts an IApplicationToolAddOn to the BaseApplicationTool shape: Name comes from the add-on's
 * MenuText and Execute forwards to the add-on, and both tolerate a null add-on.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ApplicationToolAddOn : BaseApplicationTool
    {
        public ApplicationToolAddOn(IApplicationToolAddOn addOn)
        {
            this.AddOn = addOn;
        }

        public IApplicationToolAddOn AddOn
        {
            get;
            private set;
        }

        public bool IsAddOn
        {
            get;
            set;
        }

        public override string Name
        {
            // Only the getter is overridden, so a value given through the inherited setter is
            // stored but never returned here.
            get => this.AddOn == null ? string.Empty : this.AddOn.MenuText;
        }
        public override void Execute()
        {
            if (this.AddOn == null)
                return;

            AddOn.Execute();
        }
    }
}
