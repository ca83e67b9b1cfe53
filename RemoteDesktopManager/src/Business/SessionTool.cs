/*
 * Defines two plain data classes. SentErrorInfo holds three strings that start empty. SessionTool
 * describes a tool by name, ID, visibility and an SVG name, from which its large and small images
 * are built on first use. Each image uses the light blue palette and stays cached in its field
 * until replaced through the setter.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;


using Convert = System.Convert;
using Daldevel.RemoteDesktopManager;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager.Business
{
    public class SentErrorInfo
    {
        public SentErrorInfo()
        {
            Email = string.Empty;
            CompanyName = string.Empty;
            Details = string.Empty;
        }

        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string Details { get; set; }

    }

    public class SessionTool
    {

        private Daldevel.Drawing.Image largeImage;
        private Daldevel.Drawing.Image smallImage;
        /// <summary>
        /// By default the tool is a system tool shown in menu, shortcut and ribbon. No images are
        /// loaded here.
        /// </summary>
        public SessionTool(string name, string id, string svgName, MacroScriptToolVisibility defaultVisibility = MacroScriptToolVisibility.MENU_AND_SHORTCUT_AND_RIBBON, bool isSystem = true)
        {
            this.Name = name;
            this.ID = id;
            this.IsSystem = isSystem;
            this.svgName = svgName;
            this.DefaultVisibility = defaultVisibility;
        }

        public MacroScriptToolVisibility DefaultVisibility { get; set; }

        public string ID { get; set; }
        public bool IsSystem { get; set; }
        public Daldevel.Drawing.Image LargeImage
        {
            get
            {
                // A null field, including after null is set, makes the next read load the image
                // again from svgName.
                if (this.largeImage == null)
                {
                    this.largeImage = GetRibbonImageLarge(this.svgName);
                }

                return this.largeImage;
            }
            set
            {
                this.largeImage = value;
            }
        }
        public string Name { get; set; }

        public Daldevel.Drawing.Image SmallImage
        {
            get
            {
                if (this.smallImage == null)
                {
                    this.smallImage = GetRibbonImageSmall(this.svgName);
                }

                return this.smallImage;

            }
            set
            {
                this.smallImage = value;
            }
        }
        /// <summary>
        /// Changing svgName does not reset cached images; only a null image makes a getter load
        /// again.
        /// </summary>
        public string svgName { get; set; }

        private static Daldevel.Drawing.Image GetRibbonImageLarge(string changesvgName)
        {
            return ImageResources.GetSvgLargeImage(changesvgName, ImagePaletteType.LightPaletteBlue);
        }
        /// <summary>
        /// Same palette as the large image, so both sizes of a tool look alike.
        /// </summary>
        private static Daldevel.Drawing.Image GetRibbonImageSmall(string changesvgName)
        {
            return ImageResources.GetSvgSmallImage(changesvgName, ImagePaletteType.LightPaletteBlue);
        }
    }
}
