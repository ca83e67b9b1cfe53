namespace Daldevel.RemoteDesktopManager.Forms;

/// <summary>
/// A front end's form: the main window or an undocked session window.
/// </summary>
public interface IForm
{
}
