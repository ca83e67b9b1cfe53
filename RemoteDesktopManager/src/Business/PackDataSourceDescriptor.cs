/*
 * Describes a pack data source for display: name, description, large and small images and a title,
 * all set by subclasses through protected setters. It also has capability flags that are virtual,
 * so subclasses can override them.
 */
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PackDataSourceDescriptor
    {
        private string _title;

        public PackDataSourceDescriptor()
        {
            // The images start as the ribbon report icons until a subclass replaces them.
            ImageLarge = ImageResources.RibbonReportLarge;
            ImageSmall = ImageResources.RibbonReportSmall;
        }

        public string Description { get; protected set; }

        public IImage ImageLarge { get; protected set; }

        public IImage ImageSmall { get; protected set; }

        public virtual bool IsCustomizable => true;

        public virtual bool IsEnabled => true;

        public virtual bool IsSecuritySupported => false;

        public virtual bool IsVaultSupported => false;

        public virtual bool IsVisible => true;

        public string Name { get; protected set; }

        public virtual string Title
        {
            // When no title has been set, Title falls back to Name, so a subclass only needs to
            // set Name.
            get { return string.IsNullOrEmpty(_title) ? Name : _title; }
            protected set { _title = value; }
        }
    }
}
