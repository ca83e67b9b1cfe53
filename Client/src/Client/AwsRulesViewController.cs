/*
 * Fetches the account's Route 53 Resolver rules through AwsManager.GetRules and shows them in the
 * acRules array controller. Each ResolverRule is wrapped in a private Item whose exported keys
 * serve as binding paths for the view's columns. An error with a non-empty error code shows a
 * message and returns before the content is touched. A null or empty result clears the rows.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Amazon.Route53Resolver.Model;
using Daldevel.RemoteDesktopManager.Business.Aws;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;


namespace Client
{
    [Register("AwsRulesViewController")]
    public partial class AwsRulesViewController : BaseViewController, IEmbeddedAwsPanel
    {
        /// <summary>
        /// Native-handle constructor, used when the runtime wraps an existing Objective-C instance.
        /// </summary>
        public AwsRulesViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AwsRulesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the view from the nib of the same name in the main bundle.
        /// </summary>
        public AwsRulesViewController() : base("AwsRulesViewController", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Casts base.View to the nib's AwsRulesView; the cast throws if the nib's root view is
        /// another class.
        /// </summary>
        public new AwsRulesView View
        {
            get { return (AwsRulesView)base.View; }
        }

        public void LoadDataInControls(AwsManager.AwsApiCallInfo awsApiCallInfo)
        {
            AwsManager.AwsErrorInfo awsErrorInfo;
            var resourceRuleCollection = AwsManager.GetRules(awsApiCallInfo, out awsErrorInfo);
            // An error object with a null or empty ErrorCode does not stop the load, so whatever
            // rules came back are still shown.
            if (awsErrorInfo != null)
            {
                if (!string.IsNullOrEmpty(awsErrorInfo.ErrorCode))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheServerReturnedAnError, awsErrorInfo.Message);
                    return;
                }
            }

            // On a null or empty result the controller's content is cleared, so no rows from
            // an earlier load stay visible.
            if (resourceRuleCollection == null || resourceRuleCollection.Count <= 0)
            {
                acRules.Content = new NSMutableArray();
                return;
            }

            // One Item per rule, kept in the order GetRules returned them.
            var list = new List<Item>();
            foreach (var rulesCollection in resourceRuleCollection)
            {
                list.Add(new Item(rulesCollection));
            }

            // The content is replaced with a new array rather than edited in place, so the
            // controller drops all rows from the previous load.
            NSMutableArray nsArray = new NSMutableArray();
            nsArray.AddObjects(list.ToArray());
            acRules.Content = nsArray;
        }

        /// <summary>
        /// Adapter that exposes ResolverRule fields under key-value coding names, so the array
        /// controller's bindings can read them.
        /// </summary>
        private class Item : NSObject
        {
            private ResolverRule item;
            public Item(ResolverRule item)
            {
                this.item = item;
            }

            [Export("name")]
            private string Name
            {
                get { return item.Name; }
            }

            [Export("id")]
            private string ID
            {
                get { return item.Id; }
            }

            [Export("status")]
            private string Status
            {
                get { return item.Status; }
            }

            /// <summary>
            /// The column labelled outbound endpoint shows the rule's resolver endpoint ID.
            /// </summary>
            [Export("outboundEndpoint")]
            private string OutboundEndpoint
            {
                get { return item.ResolverEndpointId; }
            }

            [Export("type")]
            private string Type
            {
                get { return item.RuleType; }
            }

            [Export("sharingStatus")]
            private string SharingStatus
            {
                get { return item.ShareStatus; }
            }

            [Export("owner")]
            private string Owner
            {
                get { return item.OwnerId; }
            }

            [Export("domainName")]
            private string DomainName
            {
                get { return item.DomainName; }
            }

            [Export("targetIps")]
            private string TargetIps
            {
                // Shows how many target IPs the rule has, not the addresses: two targets display
                // "2", and a null list displays an empty string.
                get { return item.TargetIps != null ? item.TargetIps.Count.ToString() : string.Empty; }
            }
        }
    }
}
