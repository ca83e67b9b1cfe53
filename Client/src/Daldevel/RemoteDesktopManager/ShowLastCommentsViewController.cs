/*
 * Shows recent comments in a table loaded from the ShowLastCommentsView nib and returns the one
 * the user picks. The engine constructor copies the strings into Comment objects. AwakeFromNib
 * hands these to the acComments array controller, whose selection drives CurrentComment. Clicking
 * OK, or double-clicking a row, stores the selected text in LastCommentSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ShowLastCommentsViewController")]
    public class ShowLastCommentsViewController : Client.BaseViewController
    {
        /// <summary>
        /// Filled in the constructor and handed to acComments only in AwakeFromNib, once the
        /// outlets are connected.
        /// </summary>
        private readonly List<Comment> list = new List<Comment>();

        public ShowLastCommentsViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ShowLastCommentsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Copies at most MaxItem entries from the SELROVIA list, in stored order, into Comment objects
        /// for the array controller.
        /// </summary>
        public ShowLastCommentsViewController(ConnectionEngine engine, SELROVIAStrings lastCommentsUsed) 
            : base(engine, "ShowLastCommentsView", NSBundle.MainBundle)
        {
            List<string> lastComments = lastCommentsUsed.Values;
            IEnumerable<string> commentsEnumerable = new List<string>();
            int nbRequest = 0;
            foreach (var comment in lastComments)
            { 
                ((List<string>)commentsEnumerable).Add(comment);
                nbRequest++;
                // The counter is raised before the check, so a MaxItem of 0 or less never matches
                // and every value is copied. With five values and a MaxItem of 3, the first three
                // are kept.
                if (nbRequest == lastCommentsUsed.MaxItem)
                {
                    break;
                }
            }

            foreach (var comment in commentsEnumerable)
            {
                list.Add(new Comment(comment));
            }

        }

        public string LastCommentSelected { get; set; }

        public new ShowLastCommentsView View => (ShowLastCommentsView)base.View;

        /// <summary>
        /// Returns the first selected object, or null when nothing is selected.
        /// </summary>
        private Comment CurrentComment
        {
            get
            {
                if (acComments.SelectedObjects == null || acComments.SelectedObjects.Length < 1)
                    return null;

                return acComments.SelectedObjects[0] as Comment;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.butLastComments;

            EventSubscriptionHandler.RegisterEventHandler(DoubleClick, eventHandler => tvComments.DoubleClick += eventHandler, eventHandler => tvComments.DoubleClick -= eventHandler);

            // An empty list leaves the controller's content as the nib set it.
            if (list.Count > 0)
                acComments.Content = NSArray.FromObjects(list.ToArray());
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // With no selection the dialog stays open.
            if (CurrentComment == null)
                return false;
          
            LastCommentSelected = CurrentComment.Text;

            return true;
        }

        #region Events

        /// <summary>
        /// Goes through the OK button so a double-click takes the same OnBeforeOKClick path as a
        /// click on OK.
        /// </summary>
        private void DoubleClick(object sender, EventArgs e)
        {
            DialogHost.OKButton.PerformClick(this);
        }

        #endregion //Events

        [Outlet]
        private NSArrayController acComments { get; set; }

        [Outlet]
        private Client.HeaderView headerView { get; set; }

        [Outlet]
        private NSTableView tvComments { get; set; }

        /// <summary>
        /// Disposes each connected outlet and clears its reference; the null checks make a repeat
        /// call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acComments != null)
            {
                acComments.Dispose();
                acComments = null;
            }

            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (tvComments != null)
            {
                tvComments.Dispose();
                tvComments = null;
            }
        }

        /// <summary>
        /// Wraps one comment string as an NSObject whose "text" key table columns can bind to.
        /// </summary>
        public class Comment : NSObject
        {
            public Comment(string text)
            {
                Text = text;
            }

            [Export("text")]
            public string Text { get; }
        }
    }
}
