/*
 * Carries a type conversion choice: a cancel flag, the selected type descriptor and a selected
 * detail ID.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IConvertWithTypeResult
    {
        bool Canceled { get; set; }
        string SelectedDetailID { get; set; }
        ConnectionTypeDescriptor SelectedTypeDescriptor { get; set; }
    }
}
