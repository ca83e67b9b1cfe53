/*
 * Holds the string keys used as binding names as constants, so all callers share one spelling.
 * Each value is its constant's name in mixed case, except URL.
 */
using System;

namespace Client
{
    /// <summary>
    /// Holds only constants and keeps no state.
    /// </summary>
    public class BindingNames
    {
        public const string ALTERNATEHOSTS = "AlternateHosts";
        public const string ATTACHMENTCOUNT = "AttachmentCount";
        public const string BIRTHDAY = "Birthday";
        public const string COMPANY = "Company";        
        public const string CONNECTIONIDENTIFICATION = "ConnectionIdentification";
        public const string CONNECTIONTYPE = "ConnectionType";
        public const string CUSTOMFIELD1 = "CustomField1";
        public const string CUSTOMFIELD2 = "CustomField2";
        public const string CUSTOMFIELD3 = "CustomField3";
        public const string DESCRIPTION = "Description";
        public const string DETAILS = "Details";
        public const string DOMAIN = "Domain";
        public const string DYNAMICCREDENTIAL = "DynamicCredential";
        public const string EXPIRATION = "Expiration";
        public const string HOST = "Host";       
        /// <summary>
        /// Keys are case sensitive, so IPADDRESS must be bound as "IPAddress" and not in upper
        /// case.
        /// </summary>
        public const string IPADDRESS = "IPAddress";
        public const string LASTINVENTORYLOAD = "LastInventoryLoad";
        public const string MAC = "MAC";
        public const string MODELINFORMATION = "ModelInformation";
        public const string NAME = "Name";
        public const string OS = "OS";
        public const string PARAMETER = "Parameter";        
        public const string PERMISSION = "Permission";
        public const string PORT = "Port";
        public const string RACK = "Rack";
        public const string SECURITY = "Security";
        public const string SERIAL = "Serial";
        public const string SITE = "Site";
        public const string SPECIFICSETTINGS = "SpecificSettings";
        public const string STATUS = "Status";
        public const string STATUSMESSAGE = "StatusMessage";
        public const string TAG = "Tag";
        public const string TASKCOUNT = "TaskCount";
        public const string TYPE = "Type";
        /// <summary>
        /// URL maps to "HostURL", not "URL", so anything bound through this constant uses the key
        /// HostURL.
        /// </summary>
        public const string URL = "HostURL";
        public const string USERNAME = "UserName";
        public const string VERSION = "Version";
    }
}
