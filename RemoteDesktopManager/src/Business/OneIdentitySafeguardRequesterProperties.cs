/*
 * Request settings for a requester: whether a custom duration is allowed, a default and a maximum
 * release duration each split into days, hours and minutes, and three Require flags. The class
 * only stores values: nothing here combines the day, hour and minute parts, or checks the default
 * against the maximum.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardRequesterProperties
    {
        public bool AllowCustomDuration {
            get;
            set;
        }

        public int DefaultReleaseDurationDays {
            get;
            set;
        }

        public int DefaultReleaseDurationHours {
            get;
            set;
        }

        public int DefaultReleaseDurationMinutes {
            get;
            set;
        }

        public int MaximumReleaseDurationDays {
            get;
            set;
        }

        public int MaximumReleaseDurationHours {
            get;
            set;
        }

        public int MaximumReleaseDurationMinutes {
            get;
            set;
        }

        public bool RequireReasonCode {
            get;
            set;
        }

        public bool RequireReasonComment {
            get;
            set;
        }

        public bool RequireServiceTicket {
            get;
            set;
        }

        public OneIdentitySafeguardRequesterProperties()
        {
        }
    }
}
