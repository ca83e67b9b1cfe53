/*
 * Registers, for five kinds of connection source, the value type of each named setting by adding a
 * key and a ConnectionLoaderPropertyType to a static collection kept per source kind. The methods
 * return nothing and only add entries to those shared fields, so a collection holds its entries
 * only after its method has run. The methods read nothing from one another and can run in any
 * order. Most keys are RdmDalConstants members. Some come from a lookup on A with a numeric
 * argument, so their text is not visible here.
 */
using System;
using System.Runtime.Remoting;
using Daldevel.DatabaseUpgrade.DataAccess.Interfaces;
using Daldevel.Resources.Library;
using Daldevel.PasswordManagement;
using Daldevel.RemoteDesktopManager.Services;
using io = System.IO;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static partial class ConnectionLoaderManager
    {
        /// <summary>
        /// Fills c7b78892da79637d4655799f94d2e5a1d with 23 entries for the key pair source. It is
        /// the only method here that uses Complex and StringArray, so a reader of this map must
        /// handle more value kinds than for the other sources.
        /// </summary>
        private static void InitializeAmazonKeyPair()
        {
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsAccessKeyType, ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsAccount, ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsAccessKey, ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsCredential, ConnectionLoaderPropertyType.Enum);
            // Ports are registered as Int. A loader reading this map should expect a whole number
            // for them, not text.
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsLoginPort, ConnectionLoaderPropertyType.Int);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsRdpPort, ConnectionLoaderPropertyType.Int);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsEc2InstanceID, ConnectionLoaderPropertyType.Int);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsImportAll, ConnectionLoaderPropertyType.Int);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsImportRunningOnly, ConnectionLoaderPropertyType.Int);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsPemPath, ConnectionLoaderPropertyType.String);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsKeyPairTagNameFilterType, ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsSSHTunnel, ConnectionLoaderPropertyType.Enum);
            // These two keys come from the A lookup rather than named constants. Both take the
            // Enum type, like the SSH tunnel entry above them.
            c7b78892da79637d4655799f94d2e5a1d.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(161145), ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(161218), ConnectionLoaderPropertyType.Enum);
            // This is the only key in the file mapped to Complex, so the username value needs
            // handling unlike the flat String or Int values.
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsUsername, ConnectionLoaderPropertyType.Complex);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsUsernameType, ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsUserName3, ConnectionLoaderPropertyType.Int);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsPasswordType, ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsPassword, ConnectionLoaderPropertyType.String);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsSshKey, ConnectionLoaderPropertyType.Enum);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsSshKey3, ConnectionLoaderPropertyType.String);
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsSSHHostVerification, ConnectionLoaderPropertyType.Enum);
            // This is the only StringArray entry in the file, so the host fingerprint setting can
            // carry several values instead of one.
            c7b78892da79637d4655799f94d2e5a1d.Add(RdmDalConstants.AwsHostFingerPrint, ConnectionLoaderPropertyType.StringArray);
        }

        /// <summary>
        /// Fills c7a2c190534d29fb60801a1f4cce777ba with 5 keys for an S3 bucket source. Every value
        /// is a String, including the bucket name and region.
        /// </summary>
        private static void InitializeAmazonS3Bucket()
        {
            // Two access key ID constants are registered side by side, both as String.
            // AwsAccessKeyID2 also appears in the LastPass map below.
            c7a2c190534d29fb60801a1f4cce777ba.Add(RdmDalConstants.AwsAccessKeyID, ConnectionLoaderPropertyType.String);
            c7a2c190534d29fb60801a1f4cce777ba.Add(RdmDalConstants.AwsAccessKeyID2, ConnectionLoaderPropertyType.String);
            c7a2c190534d29fb60801a1f4cce777ba.Add(RdmDalConstants.AwsSecretAccessKeyID, ConnectionLoaderPropertyType.String);
            c7a2c190534d29fb60801a1f4cce777ba.Add(RdmDalConstants.AwsS3BucketName, ConnectionLoaderPropertyType.String);
            c7a2c190534d29fb60801a1f4cce777ba.Add(RdmDalConstants.AwsS3Region, ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills c86e47c65e229afc01b868d54717fd1e3 with 14 keys for the import source. The types
        /// are a mix of Bool, String, Int and Enum. Of those keys, only AwsSecretAccessKeyID is a
        /// named constant; the others come from the A lookup.
        /// </summary>
        private static void InitializeImportSourceProperties()
        {
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(142999), ConnectionLoaderPropertyType.Bool);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(161972), ConnectionLoaderPropertyType.Bool);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(114151), ConnectionLoaderPropertyType.Bool);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(137106), ConnectionLoaderPropertyType.String);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(162067), ConnectionLoaderPropertyType.String);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(162106), ConnectionLoaderPropertyType.String);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(162145), ConnectionLoaderPropertyType.String);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(113878), ConnectionLoaderPropertyType.String);
            // This is the only Int entry in the import source map, and the entry after it is the
            // only Enum.
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(162046), ConnectionLoaderPropertyType.Int);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(162021), ConnectionLoaderPropertyType.Enum);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(162158), ConnectionLoaderPropertyType.String);
            // The same constant key is also registered in the S3 bucket and LastPass maps, with
            // the same String type in each.
            c86e47c65e229afc01b868d54717fd1e3.Add(RdmDalConstants.AwsSecretAccessKeyID, ConnectionLoaderPropertyType.String);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(113669), ConnectionLoaderPropertyType.Bool);
            c86e47c65e229afc01b868d54717fd1e3.Add(A.c67b90ba0f74c5c010e1349bc35cb2671.cdb4e4dafdd283303a7a2ae4ad7df810c(113708), ConnectionLoaderPropertyType.Bool);
        }

        /// <summary>
        /// Fills c2a6fe643e68f3de9be76d7d350545c33 with 6 keys for the Azure vault source. The
        /// application id, redirect URL and vault are String, the authentication mode is Enum, and
        /// subscription and resource group are Bool.
        /// </summary>
        private static void InitializeAzureVault()
        {
            c2a6fe643e68f3de9be76d7d350545c33.Add(RdmDalConstants.AzureHubApplicationId, ConnectionLoaderPropertyType.String);
            c2a6fe643e68f3de9be76d7d350545c33.Add(RdmDalConstants.AzureHubRedirectUrl, ConnectionLoaderPropertyType.String);
            // Subscription and resource group are registered as Bool, not String, so a loader
            // reads them as flags.
            c2a6fe643e68f3de9be76d7d350545c33.Add(RdmDalConstants.AzureHubSubscription, ConnectionLoaderPropertyType.Bool);
            c2a6fe643e68f3de9be76d7d350545c33.Add(RdmDalConstants.AzureHubResourceGroup, ConnectionLoaderPropertyType.Bool);
            c2a6fe643e68f3de9be76d7d350545c33.Add(RdmDalConstants.AzureHubAuthenticationMode, ConnectionLoaderPropertyType.Enum);
            c2a6fe643e68f3de9be76d7d350545c33.Add(RdmDalConstants.AzureVault, ConnectionLoaderPropertyType.String);
        }

        /// <summary>
        /// Fills cf276cdaf692908d0dd860e690051c596 with 19 keys for the LastPass source. The user
        /// name and password are Enum entries, and the authenticator secrets and trusted device are
        /// String entries.
        /// </summary>
        private static void InitializeLastPass()
        {
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassUserName, ConnectionLoaderPropertyType.Enum);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassPassword, ConnectionLoaderPropertyType.Enum);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassTrustedDevice, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassFolderName, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassFilterEntry, ConnectionLoaderPropertyType.Enum);
            // AwsAccessKeyID2 is registered in this map as well. It keeps the String type it has
            // in the S3 bucket map.
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.AwsAccessKeyID2, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassFilterEntryKey, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassFilterEntryValue, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassOnlyImportRdmEntry, ConnectionLoaderPropertyType.Enum);
            // Multifactor and data center region are both typed Bool here. A value read through
            // this map for either key comes back as a flag.
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassMultifactor, ConnectionLoaderPropertyType.Bool);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassDataCenterRegion, ConnectionLoaderPropertyType.Bool);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassOtpDevices, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassGoogleAuthenticatorSecret, ConnectionLoaderPropertyType.String);
            // The secret access key constant appears in this map too, again as a String, just as
            // in the S3 bucket and import source maps.
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.AwsSecretAccessKeyID, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassMicrosoftAuthenticatorSecret, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassEntries, ConnectionLoaderPropertyType.String);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassSharedFolder, ConnectionLoaderPropertyType.Enum);
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassFileAttachments, ConnectionLoaderPropertyType.String);
            // The note import option is the last of the six Enum entries in this map.
            cf276cdaf692908d0dd860e690051c596.Add(RdmDalConstants.LastPassImportNote, ConnectionLoaderPropertyType.Enum);
        }
    }
}
