/*
 * Value-type block holding one OpenTK Matrix4 projection for frame rendering.
 */
using OpenTK;

namespace Daldevel.RemoteDesktopManager
{
	public struct FrameUniforms
	{
		public Matrix4 projection;
	}
}
