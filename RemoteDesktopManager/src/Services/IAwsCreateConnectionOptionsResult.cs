/*
 * Dialog result: whether it was canceled and the selected host.
 */
namespace Daldevel.RemoteDesktopManager.Services;

public interface IAwsCreateConnectionOptionsResult
{
    bool Canceled { get; set; }
    string SelectedHost { get; set; }

}
