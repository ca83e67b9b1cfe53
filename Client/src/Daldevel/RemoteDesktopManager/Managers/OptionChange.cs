/*
 * Immutable record of a single option change: it holds the sender, the option's name and the
 * option object, and only the constructor sets them.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    class OptionChange
    {
        public object Sender { get; private set; }
        public string OptionName { get; private set; }
        public object Option { get; private set; }

        public OptionChange(object sender, string optionName, object option)
        {
            this.Sender = sender;
            this.OptionName = optionName;
            this.Option = option;
        }
    }
}
