/*
 * Base for one embedded browser page: it holds the connection, pager, favicon slot, starting Url
 * and auto-login state that subclasses fill in, and reports which features the page supports.
 * SubmitedTimeoutExpired combines SubmitedDate with the connection's ResubmitTimeout to decide
 * whether another automatic fill may run.
 */
using System;
using Client;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Wrappers;
using Foundation;
using TabPage = Client.TabPage<Client.BaseViewController>;

namespace Daldevel.RemoteDesktopManager
{
    public class EmbeddedWebBrowserPageViewController : BaseViewController
    {
        public EmbeddedWebBrowserPageViewController(string nibName) : base(nibName, NSBundle.MainBundle)
        { }

        /// <summary>
        /// False without a web connection, otherwise whatever the connection reports for auto-fill.
        /// </summary>
        public bool SupportAutoFillLogin
        {
            get
            {
                if (this.WebConnection == null )
                    return false;
                
                return WebConnection.CanAutoFill;
            }
        }

        /// <summary>
        /// True only when the connection has a non-empty after-connection typing macro.
        /// </summary>
        public bool SupportTypingMacro
        {
            get
            {                

                if (this.Connection == null)
                    return false;

                return !String.IsNullOrEmpty(this.Connection.Events.AfterConnectionTypingMacro);
            }
        }

        protected bool AlreadySubmited { get; set; }
      
        protected Connection Connection { get; set; }
        protected EmbeddedWebBrowserPagerViewController FreEmbeddedWebBrowserPager { get; set; }
        protected Int32 ImageIndex { get; set; }
        protected Core.Graphics.ImageList ImageList { get; set; }
        protected DateTime? SubmitedDate { get; set; }
        /// <summary>
        /// WebConnection is read without a null check. A timeout of 0 or no submit yet gives true;
        /// with 30 s and a submit 31 s ago it gives true, and 10 s ago gives false.
        /// </summary>
        protected bool SubmitedTimeoutExpired
        {
            get
            {
                if (WebConnection.ResubmitTimeout == 0)
                    return true;

                if (!SubmitedDate.HasValue)
                    return true;

                return (DateTime.Now - SubmitedDate.GetValueOrDefault()).TotalSeconds > WebConnection.ResubmitTimeout;
            }
        }
        protected TabPage TabPage { get; set; }
        protected string Url { get; set; }
        protected IWebConnection WebConnection { get; set; }

        public virtual bool Connect()
        {
            return false;
        }

        public virtual void Disconnecting()
        {

        }

        public void ExecuteTypingMacro()
        {
            bool mav = SupportTypingMacro;
        }

        public virtual void FocusContent()
        {
        }

        public override bool Release()
        {
            // When the base refuses, the pager reference is kept and false is returned.
            if (!base.Release())
            {
                return false;
            }

            this.FreEmbeddedWebBrowserPager = null;
            return true;
        }


        protected virtual void ResetStatus()
        {

        }

    }
}
