using Android.App;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Client.Interfaces;

/// <summary>
/// Controller class which contains the Options value for ActivityOptions.
/// </summary>
public interface IAndroidController
{
    /// <summary>
    /// Property of the androi option make the custom directional animations possible.
    /// </summary>
    ActivityOptions Options { get; set; }

    /// <summary>
    /// Set up the values in the connection manager so the animations are ready when using android launcher call.
    /// </summary>
    void SetupActivityOptions(EmbeddedConnectionResult connectionResult);
}
