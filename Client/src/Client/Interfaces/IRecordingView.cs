/*
 * Contract for a recording view holding a settable connection result and a settable embedded
 * container.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;

namespace Client.Interfaces
{
    public interface IRecordingView
    {
        EmbeddedConnectionResult ConnectionResult { get; set; }
        
        IFormConnectionContainer EmbeddedContainer { get; set; }
    }
}
