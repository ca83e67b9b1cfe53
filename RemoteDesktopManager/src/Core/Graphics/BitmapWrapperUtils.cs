/*
 * Creates bitmap wrappers from a file path or a byte buffer by handing both calls to one factory.
 * The factory is read from Kernel once, when this class is first used.
 */
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Core.Graphics
{
    public static class BitmapWrapperUtils
    {
        private static readonly IBitmapWrapperFactory bitmapFactory = Kernel.BitmapWrapperFactory;
        public static IBitmapWrapper FromPath(string path) => bitmapFactory.Create(path);
        public static IBitmapWrapper FromBytes(byte[] bytes, int size) => bitmapFactory.Create(bytes, size);
    }
}
