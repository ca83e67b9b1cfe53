/*
 * Callback that receives the new desktop width and height as integers.
 */
namespace Daldevel.RemoteConnections;

public delegate void OnDesktopSizeChanged(int width, int height);
