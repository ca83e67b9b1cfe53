/*
 * Base controller for one embedded browser page, holding the state its subclasses share: the
 * connection, web settings, favicon slot, pager and the auto-login submit record. Its virtual
 * hooks do nothing or return false here so that each engine's subclass can override them. Release
 * drops the pager reference only after the base release succeeds.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Frames.Embedded;
using Core.Graphics;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedWebBrowserPageViewController : BaseViewController
    {
	    protected bool AlreadySubmited { get; set; }
		protected Connection Connection { get; set; }
		protected EmbeddedWebBrowserPagerViewController FreEmbeddedWebBrowserPager { get; set; }
		protected int ImageIndex { get; set; }
		protected ImageList ImageList { get; set; }
		protected DateTime? SubmitedDate { get; set; }
		/// <summary>
		/// True when no resubmit timeout is set (0), when nothing has been submitted yet, or when
		/// more than ResubmitTimeout seconds have passed since SubmitedDate. For example, a timeout
		/// of 30 with a submit 45 s ago gives true. WebConnection must be non-null.
		/// </summary>
		protected bool SubmitedTimeoutExpired
		{
			get
			{
				if (WebConnection.ResubmitTimeout == 0)
				{
					return true; //ignore the timeout value
				}
				if (SubmitedDate == null)
				{
					return true;
				}
				return (DateTime.Now - SubmitedDate.GetValueOrDefault()).TotalSeconds > WebConnection.ResubmitTimeout;
			}
		}

	    protected TabPage TabPage { get; set; }
		protected string Url { get; set; }
		protected IWebConnection WebConnection { get; set; }

	    public EmbeddedWebBrowserPageViewController(string nibName) : base(nibName, NSBundle.MainBundle)
        {

        }

        public virtual bool Connect()
        {
	        return false;
        }
        public virtual void Disconnecting()
        {

        }

        /// <summary>
        /// Returns false instead of throwing when no web settings are attached.
        /// </summary>
        public bool SupportAutoFillLogin
        {
            get
            {
                if (WebConnection == null)
                    return false;
                return WebConnection.CanAutoFill;
            }
        }

        public bool SupportTypingMacro
        {
            get 
            {
                if (Connection == null)
                    return false;
                return !string.IsNullOrEmpty(Connection.Events.AfterConnectionTypingMacro);
            }
        }

        public void ExecuteTypingMacro()
        {
            var prevFocus = SupportTypingMacro;
        }

        public virtual void FocusContent()
        {

        }

        public override bool Release()
		{
			if (!base.Release())
			{
				return false;
			}

			FreEmbeddedWebBrowserPager = null;

			return true;
		}
        protected virtual void ResetStatus()
        {
            
        }

	}
}
