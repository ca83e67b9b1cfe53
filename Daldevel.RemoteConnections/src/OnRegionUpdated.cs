/*
 * Callback that receives the x, y, width and height of an updated rectangle.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnRegionUpdated(int x, int y, int width, int height);
