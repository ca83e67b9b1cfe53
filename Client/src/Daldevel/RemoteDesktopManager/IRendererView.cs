/*
 * Contract for a renderer view. Initialize hands it a memory buffer and a width and height, and
 * MemoryBuffer exposes that buffer afterwards. Updated regions and frame size changes arrive
 * through separate calls.
 */
using Client;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteConnections;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	public interface IRendererView
	{
		IMemoryBuffer MemoryBuffer { get; }

		void Dispose();

		void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight);

		void RegionUpdated(CGRect rect);

		void SetFrameSize(CGSize size);
	}
}
