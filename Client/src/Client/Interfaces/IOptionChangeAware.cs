/*
 * Receiver contract for option changes, given the option name and value.
 */
namespace Client.Interfaces
{
    public interface IOptionChangeAware
    {
        void OptionChanged(string optionName, object option);
    }
}
