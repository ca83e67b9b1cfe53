/*
 * Wraps a template's identifier and name in an NSObject so the name can be shown through key-value
 * binding.
 */
using AppKit;
using Foundation;


namespace Daldevel.RemoteDesktopManager
{
    public class PasswordTemplateDisplay : NSObject
    {
        private string name = null;

        public PasswordTemplateDisplay(string id, string name)
        {
            this.Id = id;
            this.name = name;
        }

        public string Id { get; private set; }

        /// <summary>
        /// The name is exported so bindings can read it, and the setter raises change notifications
        /// so bound views refresh.
        /// </summary>
        [Export("name")]
        private string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.WillChangeValue("name");
                name = value;
                this.DidChangeValue("name");
            }
        }
    }
}
