/*
 * Contract for a view drawing from an IMemoryBuffer, which Initialize supplies together with a
 * width and height.
 */
using CoreGraphics;
using Daldevel.RemoteConnections;

namespace Daldevel.RemoteDesktopManager
{
	public interface IRendererView
	{
		IMemoryBuffer MemoryBuffer { get; }
		void Dispose();
		void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight);
		void SetFrameSize(CGSize size);
		void RegionUpdated(CGRect rect);
	}
}
