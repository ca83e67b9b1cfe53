using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The open-source libraries the About pages list: each library OpenSourceHelper knows, with the version of its
    /// loaded assembly (the tree holds no licence names, sites or licence files for them).
    /// </summary>
    public static class OpenSourceManager
    {
        private static List<OpenSourceLicense> openSourceLicenses;

        public static List<OpenSourceLicense> OpenSourceLicenses => openSourceLicenses ??= new List<OpenSourceLicense>
        {
            new OpenSourceLicense { Name = "BouncyCastle", Version = OpenSourceHelper.BouncyCastleVersion() },
            new OpenSourceLicense { Name = "DiffPlex", Version = OpenSourceHelper.DiffPlexVersion() },
            new OpenSourceLicense { Name = "Google Protobuf", Version = OpenSourceHelper.GoogleProtobuffVersion() },
            new OpenSourceLicense { Name = "Keeper SDK", Version = OpenSourceHelper.KeeperSdkVersion() },
            new OpenSourceLicense { Name = "OpenMCDF", Version = OpenSourceHelper.OpenMCDFVersion() },
            new OpenSourceLicense { Name = "QRCoder", Version = OpenSourceHelper.QRCoderVersion() },
            new OpenSourceLicense { Name = "RestSharp", Version = OpenSourceHelper.RestSharpVersion() },
            new OpenSourceLicense { Name = "Zxcvbn", Version = OpenSourceHelper.ZxcvbnVersion() },
        };
    }
}
