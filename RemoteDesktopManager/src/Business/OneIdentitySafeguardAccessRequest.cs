/*
 * Plain data holder for one access request: the requested account and its asset, the asset
 * platform, the requester, the request and account request types, the state and two timestamps. It
 * has no logic, and every property is freely settable and starts at its type's default.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardAccessRequest
    {
        public string AccessRequestType {
            get;
            set;
        }

        public int AccountAssetId {
            get;
            set;
        }

        public string AccountAssetName {
            get;
            set;
        }

        public int AccountId {
            get;
            set;
        }

        public string AccountName {
            get;
            set;
        }

        public string AccountRequestType {
            get;
            set;
        }

        public string AssetPlatformDisplayName {
            get;
            set;
        }

        public string AssetPlatformType {
            get;
            set;
        }

        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue rather than null; the same
        /// holds for RequestedFor.
        /// </summary>
        public DateTime ExpiresOn {
            get;
            set;
        }

        /// <summary>
        /// Unlike the numeric account and asset ids, the request id is a string.
        /// </summary>
        public string Id {
            get;
            set;
        }

        public DateTime RequestedFor {
            get;
            set;
        }

        public string RequesterDisplayName {
            get;
            set;
        }

        public string RequesterUsername {
            get;
            set;
        }

        public string State {
            get;
            set;
        }

        public OneIdentitySafeguardAccessRequest()
        {
        }
    }
}
