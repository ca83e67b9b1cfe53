/*
 * Base settings-page contract. Save reports its outcome as a bool.
 */
namespace Client.Interfaces
{
    public interface ISettingPage
    {
        bool Save();
    }
}
