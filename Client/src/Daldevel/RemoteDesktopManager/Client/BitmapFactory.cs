/*
 * Factory published under the IBitmapWrapperFactory service name that turns a path, a stream, or
 * an existing wrapper plus a target size into a new Bitmap on every call.
 */
using System;
using System.IO;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Client
{
    public class BitmapFactory : IBitmapWrapperFactory
    {
        /// <summary>
        /// The name is the interface's name, not this class's.
        /// </summary>
        public String ServiceName => nameof(IBitmapWrapperFactory);

        public IBitmapWrapper Create(String path)
        {
            return new Bitmap(path);
        }

        public IBitmapWrapper Create(Stream stream)
        {
            return new Bitmap(stream);
        }

        public IBitmapWrapper Create(IBitmapWrapper original, Int32 width, Int32 height)
        {
            return new Bitmap(original, width, height);
        }
    }
}
