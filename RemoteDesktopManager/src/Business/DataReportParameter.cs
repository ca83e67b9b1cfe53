using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Class to save the parameter definition
    /// </summary>
    [Serializable]
    public class DataReportParameter
    {
        /// <summary>
        /// Default construtor
        /// </summary>
        public DataReportParameter()
        {
            this.ParameterNumber = 0;
            this.ParameterDataType = DataReportParamDataType.Unused;
            this.ParameterLabel = String.Empty;
            this.ParameterDefaultValue = String.Empty;
        }

        /// <summary>
        /// This method is used to clone the object
        /// </summary>
        public DataReportParameter Clone()
        {
            // This is a shallow copy. The clone shares SafeParamDefault, so it decrypts to the
            // same default value.
            DataReportParameter newParam = this.MemberwiseClone() as DataReportParameter;

            return newParam;
        }

        /// <summary>
        /// Value of the data type of the parameter
        /// </summary>
        [DefaultValue(DataReportParamDataType.Unused)]
        public DataReportParamDataType ParameterDataType
        {
            get;
            set;
        }

        /// <summary>
        /// Default value of the parameter
        /// </summary>
        [XmlIgnore]
        public string ParameterDefaultValue
        {
            get
            {
                // An empty stored value reads as empty, never null, and Decrypt is skipped.
                if (string.IsNullOrEmpty(this.SafeParamDefault))
                    return string.Empty;
                else
                    return Managers.EncryptionManager.DecryptBasic(this.SafeParamDefault, GetPasswordHashKey());
            }
            set
            {
                // A null or empty default stores an empty string. Anything else is saved only in
                // encrypted form in SafeParamDefault.
                if (String.IsNullOrEmpty(value))
                {
                    this.SafeParamDefault = String.Empty;
                }
                else
                {
                    this.SafeParamDefault = Managers.EncryptionManager.EncryptBasic(value, GetPasswordHashKey());
                }
            }
        }

        /// <summary>
        /// Parameter Label text
        /// </summary>
        [DefaultValue("")]
        public string ParameterLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Parameter Name
        /// </summary>
        public string ParameterName
        {
            get;
            set;
        }

        /// <summary>
        /// Parameter Number witch compare to the Position Placeholder
        /// </summary>
        [DefaultValue(0)]
        public int ParameterNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Used to save the encrypted default parameter
        /// </summary>
        [DefaultValue("")]
        public string SafeParamDefault
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the key used to encrypt the default value.
        /// </summary>
        private static string GetPasswordHashKey()
        {
            // This key is separate from the connection key. Values encrypted under one cannot be
            // read with the other.
            return "REPORT_PARAMETER_HASH_KEY_PLACEHOLDER";
        }
    }
}
