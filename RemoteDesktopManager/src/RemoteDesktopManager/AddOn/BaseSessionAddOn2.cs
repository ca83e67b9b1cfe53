/*
 * Second add-on base layer that gives the ISessionAddOn2 members defaults: category Other, no
 * pre-connect support, and an AfterClose hook that does nothing unless a subclass overrides it.
 */
namespace RemoteDesktopManager.AddOn
{
    public abstract class BaseSessionAddOn2 : BaseSessionAddOn, ISessionAddOn2
    {
        protected BaseSessionAddOn2()
        { }
        
        public virtual SessionAddOnConnectionCategory ConnectionCategory { 
            get {
                return SessionAddOnConnectionCategory.Other;
            }
        }

        public virtual bool SupportPreConnect
        {
            get {
                return false;
            }
        }

        public virtual void AfterClose(string parameters) { }
    }
}
