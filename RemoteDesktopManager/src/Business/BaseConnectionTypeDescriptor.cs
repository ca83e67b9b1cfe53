using System;
using System.Collections.Generic;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The base class common to all connection type descriptor.
    /// </summary>
    public abstract class BaseConnectionTypeDescriptor : IConnectionTypeDescriptor, ITypeDescriptor, IComparable
    {
        #region Fields (14) 

        private string _connectionSubType;

        private bool? _isSupported;

        private IImage _dashboardLargeImage;

        private IImage _dashboardSmallImage;

        private IImage _dashboardXLargeImage;

        private bool _isPlugin, _isDeprecated, _isExcludedFromFree, _isGeneral, _isMisc;

        private string _name;

        private object _typeValue;

        #endregion //Fields

        #region Constructors (1) 
        protected readonly List<InstallationPathInfo> InstallationPathInfoList = new List<InstallationPathInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseConnectionTypeDescriptor"/> class.
        /// Inheritors should use this constructor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="connectionType">Type of the connection.</param>
        /// <param name="smallImage">The connection image.</param>
        /// <param name="largeImage">The connection large image.</param>
        protected BaseConnectionTypeDescriptor(string name, object connectionType, Drawing.Image smallImage, Drawing.Image largeImage)
        {
            Name = name;
            TypeValue = connectionType;
            // Starts as empty rather than null so that the descriptor has a defined subtype before
            // any inheritor sets one.
            SubType = string.Empty;

            Initialize(smallImage, largeImage);
        }

        /// <summary>
        /// Descriptor drawn from an SVG: its images are that SVG in the descriptor's palette.
        /// </summary>
        protected BaseConnectionTypeDescriptor(string name, object connectionType, string svgName)
        {
            Name = name;
            TypeValue = connectionType;
            SubType = string.Empty;
            SvgName = svgName;
        }

        #endregion //Constructors

        #region Properties (30) 

        public virtual string[] ConnectionSubTypeValues
        {
            // A new empty array is allocated on every read; inheritors with subtypes override
            // this.
            get { return new string[0]; }
        }

        public virtual string ConnectionTypeName
        {
            // Returns an empty string, not null, when no type value has been set.
            get { return TypeValue == null ? string.Empty : TypeValue.ToString(); }
        }

        /// <summary>
        /// Gets the dashboard large image.
        /// </summary>
        /// <value>
        /// The dashboard large image.
        /// </value>
        public virtual IImage DashboardLargeImage
        {
            get { return _dashboardLargeImage; }
            protected set { _dashboardLargeImage = value; }
        }

        /// <summary>
        /// Gets the dashboard small image.
        /// </summary>
        /// <value>
        /// The dashboard small image.
        /// </value>
        public virtual IImage DashboardSmallImage
        {
            get { return _dashboardSmallImage; }
            protected set { _dashboardSmallImage = value; }
        }

        /// <summary>
        /// Gets the dashboard X large image.
        /// </summary>
        /// <value>
        /// The dashboard X large image.
        /// </value>
        public virtual IImage DashboardXLargeImage
        {
            get { return _dashboardXLargeImage; }
            protected set { _dashboardXLargeImage = value; }
        }

        public virtual Drawing.Image DefaultLargeImage { get; private set; }

        public virtual Drawing.Image DefaultSmallImage { get; private set; }

        /// <summary>
        /// Gets the installation path infos.
        /// </summary>
        /// <value>
        /// The installation path infos.
        /// </value>
        public InstallationPathInfo[] InstallationPathInfos
        {
            // A new copy is returned on each read, so callers cannot alter the list; inheritors
            // add entries through InstallationPathInfoList.
            get { return InstallationPathInfoList.ToArray(); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in a plugin.
        /// </summary>
        public bool IsAddOn
        {
            get { return _isPlugin; }
            set { _isPlugin = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is deprecated.
        /// </summary>
        /// <value>
        /// true if this instance is deprecated; otherwise, false.
        /// </value>
        public bool IsDeprecated
        {
            get { return _isDeprecated; }
            protected set { _isDeprecated = value; }
        }

        public bool IsRemoved { get; set; }

        /// <summary>
        /// Whether a default template can be kept for the kind: every kind still offered.
        /// </summary>
        public virtual bool HasPresetTemplate => !IsRemoved;

        /// <summary>
        /// Gets a value indicating whether this instance is excluded from free version.
        /// </summary>
        public bool IsExcludedFromFree
        {
            get { return _isExcludedFromFree; }
            protected set { _isExcludedFromFree = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is of the general category.
        /// </summary>
        /// <value>
        /// true if this instance is general; otherwise, false.
        /// </value>
        public bool IsGeneral
        {
            get { return _isGeneral; }
            protected set { _isGeneral = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is misc.
        /// </summary>
        /// <value>
        /// true if this instance is misc; otherwise, false.
        /// </value>
        public bool IsMisc
        {
            get { return _isMisc; }
            protected set { _isMisc = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is supported.
        /// </summary>
        /// <value>
        /// true if this instance is supported; otherwise, false.
        /// </value>
        public virtual bool IsSupported
        {
            get
            {
                if (!_isSupported.HasValue)
                {
                    // The result is computed once on first read and cached for the life of the
                    // descriptor, so later changes in the support service are not seen by this
                    // instance.
                    _isSupported = Kernel.SupportService.IsSupported(this);
                }

                return _isSupported.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating if the connection is a system level one or only available at runtime
        /// </summary>
        public virtual bool IsSystem
        {
            get { return false; }
        }

        public virtual string[] Keywords
        {
            get { return ArrayUtils.Empty; }
        }

        public abstract string NameID { get; }
        public abstract string TypeID { get; }

        /// <summary>
        /// Gets the name of the connection type.
        /// </summary>
        public string Name
        {
            get { return _name; }
            protected set { _name = value; }
        }

        public string SubType
        {
            // Never returns null, even if an inheritor assigns null, so callers can compare or
            // concatenate without a null check.
            get { return StringUtils.NullToEmpty(_connectionSubType); }
            protected set { _connectionSubType = value; }
        }

        /// <summary>
        /// Gets the type of the connection.
        /// </summary>
        public object TypeValue
        {
            get { return _typeValue; }
            protected set { _typeValue = value; }
        }

        public virtual ImagePaletteType ImagePaletteType => ImagePaletteType.ConnectionType;

        public string SvgName { get; protected set; }

        #endregion // Properties

        #region Methods (16) 

        /// <summary>
        /// Compares this descriptor with another one by name.
        /// </summary>
        /// <summary>
        /// A copy of the registered descriptor, so what a caller sets on it (its engine) stays its own.
        /// </summary>
        public BaseConnectionTypeDescriptor NewInstance() => (BaseConnectionTypeDescriptor)MemberwiseClone();

        public virtual int CompareTo(object obj)
        {
            // Any object that is not a BaseConnectionTypeDescriptor, including null, sorts before
            // this one because -1 is returned.
            var descriptor = obj as BaseConnectionTypeDescriptor;
            if (descriptor == null)
            {
                return -1;
            }

            // Ordinal comparison is case sensitive and culture independent, so "rdp" sorts after
            // "Zoc" because lowercase letters have higher code points.
            return string.CompareOrdinal(Name, descriptor.Name);
        }

        public virtual void CultureChanged()
        {
        }

        public virtual void ExecuteCustomClipboard(Connection connection, int index)
        {
        }

        public virtual IImage GetCustomClipboardLargeImage(Connection connection, int index)
        {
            return null;
        }

        public virtual IImage GetCustomClipboardSmallImage(Connection connection, int index)
        {
            return null;
        }

        public virtual string GetCustomClipboardText(Connection connection, int index)
        {
            return null;
        }

        /// <summary>
        /// Whether the custom clipboard action at that index copies a secret.
        /// </summary>
        public virtual bool GetCustomClipboardIsPassword(Connection connection, int index)
        {
            return false;
        }

        public virtual string GetCustomClipboardSvgName(Connection connection, int index)
        {
            return null;
        }

        /// <summary>
        /// How many CSV rows the entry exports (GetCsvValues's rowIndex runs below it): one unless a kind holds a list.
        /// </summary>
        public virtual int GetCsvRowCount(Connection connection)
        {
            return 1;
        }

        /// <summary>
        /// The subtype is ignored here, so every subtype shares the default image unless an
        /// inheritor overrides this.
        /// </summary>
        public virtual Drawing.Image GetLargeImage(string subType)
        {
            return DefaultLargeImage ?? ImageResources.GetSvgLargeImage(GetSvgName(subType), ImagePaletteType);
        }

        /// <summary>
        /// The image of the type itself, with no subtype.
        /// </summary>
        public Drawing.Image GetLargeImage()
        {
            return GetLargeImage(null);
        }

        public virtual Drawing.Image GetSmallImage(string subType)
        {
            return DefaultSmallImage ?? ImageResources.GetSvgSmallImage(GetSvgName(subType), ImagePaletteType);
        }

        public virtual object GetConnectionType()
        {
            return TypeValue;
        }

        public virtual string GetSvgName(string connectionSubType)
        {
            return SvgName;
        }

        public virtual string[] GetSubModes()
        {
            return ArrayUtils.Empty;
        }

        public virtual bool IsOfType(object connectionType, string connectionSubType)
        {
            // The base never matches any type; each inheritor must override this to be found by
            // type.
            return false;
        }

        public virtual string ToCategoryText()
        {
            return string.Empty;
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual string TypeName(Connection connection)
        {
            return Name;
        }

        /// <summary>
        /// Determines whether the connection should be opened embedded.
        /// </summary>
        protected bool IsEmbeddedMode(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // An explicit External or Embedded mode always overrides the connection's own setting;
            // only other modes fall back to it.
            if (openConnectionMode == OpenConnectionMode.External)
            {
                return false;
            }

            if (openConnectionMode == OpenConnectionMode.Embedded)
            {
                return true;
            }

            // With no connection to consult, a mode that is neither External nor Embedded means
            // not embedded.
            return connection != null && connection.OpenEmbedded;
        }

        /// <summary>
        /// The default images have private setters, so this is the only place they are assigned;
        /// inheritors change images by overriding the getters instead.
        /// </summary>
        private void Initialize(Drawing.Image smallImage, Drawing.Image largeImage)
        {
            DefaultSmallImage = smallImage;
            DefaultLargeImage = largeImage;
        }

        #endregion //Methods
    }
}
