using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What every kind of type descriptor has: a name, an SVG image drawn in the descriptor's palette, and a name ID.
    /// </summary>
    public abstract class BaseDescriptor
    {
        public virtual string Name { get; protected set; }

        public string SvgName { get; protected set; }

        public virtual ImagePaletteType ImagePaletteType => ImagePaletteType.None;

        public abstract string NameID { get; }

        public Drawing.Image DefaultLargeImage => ImageResources.GetSvgLargeImage(SvgName, ImagePaletteType);

        public Drawing.Image DefaultSmallImage => ImageResources.GetSvgSmallImage(SvgName, ImagePaletteType);

        /// <summary>
        /// The type value's name, as BaseConnectionTypeDescriptor gives it; empty when there is none.
        /// </summary>
        public virtual string ConnectionTypeName => (this as ITypeDescriptor)?.TypeValue?.ToString() ?? string.Empty;

        public virtual string[] ConnectionSubTypeValues => Array.Empty<string>();
    }
}
