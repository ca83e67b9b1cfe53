/*
 * Parameters for a connection editor, exposing the connection being edited.
 */
namespace Daldevel.RemoteDesktopManager.Services;

using Business;

public interface IConnectionEditorParameters
{
    Connection Connection { get; }
}
