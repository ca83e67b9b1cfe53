/*
 * Shows the release notes of available updates in a web view, newest version first. It also
 * exposes the application name and the current and newest version strings by key for the nib's
 * bindings. The constructor sorts the posts. AwakeFromNib retitles the host dialog's buttons when
 * a dialog host exists, installs delegates that restrict navigation and remove the context menu,
 * and then loads HTML built from each post's title and description.
 */
using System;
using System.Linq;
using System.Text;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using ObjCRuntime;
using WebKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("UpdateAvailableViewController")]
	public class UpdateAvailableViewController : BaseViewController
	{
	    public UpdateAvailableViewController (nint handle) : base (handle)
	    {
	    }

	    [Export ("initWithCoder:")]
	    public UpdateAvailableViewController (NSCoder coder) : base (coder)
	    {
	    }

	    public UpdateAvailableViewController(UpdatePost[] updatePosts) : base(nameof(UpdateAvailableView), NSBundle.MainBundle)
	    {
	        // Sorts the caller's array in place in descending order. Versions 2.1, 2.3 and 2.2
	        // become 2.3, 2.2 and 2.1, so index 0 holds the newest version.
	        Array.Sort(updatePosts, (a, b) => b.Detail.Version.CompareTo(a.Detail.Version));

	        _updatePosts = updatePosts;
	    }

	    [Outlet]
	    WebKit.WebView wvReleaseNotes { get; set; }

	    void ReleaseDesignerOutlets ()
	    {
	        if (this.wvReleaseNotes != null) {
	            this.wvReleaseNotes.Dispose ();
	            this.wvReleaseNotes = null;
	        }
	    }

	    private readonly UpdatePost[] _updatePosts;

	    [Export("applicationName")]
	    public string ApplicationName => ApplicationManager.Descriptor.ApplicationName;

	    [Export("currentVersionString")]
	    public string CurrentVersionString => string.Format(UIResources.lblVersionX, Kernel.SystemService.AssemblyVersion);

	    /// <summary>
	    /// Exported for binding. In this controller it is always false.
	    /// </summary>
	    [Export("isBeta")]
	    public bool IsBeta => false;

	    [Export("newVersionString")]
	    public string NewVersionString
	    {
	        get
	        {
	            // After the constructor's sort, the first post is the newest. An empty array gives
	            // an empty string.
	            UpdatePost post = _updatePosts.FirstOrDefault();
	            return post == null ? string.Empty : string.Format(UIResources.lblVersionX, post.Detail.VersionString);
	        }
	    }

	    public new UpdateAvailableView View
	    {
	        get { return (UpdateAvailableView) base.View; }
	    }

	    public override void AwakeFromNib()
	    {
	        base.AwakeFromNib();

	        // The buttons are retitled only when the controller is hosted in a dialog.
	        if (DialogHost != null)
	        {
	            DialogHost.OKButton.Title = UIResources.butDownload;
	            DialogHost.CancelButton.Title = UIResources.butClose;
	        }

	        // The delegates are set before loading, so the initial HTML load already goes through
	        // the navigation policy.
	        wvReleaseNotes.PolicyDelegate = new WebPolicyDelegate();
	        wvReleaseNotes.UIDelegate = new WebUIDelegate();

	        wvReleaseNotes.MainFrame.LoadHtmlString(FormatReleaseNotes(), null);
	    }

	    /// <summary>
	    /// Concatenates each post's bold title, a newline and its description as raw HTML, in the
	    /// sorted order.
	    /// </summary>
	    private string FormatReleaseNotes()
	    {
	        StringBuilder formattedText = new StringBuilder();

	        foreach (UpdatePost updatePost in _updatePosts)
	        {
	            formattedText.AppendFormat("<strong>{0}</strong>", updatePost.Title);
	            formattedText.AppendLine();
	            formattedText.Append(updatePost.Description);
	        }

	        return formattedText.ToString();
	    }

	    private class WebPolicyDelegate : WebKit.WebPolicyDelegate
	    {
	        public override void DecidePolicyForNavigation(WebView webView, NSDictionary actionInformation, NSUrlRequest request, WebFrame frame, NSObject decisionToken)
	        {
	            // Only navigations of type Other (the initial page load) are allowed. Any other
	            // type, such as a clicked link, or a missing key, is ignored.
	            if ((actionInformation.ValueForKey("WebActionNavigationTypeKey".ToNSString()) as NSNumber)?.Int32Value == (int)WebNavigationType.Other)
	            {
	                // The decision token is a policy listener: use lets the load proceed, while
	                // ignore drops it.
	                decisionToken.PerformSelector(new Selector("use"), null, 0);
	            }
	            else
	            {
	                decisionToken.PerformSelector(new Selector("ignore"), null, 0);
	            }
	        }
	    }

	    private class WebUIDelegate : WebKit.WebUIDelegate
	    {
	        /// <summary>
	        /// Returning null leaves the release notes without a context menu.
	        /// </summary>
	        public override NSMenuItem[] UIGetContextMenuItems(WebView sender, NSDictionary forElement, NSMenuItem[] defaultMenuItems)
	        {
	            return null;
	        }
	    }
	}
}
