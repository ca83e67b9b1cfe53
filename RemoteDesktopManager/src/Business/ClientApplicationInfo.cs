/*
 * Describes a client application by its source, platform and version, and turns the two enum
 * values into display names, where the unknown member of each enum yields an empty string rather
 * than its name.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ClientApplicationInfo
    {
        private ApplicationPlatform _applicationPlatform;
        private ApplicationSource _applicationSource;
        private string _version;


        public ClientApplicationInfo()
        {
            // Starts Version as empty rather than null; the platform and source fields keep their
            // enum default values.
            Version = string.Empty;
        }

        public ClientApplicationInfo(ApplicationSource application, string version, ApplicationPlatform platform)
        {
            ApplicationPlatform = platform;
            ApplicationSource = application;
            Version = version;
        }

        public string ApplicationName
        {
            get
            {
                // An unknown source gives an empty name so callers show nothing; any other member
                // is shown by its enum identifier through ToString.
                if (ApplicationSource == ApplicationSource.Unknown)
                {
                    return string.Empty;
                }

                return ApplicationSource.ToString();
            }
        }

        public ApplicationPlatform ApplicationPlatform
        {
            get { return _applicationPlatform; }
            set { _applicationPlatform = value; }
        }

        public ApplicationSource ApplicationSource
        {
            get { return _applicationSource; }
            set { _applicationSource = value; }
        }

        public string PlatformName
        {
            get
            {
                if (ApplicationPlatform == ApplicationPlatform.Unkown)
                {
                    return string.Empty;
                }

                return ApplicationPlatform.ToString();
            }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
    }
}
