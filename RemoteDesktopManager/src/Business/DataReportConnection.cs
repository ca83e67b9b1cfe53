/*
 * Holds the settings of a data report connection: provider and source types, a connection string,
 * query, host, URL, domain, credentials and a list of report parameters. The connection string and
 * password are kept encrypted in SafeConnectionString and SafePassword, which are what XML
 * serialization writes. The plain ConnectionString and Password properties are marked XmlIgnore
 * and decrypt or encrypt on each access with the key from GetTdesKey. When ServiceLocator has a
 * credential updater, setting UserName or Password also rewrites that credential inside the
 * connection string, so those setters read and then replace ConnectionString. Clone gives the copy
 * its own parameter list, and the SetField overrides push domain, user and password values for
 * DataReport connections.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json;
using ComponentModel = System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataReportConnection : BaseConnection
    {
        /// <summary>
        /// Password is assigned through its setter, which reads ConnectionString;
        /// SafeConnectionString is still null here, so the getter returns empty and any updater
        /// sees an empty string. The user name is written to the backing field directly, so the
        /// updater is not involved for it.
        /// </summary>
        public DataReportConnection()
        {
            this.Password = string.Empty;
            this.Domain = string.Empty;
            this.username = string.Empty;
            this.Url = string.Empty;
            this.Host = string.Empty;
            this.ConnectionString = string.Empty;
            this.Query = string.Empty;
        }

        [XmlIgnore]
        public string ConnectionString
        {
            get
            {
				// A null or empty stored value yields an empty string without calling
				// DecryptBasic.
				if (string.IsNullOrEmpty(this.SafeConnectionString))
				{
					return string.Empty;
				}
				return Managers.EncryptionManager.DecryptBasic(this.SafeConnectionString, GetTdesKey());
            }
            set
            {
                // Empty input is stored as empty rather than encrypted, which the getter's empty
                // check turns back into an empty string.
                if(string.IsNullOrEmpty(value))
                {
                    this.SafeConnectionString = string.Empty;
                    return;
                }
                this.SafeConnectionString = Managers.EncryptionManager.EncryptBasic(value, GetTdesKey());
            }
        }

        /// <summary>
        /// XmlSerializer honours DefaultValue, so the property is left out of the XML while it
        /// equals SqlDataProvider.
        /// </summary>
        [ComponentModel.DefaultValue(ConnectionStringDataProviderType.SqlDataProvider)]
        public ConnectionStringDataProviderType DataProviderType { get; set; }

        [ComponentModel.DefaultValue(ConnectionStringDataSourceType.SqlDataSource)]
        public ConnectionStringDataSourceType DataSourceType { get; set; }

        private List<DataReportParameter> dataReportParameters = new List<DataReportParameter>();
        [XmlIgnore]
        public bool DataReportParametersSpecified
        {
            get
            {
                return this.DataReportParameters_HasValue();
            }
            set
            {
                // does nothing but we need it for the serializer
            }
        }
        /// <summary>
        /// The getter hands out a new array on each call, so changing that array does not touch the
        /// list. The setter replaces the whole contents, and null leaves the list empty.
        /// </summary>
        public DataReportParameter[] DataReportParameters
        {
            get
            {
                return this.dataReportParameters.ToArray();
            }
            set
            {
                this.dataReportParameters.Clear();

                if (value == null)
                {
                    return;
                }

                foreach (var item in value)
                {
                    this.dataReportParameters.Add(item);
                }
            }
        }

		/// <summary>
		/// Clones each parameter into a fresh list so a copy made by Clone shares no parameter
		/// objects with this one.
		/// </summary>
		private List<DataReportParameter> DeepCopyDataReportParameters()
		{
			List<DataReportParameter> list = new List<DataReportParameter>();
			foreach (DataReportParameter dataReportParameter in this.dataReportParameters)
			{
				list.Add(dataReportParameter.Clone());
			}
			return list;
		}

        public bool DataReportParameters_HasValue()
        {
            return this.dataReportParameters.Count > 0;
        }

        [ComponentModel.DefaultValue("")]
        public string Domain { get; set; }

        [ComponentModel.DefaultValue(false)]
        public bool FitColumnsToContent { get; set; }

        [ComponentModel.DefaultValue("")]
        public string Host { get; set; }

        [XmlIgnore]
        public string Password
        {
            get
            {
				if (string.IsNullOrEmpty(this.SafePassword))
				{
					return string.Empty;
				}
				return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetTdesKey());
            }
            set
            {
				// The updater is asked to write the new password into the current connection
				// string under its PasswordKey. With no updater, or an empty result, only
				// SafePassword changes, and empty input stays empty. Otherwise the rewritten
				// connection string is stored first and then the password is encrypted as given.
				string filteredConnectionString = string.Empty;
				ConnectionStringCredentialUpdater credentialUpdater = ServiceLocator.ConnectionStringCredentialUpdater;
				if (credentialUpdater != null)
				{
					filteredConnectionString = credentialUpdater.UpdateCredential(this.ConnectionString, credentialUpdater.PasswordKey, value, this.DataProviderType);
				}
				if (string.IsNullOrEmpty(filteredConnectionString))
				{
					this.SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetTdesKey());
					return;
				}
				this.ConnectionString = filteredConnectionString;
				this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetTdesKey());
            }
        }

        [ComponentModel.DefaultValue("")]
        public string Query { get; set; }

        [ComponentModel.DefaultValue("")]
        public string SafeConnectionString { get; set; }

        [ComponentModel.DefaultValue("")]
        public string SafePassword { get; set; }

        [ComponentModel.DefaultValue(false)]
        public bool ShowParametersInReportHeader { get; set; }

        [ComponentModel.DefaultValue("")]
        public string Url { get; set; }

		string username;
        [ComponentModel.DefaultValue("")]
        public string UserName
        {
            get
            {
                return this.username;
            }
            set
            {
				// Without an updater the name is stored as given and the connection string is
				// untouched.
				if (ServiceLocator.ConnectionStringCredentialUpdater == null)
				{
					this.username = value;
					return;
				}
				// The updater writes the name under UserNameKey. An empty result leaves the
				// connection string as it was and sets the stored name to empty; otherwise both
				// the connection string and the name are replaced.
				string filteredConnectionString = ServiceLocator.ConnectionStringCredentialUpdater.UpdateCredential(this.ConnectionString, ServiceLocator.ConnectionStringCredentialUpdater.UserNameKey, value, this.DataProviderType);
				if (string.IsNullOrEmpty(filteredConnectionString))
				{
					this.username = string.Empty;
					return;
				}
				this.ConnectionString = filteredConnectionString;
				this.username = value;
            }
        }

		/// <summary>
		/// Supplies the key for every EncryptBasic and DecryptBasic call in this class; values
		/// encrypted under another key would not decrypt to their original text.
		/// </summary>
		private static string GetTdesKey()
		{
			return "DATA_REPORT_TDES_KEY_PLACEHOLDER";
		}

		/// <summary>
		/// UserName and Password are cleared through their setters, so with an updater present the
		/// credentials are also rewritten in the connection string.
		/// </summary>
		public override void Clear()
		{
			this.Domain = string.Empty;
			this.UserName = string.Empty;
			this.Password = string.Empty;
		}

		/// <summary>
		/// Runs the base clearing first, then empties the password through its setter.
		/// </summary>
		public override void ClearCredentials()
		{
			base.ClearCredentials();
			this.Password = string.Empty;
		}

        /// <summary>
        /// MemberwiseClone copies field references, so the parameter list is replaced to keep the
        /// copy's parameters independent. The encrypted strings can be shared because strings are
        /// immutable.
        /// </summary>
        public DataReportConnection Clone()
        {
            DataReportConnection clone = this.MemberwiseClone() as DataReportConnection;

            if (clone != null)
            {
                clone.dataReportParameters = this.DeepCopyDataReportParameters();
            }

            return clone;
        }

        /// <summary>
        /// A null argument leaves all three values unchanged. The connection string goes through
        /// the ConnectionString setter and is stored encrypted.
        /// </summary>
        public void SetConnectionString(DataConnectionString connectionString)
        {
            if (connectionString == null)
            {
                return;
            }

            this.DataProviderType = connectionString.DataProviderType;
            this.DataSourceType = connectionString.DataSourceType;
            this.ConnectionString = connectionString.ConnectionString;
        }

        /// <summary>
        /// Returns a new snapshot carrying the decrypted connection string; later edits to the
        /// snapshot do not flow back to this connection.
        /// </summary>
        public DataConnectionString GetDataConnectionString()
        {
            return new DataConnectionString()
            {
                DataProviderType = this.DataProviderType, 
                DataSourceType = this.DataSourceType, 
                ConnectionString = this.ConnectionString
            };
        }

        /// <summary>
        /// Builds the same snapshot as GetDataConnectionString.
        /// </summary>
        public DataConnectionString RetrieveDataConnectionString()
        {
            return new DataConnectionString()
            {
                DataProviderType = this.DataProviderType,
                DataSourceType = this.DataSourceType,
                ConnectionString = this.ConnectionString
            };
        }

		/// <summary>
		/// Accepts only DataReport connections with a non-null value and returns false otherwise.
		/// The value always goes to Domain, whatever fieldName holds.
		/// </summary>
		protected internal override bool SetField(Connection baseConnection, ConnectionType type, string fieldName, string value)
		{
			bool result;
			if (type != ConnectionType.DataReport)
			{
				result = false;
			}
			else
			{
				string text = value;
				if (text == null)
				{
					result = false;
				}
				else
				{
					this.Domain = text;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Same checks as SetField. The value goes through the Password setter, so the connection
		/// string may be rewritten as well.
		/// </summary>
		protected internal override bool SetFieldPassword(Connection baseConnection, ConnectionType type, string fieldName, string value)
		{
			bool result;
			if (type != ConnectionType.DataReport)
			{
				result = false;
			}
			else
			{
				string text = value;
				if (text == null)
				{
					result = false;
				}
				else
				{
					this.Password = text;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Same checks as SetField. The value goes through UserName, so an empty updater result
		/// leaves the name empty even when a value was passed.
		/// </summary>
		protected internal override bool SetFieldUser(Connection baseConnection, ConnectionType type, string fieldName, string value)
		{
			bool result;
			if (type != ConnectionType.DataReport)
			{
				result = false;
			}
			else
			{
				string text = value;
				if (text == null)
				{
					result = false;
				}
				else
				{
					this.UserName = text;
					result = true;
				}
			}
			return result;
		}

	}
}
