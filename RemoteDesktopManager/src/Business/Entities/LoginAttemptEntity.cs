/*
 * Records a login attempt: user name, IP address, the client platform and source, and a failure
 * type, built from the caller's values or from a DataRow. ApplicationPlatform, ApplicationSource
 * and FailTypeValue are enum-typed views that read and write the underlying int fields, so both
 * forms stay in step.
 */
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class LoginAttemptEntity
    {
        public LoginAttemptEntity()
        {
            IP = string.Empty;
            UserName = string.Empty;
        }

        /// <summary>
        /// Requires a non-null clientApplicationInfo, since its platform and source are read before
        /// delegating to the four-argument constructor.
        /// </summary>
        public LoginAttemptEntity(string userName, string ip, ClientApplicationInfo clientApplicationInfo) :
            this(userName, ip, clientApplicationInfo.ApplicationPlatform, clientApplicationInfo.ApplicationSource)
        { }

        /// <summary>
        /// Does not chain to the parameterless constructor, so a null userName or ip stays null.
        /// </summary>
        public LoginAttemptEntity(string userName, string ip, ApplicationPlatform applicationPlatform, ApplicationSource applicationSource)
        {
            UserName = userName;
            IP = ip;
            Platform = (int)applicationPlatform;
            Source = (int)applicationSource;
        }

        public DateTime CreationDate { get; set; }

        [DefaultValue(0)]
        public int FailType { get; set; }

        [DefaultValue(0)]
        public int ID { get; set; }

        [DefaultValue("")]
        public string IP { get; set; }

        public int? Platform { get; set; }

        public int? Source { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        /// <summary>
        /// Maps null to and from a null Platform; for example, setting this to null clears
        /// Platform, and the getter then returns null.
        /// </summary>
        public ApplicationPlatform? ApplicationPlatform
        {
            get
            {
                if (Platform != null)
                {
                    return (ApplicationPlatform)Platform.Value;
                }
                return null;

            }
            set
            {
                Platform = value != null ? (int?)(int)value : null;
            }
        }

        public ApplicationSource? ApplicationSource
        {
            get
            {
                if (Source != null)
                {
                    return (ApplicationSource)Source.Value;
                }
                return null;
            }
            set
            {
                Source = value != null ? (int?)(int)value : null;
            }
        }

        public LoginAttemptFailType FailTypeValue
        {
            get
            {
                return (LoginAttemptFailType)FailType;
            }
            set
            {
                FailType = (int)value;
            }
        }

        /// <summary>
        /// IP is filled from the IPAddress column, and Platform and Source are read as non-nullable
        /// ints, so after loading they always hold a value.
        /// </summary>
        public void FromDataRow(DataRow dataRow)
        {
            ID = dataRow.Get<int>("ID");
            IP = dataRow.Get<string>("IPAddress");
            UserName = dataRow.Get<string>("UserName");
            Platform = dataRow.Get<int>("Platform");
            Source = dataRow.Get<int>("Source");
            FailType = dataRow.Get<int>("FailType");

            // CreationDate is set only when the column yields a value; otherwise the current value
            // is kept, which is DateTime.MinValue on a new instance.
            DateTime? d = dataRow.Get<DateTime?>("CreationDate");

            if (d != null)
            {
                CreationDate = d.Value;
            }
        }

    }
}
