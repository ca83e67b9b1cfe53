namespace CynoNor.Licensing
{
    using System.Resources;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static partial class Strings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((Strings.resourceMan is null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(typeof(Strings));
                    Strings.resourceMan = temp;
                }
                return Strings.resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return Strings.resourceCulture;
            }
            set
            {
                Strings.resourceCulture = value;
            }
        }

        /// <summary>
        /// Looks up a localized string matching the supplied key.
        /// </summary>
        /// <param name="key">Resource key name.</param>
        /// <param name="defaultValue">The value to return if the entry or resource is missing.</param>
        /// <returns>Localized string. Falls back to <paramref name="defaultValue"/> or <see langword="null"/>.</returns>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        [return: global::System.Diagnostics.CodeAnalysis.NotNullIfNotNull(nameof(defaultValue))]
        internal static string? GetLocalized(string key, string? defaultValue = null)
            => ResourceManager.GetString(key, Culture) ?? defaultValue;

        public static string ProductNotLicensed
        {
            get
            {
                return GetLocalized("Exception_ProductNotLicensed");
            }
        }

        internal static string FormatProductNotLicensed(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_ProductNotLicensed") ?? "", arg0);
        }

        public static string PlatformNotLicensed
        {
            get
            {
                return GetLocalized("Exception_PlatformNotLicensed");
            }
        }

        internal static string FormatPlatformNotLicensed(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_PlatformNotLicensed") ?? "", arg0);
        }

        public static string AppIdentifierNotLicensed
        {
            get
            {
                return GetLocalized("Exception_AppIdentifierNotLicensed");
            }
        }

        internal static string FormatAppIdentifierNotLicensed(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_AppIdentifierNotLicensed") ?? "", arg0);
        }

        public static string AppBundleIdentifierNotLicensed
        {
            get
            {
                return GetLocalized("Exception_AppBundleIdentifierNotLicensed");
            }
        }

        internal static string FormatAppBundleIdentifierNotLicensed(object arg0, object arg1)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_AppBundleIdentifierNotLicensed") ?? "", arg0, arg1);
        }

        public static string LicenseKeySignatureInvalid
        {
            get
            {
                return GetLocalized("Exception_LicenseKeySignatureInvalid");
            }
        }

        public static string LicenseDecoderError
        {
            get
            {
                return GetLocalized("Exception_LicenseDecoderError");
            }
        }

        internal static string FormatLicenseDecoderError(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_LicenseDecoderError") ?? "", arg0);
        }

        public static string LicenseContainerVersionInvalid
        {
            get
            {
                return GetLocalized("Exception_LicenseContainerVersionInvalid");
            }
        }

        public static string LicenseVersionInvalid
        {
            get
            {
                return GetLocalized("Exception_LicenseVersionInvalid");
            }
        }

        public static string LicenseFormatInvalid
        {
            get
            {
                return GetLocalized("Exception_LicenseFormatInvalid");
            }
        }

        public static string LicenseDecoderUnknownError
        {
            get
            {
                return GetLocalized("Exception_LicenseDecoderUnknownError");
            }
        }

        public static string LicenseKeyExpired
        {
            get
            {
                return GetLocalized("Exception_LicenseKeyExpired");
            }
        }

        public static string ProductBuildTimeInvalid
        {
            get
            {
                return GetLocalized("Exception_ProductBuildTimeInvalid");
            }
        }

        public static string ProductBuildExpired
        {
            get
            {
                return GetLocalized("Exception_ProductBuildExpired");
            }
        }

        public static string LicenseKeyTypeExpectedRuntime
        {
            get
            {
                return GetLocalized("Exception_LicenseKeyTypeExpectedRuntime");
            }
        }

        public static string LicenseKeyTypeExpectedSdk
        {
            get
            {
                return GetLocalized("Exception_LicenseKeyTypeExpectedSdk");
            }
        }

        public static string MissingCynoNorLicenseKeyForProduct
        {
            get
            {
                return GetLocalized("Exception_MissingCynoNorLicenseKeyForProduct");
            }
        }

        internal static string FormatMissingCynoNorLicenseKeyForProduct(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_MissingCynoNorLicenseKeyForProduct") ?? "", arg0);
        }

        public static string MissingCynoNorLicenseKey
        {
            get
            {
                return GetLocalized("Exception_MissingCynoNorLicenseKey");
            }
        }

        public static string TicketVersionInvalid
        {
            get
            {
                return GetLocalized("Exception_TicketVersionInvalid");
            }
        }

        public static string TaskEmptySubscriptionLicenseKey
        {
            get
            {
                return GetLocalized("Exception_TaskEmptySubscriptionLicenseKey");
            }
        }

        public static string TaskProcessingSubscriptionLicense
        {
            get
            {
                return GetLocalized("Message_TaskProcessingSubscriptioLicense");
            }
        }

        public static string TaskFoundOfflineSubscriptionLicense
        {
            get
            {
                return GetLocalized("Message_TaskFoundOfflineSubscriptionLicense");
            }
        }

        public static string TaskFoundOnlineSubscriptionLicense
        {
            get
            {
                return GetLocalized("Message_TaskFoundOnlineSubscriptionLicense");
            }
        }

        public static string TaskSubscriptionLicenseFormatInvalid
        {
            get
            {
                return GetLocalized("Exception_TaskSubscriptionLicenseFormatInvalid");
            }
        }

        public static string TaskOnlineTicketInvalid
        {
            get
            {
                return GetLocalized("Exception_TaskOnlineTicketInvalid");
            }
        }

        public static string TaskOnlineTicketHttpError
        {
            get
            {
                return GetLocalized("Exception_TaskOnlineTicketHttpError");
            }
        }

        internal static string FormatTaskOnlineTicketHttpError(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_TaskOnlineTicketHttpError") ?? "", arg0);
        }

        public static string TaskOnlineTicketPortalError
        {
            get
            {
                return GetLocalized("Exception_TaskOnlineTicketPortalError");
            }
        }

        internal static string FormatTaskOnlineTicketPortalError(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_TaskOnlineTicketPortalError") ?? "", arg0);
        }

        public static string TaskOnlineTicketResponseInvalid
        {
            get
            {
                return GetLocalized("Exception_TaskOnlineTicketResponseInvalid");
            }
        }

        public static string TaskSubscriptionTicketError
        {
            get
            {
                return GetLocalized("Exception_TaskSubscriptionTicketError");
            }
        }

        internal static string FormatTaskSubscriptionTicketError(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_TaskSubscriptionTicketError") ?? "", arg0);
        }

        public static string TaskSubscriptionTicketUnknownError
        {
            get
            {
                return GetLocalized("Exception_TaskSubscriptionTicketUnknownError");
            }
        }

        internal static string FormatTaskSubscriptionTicketUnknownError(object arg0, object arg1)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_TaskSubscriptionTicketUnknownError") ?? "", arg0, arg1);
        }

        public static string TaskNoValidSubscriptionLicenses
        {
            get
            {
                return GetLocalized("Exception_TaskNoValidSubscriptionLicenses");
            }
        }

        internal static string FormatTaskNoValidSubscriptionLicenses(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_TaskNoValidSubscriptionLicenses") ?? "", arg0);
        }

        public static string TaskMissingProductsInSubscriptionLicenses
        {
            get
            {
                return GetLocalized("Exception_TaskMissingProductsInSubscriptionLicenses");
            }
        }

        internal static string FormatTaskMissingProductsInSubscriptionLicenses(object arg0)
        {
            return string.Format(Strings.Culture, GetLocalized("Exception_TaskMissingProductsInSubscriptionLicenses") ?? "", arg0);
        }

        public static string WarningTaskMissingProductsOutdatedOfflineKey
        {
            get
            {
                return GetLocalized("Warning_TaskMissingProductsOutdatedOfflineKey");
            }
        }

        public static string MessageTaskMissingProductInvalidatingOnlineKeys
        {
            get
            {
                return GetLocalized("Message_TaskMissingProductInvalidatingOnlineKeys");
            }
        }
    }
}
