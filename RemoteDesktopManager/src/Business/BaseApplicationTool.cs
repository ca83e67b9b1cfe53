/*
 * Abstract base for application tools. It holds descriptive and launch settings, with Enabled
 * defaulting to true, and leaves Execute to subclasses. It also supplies default add-on SVG images
 * in the tool palette. GetImage lets subclasses load an image for an executable path after
 * variable expansion, turning any failure into a logged null.
 */
using System;
using System.IO;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public abstract class BaseApplicationTool
    {
        public string Description
        {
            get;
            set;
        }

        public bool Enabled
        {
            get;
            set;
        }

        public string Executable
        {
            get;
            set;
        }

        /// <summary>
        /// False at this level; subclasses may override it to mark system tools.
        /// </summary>
        public virtual bool IsSystem
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the Name of the software.
        /// </summary>
        /// <value>The Name of the software.</value>
        public virtual string Name
        {
            get;
            set;
        }

        public string Parameters
        {
            get;
            set;
        }

        protected BaseApplicationTool()
        {
            Enabled = true;
        }

        public abstract void Execute();

        public virtual Image LargeImage => ImageResources.GetSvgLargeImage(SvgNames.AddOn, ImagePaletteType.Tool);

        public virtual Image SmallImage => ImageResources.GetSvgSmallImage(SvgNames.AddOn, ImagePaletteType.Tool);

        /// <summary>
        /// Expands variables in executableName, then asks the kernel image service for the image at
        /// defaultWidth. It returns null when the unexpanded name is null or empty, and any
        /// exception is logged at debug level and yields null instead of propagating.
        /// </summary>
        protected static Image GetImage(string executableName, int defaultWidth)
        {
            string value;
            try
            {
                value = VariableManager.ExpandVariables(executableName);

                if (string.IsNullOrEmpty(executableName))
                    return null;

                var fileExist = File.Exists(value);

                return Kernel.ImageService.GetImage(value, defaultWidth);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return null;
            }
        }
    }
}
