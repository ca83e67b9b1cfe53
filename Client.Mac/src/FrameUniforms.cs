/*
 * Wraps a single OpenTK Matrix4 projection so it travels as one value.
 */
using OpenTK;

namespace Daldevel.RemoteDesktopManager
{
	public struct FrameUniforms
	{
		public Matrix4 projection;
	}
}
