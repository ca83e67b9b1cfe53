/*
 * Looks up licensing messages by resource key through one lazily created ResourceManager,
 * optionally in a fixed Culture. Each message has a getter property that returns the raw resource
 * text. Keys that take arguments also have a Format method that fills positional placeholders such
 * as {0} with string.Format. Both routes go through GetLocalizedString, so changing Culture
 * affects every later lookup and format. A missing resource yields null from the getters but an
 * empty string from the Format methods.
 */
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace CynoNor.Licensing
{
    internal static class Strings
    {
        /// <summary>
        /// Backing field for ResourceManager; stays null until the first lookup.
        /// </summary>
        private static ResourceManager? _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                // The first read builds the manager for the resources tied to this type and stores
                // it, and later reads reuse it. The assignment is not locked, so two threads
                // reading at once may each build one, and the last write is kept.
                return _resourceManager ??= new ResourceManager(typeof(Strings));
            }
        }

        /// <summary>
        /// When left null, ResourceManager.GetString uses the current thread's UI culture, and
        /// string.Format in the Format methods falls back to the current culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Get the localized string resource for input string.
        /// </summary>
        /// <param name="name">The input string to retrieve the resource string of.</param>
        /// <param name="defaultValue">The default value to return if this lookup fails.</param>
        /// <returns>The found resource string or <paramref name="defaultValue"/> if not found.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNull(nameof(defaultValue))]
        internal static string? GetLocalizedString(string name, string? defaultValue = default)
           => ResourceManager.GetString(name, Culture) ?? defaultValue;

        /// <summary>
        /// Turns named placeholders into positional ones so the text can be passed to
        /// string.Format. Each name is replaced by its index in parameterNames: with ["product",
        /// "platform"], "{product} on {platform}" becomes "{0} on {1}". A null array leaves the
        /// text as found, and a missing resource gives an empty string.
        /// </summary>
        private static string GetResourceString(string name, string[] parameterNames)
        {
            string value = GetLocalizedString(name) ?? "";
            if (parameterNames != null)
            {
                for (int index = 0; index < parameterNames.Length; ++index)
                {
                    // Each pass rewrites every occurrence of one name with an ordinal,
                    // case-sensitive match. A name that is absent from the text changes nothing.
                    value = value.Replace("{" + parameterNames[index] + "}", "{" + index.ToString() + "}");
                }
            }
            return value;
        }

        /// <summary>
        /// Getters like this one pass no default, so they return null when the key is found neither
        /// in the chosen culture nor in the neutral resources.
        /// </summary>
        public static string ProductNotLicensed
        {
            get
            {
                return GetLocalizedString("Exception_ProductNotLicensed");
            }
        }

        /// <summary>
        /// Fills {0} in the same resource text the ProductNotLicensed getter reads. A missing
        /// resource becomes an empty format string, so the result is empty and value is dropped.
        /// Text with a placeholder above {0} makes string.Format throw FormatException.
        /// </summary>
        internal static string FormatProductNotLicensed(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_ProductNotLicensed") ?? "", value);
        }

        public static string PlatformNotLicensed
        {
            get
            {
                return GetLocalizedString("Exception_PlatformNotLicensed");
            }
        }

        internal static string FormatPlatformNotLicensed(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_PlatformNotLicensed") ?? "", value);
        }

        public static string AppIdentifierNotLicensed
        {
            get
            {
                return GetLocalizedString("Exception_AppIdentifierNotLicensed");
            }
        }

        internal static string FormatAppIdentifierNotLicensed(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_AppIdentifierNotLicensed") ?? "", value);
        }

        public static string AppBundleIdentifierNotLicensed
        {
            get
            {
                return GetLocalizedString("Exception_AppBundleIdentifierNotLicensed");
            }
        }

        /// <summary>
        /// Two-argument form: value0 fills {0} and value1 fills {1}. For example, "MyApp" and
        /// "com.example" land in those slots in that order, so swapping the arguments swaps them in
        /// the message.
        /// </summary>
        internal static string FormatAppBundleIdentifierNotLicensed(object value0, object value1)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_AppBundleIdentifierNotLicensed") ?? "", value0, value1);
        }

        public static string LicenseKeySignatureInvalid
        {
            get
            {
                return GetLocalizedString("Exception_LicenseKeySignatureInvalid");
            }
        }

        public static string LicenseDecoderError
        {
            get
            {
                return GetLocalizedString("Exception_LicenseDecoderError");
            }
        }

        internal static string FormatLicenseDecoderError(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_LicenseDecoderError") ?? "", value);
        }

        public static string LicenseContainerVersionInvalid
        {
            get
            {
                return GetLocalizedString("Exception_LicenseContainerVersionInvalid");
            }
        }

        public static string LicenseVersionInvalid
        {
            get
            {
                return GetLocalizedString("Exception_LicenseVersionInvalid");
            }
        }

        public static string LicenseFormatInvalid
        {
            get
            {
                return GetLocalizedString("Exception_LicenseFormatInvalid");
            }
        }

        public static string LicenseDecoderUnknownError
        {
            get
            {
                return GetLocalizedString("Exception_LicenseDecoderUnknownError");
            }
        }

        public static string LicenseKeyExpired
        {
            get
            {
                return GetLocalizedString("Exception_LicenseKeyExpired");
            }
        }

        public static string ProductBuildTimeInvalid
        {
            get
            {
                return GetLocalizedString("Exception_ProductBuildTimeInvalid");
            }
        }

        public static string ProductBuildExpired
        {
            get
            {
                return GetLocalizedString("Exception_ProductBuildExpired");
            }
        }

        public static string LicenseKeyTypeExpectedRuntime
        {
            get
            {
                return GetLocalizedString("Exception_LicenseKeyTypeExpectedRuntime");
            }
        }

        public static string LicenseKeyTypeExpectedSdk
        {
            get
            {
                return GetLocalizedString("Exception_LicenseKeyTypeExpectedSdk");
            }
        }

        /// <summary>
        /// Reads a resource key that differs from the property name; any rename must keep the key
        /// string exactly as written here.
        /// </summary>
        public static string MissingLicenseKeyForProduct
        {
            get
            {
                return GetLocalizedString("Exception_MissingCynoNorLicenseKeyForProduct");
            }
        }

        internal static string FormatMissingLicenseKeyForProduct(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_MissingCynoNorLicenseKeyForProduct") ?? "", value);
        }

        public static string MissingLicenseKey
        {
            get
            {
                return GetLocalizedString("Exception_MissingCynoNorLicenseKey");
            }
        }

        public static string TicketVersionInvalid
        {
            get
            {
                return GetLocalizedString("Exception_TicketVersionInvalid");
            }
        }

        public static string TaskEmptySubscriptionLicenseKey
        {
            get
            {
                return GetLocalizedString("Exception_TaskEmptySubscriptionLicenseKey");
            }
        }

        /// <summary>
        /// The Task getters mix Exception_, Message_ and Warning_ keys, so each key must be copied
        /// exactly as written when adding or moving one.
        /// </summary>
        public static string TaskProcessingSubscriptionLicense
        {
            get
            {
                return GetLocalizedString("Message_TaskProcessingSubscriptioLicense");
            }
        }

        public static string TaskFoundOfflineSubscriptionLicense
        {
            get
            {
                return GetLocalizedString("Message_TaskFoundOfflineSubscriptionLicense");
            }
        }

        public static string TaskFoundOnlineSubscriptionLicense
        {
            get
            {
                return GetLocalizedString("Message_TaskFoundOnlineSubscriptionLicense");
            }
        }

        public static string TaskSubscriptionLicenseFormatInvalid
        {
            get
            {
                return GetLocalizedString("Exception_TaskSubscriptionLicenseFormatInvalid");
            }
        }

        public static string TaskOnlineTicketInvalid
        {
            get
            {
                return GetLocalizedString("Exception_TaskOnlineTicketInvalid");
            }
        }

        public static string TaskOnlineTicketHttpError
        {
            get
            {
                return GetLocalizedString("Exception_TaskOnlineTicketHttpError");
            }
        }

        internal static string FormatTaskOnlineTicketHttpError(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_TaskOnlineTicketHttpError") ?? "", value);
        }

        public static string TaskOnlineTicketPortalError
        {
            get
            {
                return GetLocalizedString("Exception_TaskOnlineTicketPortalError");
            }
        }

        internal static string FormatTaskOnlineTicketPortalError(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_TaskOnlineTicketPortalError") ?? "", value);
        }

        public static string TaskOnlineTicketResponseInvalid
        {
            get
            {
                return GetLocalizedString("Exception_TaskOnlineTicketResponseInvalid");
            }
        }

        public static string TaskSubscriptionTicketError
        {
            get
            {
                return GetLocalizedString("Exception_TaskSubscriptionTicketError");
            }
        }

        internal static string FormatTaskSubscriptionTicketError(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_TaskSubscriptionTicketError") ?? "", value);
        }

        public static string TaskSubscriptionTicketUnknownError
        {
            get
            {
                return GetLocalizedString("Exception_TaskSubscriptionTicketUnknownError");
            }
        }

        /// <summary>
        /// The getter above reads the same key unformatted, so its result still contains the {0}
        /// and {1} placeholders.
        /// </summary>
        internal static string FormatTaskSubscriptionTicketUnknownError(object value0, object value1)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_TaskSubscriptionTicketUnknownError") ?? "", value0, value1);
        }

        public static string TaskNoValidSubscriptionLicenses
        {
            get
            {
                return GetLocalizedString("Exception_TaskNoValidSubscriptionLicenses");
            }
        }

        internal static string FormatTaskNoValidSubscriptionLicenses(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_TaskNoValidSubscriptionLicenses") ?? "", value);
        }

        public static string TaskMissingProductsInSubscriptionLicenses
        {
            get
            {
                return GetLocalizedString("Exception_TaskMissingProductsInSubscriptionLicenses");
            }
        }

        internal static string FormatTaskMissingProductsInSubscriptionLicenses(object value)
        {
            return string.Format(Strings.Culture, GetLocalizedString("Exception_TaskMissingProductsInSubscriptionLicenses") ?? "", value);
        }

        /// <summary>
        /// Read with a Warning_ key and has no Format method, so callers get the text with nothing
        /// filled in.
        /// </summary>
        public static string TaskMissingProductsOutdatedOfflineKey
        {
            get
            {
                return GetLocalizedString("Warning_TaskMissingProductsOutdatedOfflineKey");
            }
        }

        public static string TaskMissingProductInvalidatingOnlineKeys
        {
            get
            {
                return GetLocalizedString("Message_TaskMissingProductInvalidatingOnlineKeys");
            }
        }
    }
}
