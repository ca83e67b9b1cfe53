/*
 * Receives an option's name and its new value as an object.
 */
namespace Client.Interfaces
{
    public interface IOptionChangeAware
    {
        void OptionChanged(string optionName, object option);
    }
}
