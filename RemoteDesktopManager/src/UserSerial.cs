/*
 * Declares small entity classes and enums for license serials and assignments, console password
 * state, invoice data and syslog sender settings. They are data holders only; the one method,
 * IsAssigned, returns IsMember.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    public enum LicenseEditMethod
    {
        New=0,
        Edit=1,
        User=2,
        /// <summary>
        /// None is implicitly 3, after the explicit New, Edit and User values, and each later
        /// member adds one.
        /// </summary>
        None,
        Add,
        Assign,
        Assignment,
        General,
        Modification,
        Undo,
    }
}

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [AngularModelGenerator]
    public class UserSerial
    {
        public UserSerial()
        {
            Serial = String.Empty;
        }

        public UserSerial(string serial)
        {
            // A null serial becomes an empty string. The setter can still assign null later.
            Serial = serial ?? String.Empty;
        }

        /// <summary>
        /// DefaultValue is metadata only and does not set the property; the constructors set the
        /// empty string themselves.
        /// </summary>
        [DefaultValue("")]
        public string Serial { get; set; }
    }
}

namespace Daldevel.RemoteDesktopManager
{
	public enum DPSConsolePasswordState
	{
		Uninitialized,
		Initialized,
        /// <summary>
        /// Implicitly 2, after Uninitialized = 0 and Initialized = 1.
        /// </summary>
        PasswordDisabled
	}
}

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	public class DPSConsolePassword
	{
		public DPSConsolePassword()
		{
		}
        public string PasswordSaved { get; set; }
        public DPSConsolePasswordState PasswordState { get; set; }
	}
}

namespace Daldevel.RemoteDesktopManager
{
    public enum SupportDPSConsolePassword
    {
        False,
        True,
        ConnectionStringNotSetCorrectly
    }
}

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [AngularModelGenerator(Includes = new int[] { 1 }) ]
    public class CloudStripeInvoiceInformationEntity
    {
        public CloudStripeInvoiceInformationEntity()
        {
        }

        public string PeriodEnd { get; set; }
        public int Total { get; set; }
    }

    [AngularModelGenerator]
    public class LicenseAssignmentEntity
    {
        public LicenseAssignmentEntity()
        {
        }

        public string Description { get; set; }
        public bool HasActiveLicenseForSameProduct { get; set; }
        public bool IsAdministrator { get; set; }
        public bool IsMember { get; set; }
        public string Name { get; set; }
        public string Serial { get; set; }
        public Guid UserId { get; set; }
        public Guid? LinkedUserId { get; set; }
        public bool IsPrimaryLinkedAccountID { get; set; }
        public Daldevel.Drawing.Image SmallImage { get; set; }

        /// <summary>
        /// Whether the user holds this licence.
        /// </summary>
        public bool IsAssigned() => IsMember;
    }

    public class SysLogSettings
    {
        public SysLogSettings()
        {
        }

        public bool SyslogServerEnabled { get; set; }
        public string SyslogServerHostName { get; set; }
        /// <summary>
        /// Nothing sets a default here, so an unset port reads 0 and an unset protocol reads Udp,
        /// the enum's zero value.
        /// </summary>
        public int SyslogServerPort { get; set; }
        public SyslogSenderProtocol SyslogServerProtocol { get; set; }
    }

    public enum SyslogSenderProtocol
    {
        /// <summary>
        /// Udp is 0 and Tcp is 1.
        /// </summary>
        Udp,
        Tcp,
    }
}
