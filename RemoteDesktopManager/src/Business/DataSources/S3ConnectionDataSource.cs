/*
 * Stores the whole connection list as one serialized XML object in an S3-compatible bucket,
 * addressed by BucketName and KeyName. Every read builds or reuses a cached client through
 * GetService, downloads the object in Load and deserializes it in GetConnections. SaveConnection
 * and DeleteConnection read the full list, edit it in memory and upload it again through Save. The
 * client field and the lastSaveFailed flag are shared state: Save never throws and reports its
 * outcome only through lastSaveFailed. ManageAmazonS3Exception turns known S3 error codes into
 * user messages and tells its callers whether to swallow the error.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Daldevel.Drawing;
using Daldevel.Utils;
using Amazon;
using Amazon.S3;
using Amazon.Runtime;
using Amazon.S3.Model;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class S3ConnectionDataSource : BaseConnectionDataSource
    {
        #region Fields

        /// <summary>
        /// Cached client built by GetService; Load and Save reassign it from GetService's return
        /// value, so a null return clears the cache and forces a rebuild on the next call.
        /// </summary>
        private IAmazonS3 amazonS3Client;
        /// <summary>
        /// Reset to false at the start of each Save and set to true when the upload throws;
        /// SaveConnection and DeleteConnection read it right after calling Save.
        /// </summary>
        private bool lastSaveFailed;

        #endregion FIelds


        #region Properties

        public string AccessKeyId { get; set; }

        /// <summary>
        /// XmlSerializer leaves the property out of the output when it equals this default; the
        /// same applies to S3Provider below.
        /// </summary>
        [DefaultValue(AmazonRegionEndpoint.USEast1)]
        public AmazonRegionEndpoint AmazonRegionEndpoint { get; set; }

        public string BucketName { get; set; }

        public override DataSourceCategory DataSourceCategory => DataSourceCategory.File;

        public override DataSourceType DataSourceType => DataSourceType.S3;

        public override DataSourceUsage DataSourceUsage => DataSourceUsage.Jump;

        public override bool IsDeprecated => true;

        public override bool IsRemoved => true;

        public string KeyName { get; set; }

        [DefaultValue(S3ProviderType.AWS)]
        public S3ProviderType S3Provider { get; set; }

        /// <summary>
        /// Persisted form of the secret: the serialized settings hold only this encrypted text,
        /// because SecretAccessKey below is marked XmlIgnore.
        /// </summary>
        public string SafeSecretAccessKey { get; set; }

        /// <summary>
        /// Decrypts on every read and encrypts on every write with Key(). A null or empty value
        /// maps to an empty string in both directions, so clearing the secret never calls the
        /// encryption manager.
        /// </summary>
        [XmlIgnore]
        public string SecretAccessKey
        {
            get
            {
                if (string.IsNullOrEmpty(SafeSecretAccessKey))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafeSecretAccessKey, Key());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    SafeSecretAccessKey = string.Empty;
                    return;
                }

                SafeSecretAccessKey = Managers.EncryptionManager.EncryptBasic(value, Key());
            }
        }

        public string ServiceURL { get; set; }

        public override string SvgName => SvgNames.S3;

        public override string TypeName => BusinessResources.DataSourceType_S3;

        #endregion Properties


        #region Methods

        /// <summary>
        /// Has the signature of a TLS certificate validation callback and returns true only when
        /// the handshake reported no SSL policy errors.
        /// </summary>
        public static bool TrustAllCertificateValidation(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
        
        /// <summary>
        /// Copies this instance's S3 settings onto the given data source after the base copy; a
        /// target of another type gets only the base copy. ServiceURL is copied only when this
        /// instance uses the CreditCloud provider, so for other providers the target keeps its own
        /// URL.
        /// </summary>
        public override void Assign(BaseConnectionDataSource dataSource)
        {
            base.Assign(dataSource);

            if (dataSource is not S3ConnectionDataSource s3dataSource)
            {
                return;
            }

            if (this.S3Provider == S3ProviderType.CreditCloud)
            {
                s3dataSource.ServiceURL = this.ServiceURL;
            }

            s3dataSource.S3Provider = this.S3Provider;
            s3dataSource.AmazonRegionEndpoint = this.AmazonRegionEndpoint;
            s3dataSource.KeyName = this.KeyName;
            s3dataSource.BucketName = this.BucketName;
            // Goes through this instance's decrypting getter and the target's encrypting setter,
            // so the target's SafeSecretAccessKey is produced by its own setter.
            s3dataSource.SecretAccessKey = this.SecretAccessKey;
            s3dataSource.AccessKeyId = this.AccessKeyId;
        }

        public override void ClearCredentials()
        {
            base.ClearCredentials();
            this.AccessKeyId = string.Empty;
            // Assigning an empty string takes the setter's early return, which stores an empty
            // SafeSecretAccessKey.
            this.SecretAccessKey = string.Empty;
        }

        /// <summary>
        /// Read, modify and rewrite of the whole list; two clients saving at the same time can
        /// overwrite each other's changes. Returns false when the save failed.
        /// </summary>
        public override bool DeleteConnection(Connection connection)
        {
            var list = new System.Collections.Generic.List<Connection>();

            // GetConnections can show error dialogs or a prompt to create the missing object, and
            // in those cases it returns an empty array. A null or empty result leaves the list
            // empty.
            var connections = this.GetConnections(null);
            if (!ArrayUtils.IsNullOrEmpty(connections))
            {
                list.AddRange(connections);
            }

            DoRemove(list, connection);
            // The remaining list is serialized and uploaded as the full object, replacing its
            // previous content.
            this.Save(SerializationManager.SaveObjectToString(list.ToArray()));

            // Reflects only the final upload: read errors that were handled while loading do not
            // change the result.
            return !this.lastSaveFailed;
        }

        public override Connection[] GetConnections(ConnectionEngine engine = null)
        {
            // Load returns null or empty when no client is available or an error was handled,
            // and both give an empty array here.
            var connections = this.Load();

            if (string.IsNullOrEmpty(connections))
            {
                return [];
            }

            // Deserializes the whole object as a Connection array. An S3 error that Load does not
            // handle propagates to the caller instead of producing an empty array.
            return (Connection[])SerializationManager.LoadObjectFromString(connections, typeof(Connection[]), false);
        }

        public override string GetDataSourceFileName()
        {
            return KeyName;
        }

        public override bool? SaveConnection(Connection connection, ConnectionEngine engine = null)
        {
            var list = new System.Collections.Generic.List<Connection>();

            var connections = this.GetConnections(null);
            if (!ArrayUtils.IsNullOrEmpty(connections))
            {
                list.AddRange(connections);
            }

            // DoRemove runs before the append, so the saved connection is always written as the
            // last element of the uploaded list.
            DoRemove(list, connection);
            list.Add(connection);
            this.Save(SerializationManager.SaveObjectToString(list.ToArray()));

            // Always true or false here, never null, and taken from the outcome of the upload.
            return !this.lastSaveFailed;
        }

        /// <summary>
        /// After the base defaults are applied, only a blank or whitespace KeyName or Name is
        /// replaced; non-blank values, including ones the base call set, are kept.
        /// </summary>
        public override void SetDefaultSettings()
        {
            base.SetDefaultSettings();

            if (string.IsNullOrWhiteSpace(this.KeyName))
            {
                this.KeyName = "connections.xml";
            }

            if (string.IsNullOrWhiteSpace(this.Name))
            {
                this.Name = "Amazon S3";
            }
        }

        /// <summary>
        /// Reports logged in without any check; the credentials are tested only when GetService
        /// builds the client and lists the buckets.
        /// </summary>
        protected override bool GetIsLogged()
        {
            return true;
        }

        /// <summary>
        /// Used by both the getter and the setter of SecretAccessKey; stored SafeSecretAccessKey
        /// values were produced with it, so decryption depends on it staying the same.
        /// </summary>
        static string Key()
        {
            return "{00000000-0000-0000-0000-000000000000}";
        }

        /// <summary>
        /// Returns the cached client, or builds one for the selected provider and validates it with
        /// a synchronous bucket listing. Returns null when an S3 error was reported to the user or
        /// any other exception was logged, and rethrows an S3 error whose code
        /// ManageAmazonS3Exception does not handle.
        /// </summary>
        IAmazonS3 GetService()
        {
            if (amazonS3Client != null)
            {
                return amazonS3Client;
            }

            using (new WaitCursor())
            {
                try
                {
                    var config = new AmazonS3Config();
                    // AWS uses the mapped region endpoint, while the other providers use a service
                    // URL, fixed for two of them and taken from ServiceURL for CreditCloud. A
                    // provider value not listed leaves the config at its defaults.
                    switch (this.S3Provider)
                    {
                        case S3ProviderType.AWS:
                            config.RegionEndpoint = S3Manager.AmazonRegionEndpointToRegionEndpoint(this.AmazonRegionEndpoint);
                            break;
                        case S3ProviderType.GreenQloud:
                            config.ServiceURL = "https://s.greenqloud.com";
                            break;
                        case S3ProviderType.HostEurope:
                            config.ServiceURL = "https://cs.hosteurope.de";
                            break;
                        case S3ProviderType.CreditCloud:
                            config.ServiceURL = this.ServiceURL;
                            break;
                    }

                    // The field is set before validation, so a failed listing leaves it assigned
                    // here; Load and Save then overwrite it with the null returned below.
                    amazonS3Client = new AmazonS3Client(this.AccessKeyId, this.SecretAccessKey, config);
                    // Blocks on the async listing so that bad credentials or a wrong endpoint fail
                    // here, before the client is handed to Load or Save.
                    amazonS3Client.ListBucketsAsync().GetAwaiter().GetResult();

                    return amazonS3Client;
                }
                catch (AmazonS3Exception ex)
                {
                    if (this.ManageAmazonS3Exception(ex, "getting S3 Connection and listing buckets"))
                    {
                        return null;
                    }

                    throw;
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the object's text. It returns null when there is no client or when the bucket or
        /// key name is blank, and an empty string when ManageAmazonS3Exception handled an S3 error;
        /// other errors are rethrown.
        /// </summary>
        string Load()
        {
            amazonS3Client = this.GetService();
            if (amazonS3Client == null)
            {
                return null;
            }

            using (new WaitCursor())
            {
                try
                {
                    // This check runs after GetService, so a client is built and validated even
                    // when the names are blank.
                    if (string.IsNullOrWhiteSpace(this.BucketName) || string.IsNullOrWhiteSpace(this.KeyName))
                    {
                        return null;
                    }

                    var request = new GetObjectRequest { BucketName = this.BucketName, Key = this.KeyName };

                    if (OptionManager.Options.IsDebugLevel(DebugLevel.Application_NetworkTraffic))
                    {
                        LogManager.LogDebug($"About to get '{this.KeyName}' from bucket '{this.BucketName}", DebugLevel.Application_NetworkTraffic);
                    }

                    // The response body is copied fully into memory and rewound to position 0
                    // before it is read as text, so the reader starts at the first byte.
                    using (var response = amazonS3Client.GetObjectAsync(request).GetAwaiter().GetResult())
                    {
                        using (var responseStream = response.ResponseStream)
                        {
                            using (var stream = new MemoryStream())
                            {
                                StreamUtils.Copy(responseStream, stream);
                                stream.Position = 0L;
                                using (var reader = new StreamReader(stream))
                                {
                                    return reader.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                catch (AmazonS3Exception ex)
                {
                    if (!this.ManageAmazonS3Exception(ex, "reading an object"))
                    {
                        throw;
                    }
                }
                catch (Exception)
                {
                    throw;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true when the error code is one it reports to the user, which tells Load and
        /// GetService to swallow the error. It returns false for a null exception, an empty code or
        /// any other code, and logs that last case silently. Codes are compared exactly and are
        /// case-sensitive.
        /// </summary>
        bool ManageAmazonS3Exception(AmazonS3Exception amazonS3Exception, string action)
        {
            if (amazonS3Exception == null)
            {
                LogManager.LogError("amazonS3Exception is null");
                return false;
            }

            if (string.IsNullOrEmpty(amazonS3Exception.ErrorCode))
            {
                return false;
            }

            if (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                amazonS3Exception.ErrorCode.Equals("InvalidSecurity") ||
                amazonS3Exception.ErrorCode.Equals("SignatureDoesNotMatch"))
            {
                UIManager.ShowErrorMessage(MsgResources.PleaseCheckTheProvidedAWSCredentials);
                return true;
            }

            if (amazonS3Exception.ErrorCode.Equals("NoSuchBucket"))
            {
                UIManager.ShowErrorMessage(MsgResources.S3BucketNotFound);
                return true;
            }

            if (amazonS3Exception.ErrorCode.Equals("InvalidBucketName"))
            {
                UIManager.ShowErrorMessage(MsgResources.S3InvalidBucketName);
                return true;
            }

            // For a missing object, confirming the prompt uploads an empty body. Either answer
            // counts as handled, so Load then returns an empty string and GetConnections an empty
            // array.
            if (amazonS3Exception.ErrorCode.Equals("NoSuchKey"))
            {
                if (UIManager.ShowOKCancelConfirmationMessage(MsgResources.S3FileNotFoundDoYouWantUsToCreateIt))
                {
                    this.Save(string.Empty);
                }
                return true;
            }

            LogManager.LogSilentError($"An Error, code '{amazonS3Exception.ErrorCode}', occurred when performing '{action}' with the message '{amazonS3Exception.Message}'");
            return false;
        }

        /// <summary>
        /// Errors are reported or logged but never thrown; a failed write is recorded in
        /// lastSaveFailed.
        /// </summary>
        void Save(string content)
        {
            // There is no null check here: if GetService returned null, the upload call throws and
            // the general catch below marks the save as failed.
            amazonS3Client = this.GetService();
            this.lastSaveFailed = false;

            using (new WaitCursor())
            {
                try
                {
                    var req = new PutObjectRequest
                    {
                        AutoCloseStream = true,
                        ContentBody = content,
                        BucketName = this.BucketName,
                        Key = this.KeyName
                    };

                    // Blocks until the upload completes; any exception is caught below and
                    // recorded in lastSaveFailed.
                    amazonS3Client.PutObjectAsync(req).Wait();
                }
                catch (AmazonS3Exception ex)
                {
                    this.lastSaveFailed = true;
                    // The return value is ignored, because the failure is already recorded whether
                    // or not the code was handled.
                    this.ManageAmazonS3Exception(ex, "writing an object");
                }
                catch (Exception ex)
                {
                    this.lastSaveFailed = true;
                    LogManager.LogSilentError(ex);
                }
            }
        }


        #endregion Methods


        #region Drawing

        /// <summary>
        /// The dashboard image comes from a separate ribbon resource, while the large and small
        /// images are rendered from the S3 SVG.
        /// </summary>
        public override Image DashboardImageLarge => ImageResources.RibbonS3Large;

        public override Image ImageLarge => ImageResources.GetSvgLargeImage(SvgNames.S3, ImagePaletteType.defaultMode);

        public override Image ImageSmall => ImageResources.GetSvgSmallImage(SvgNames.S3, ImagePaletteType.defaultMode);

        #endregion Drawing
    }
}
