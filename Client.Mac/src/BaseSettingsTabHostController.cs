/*
 * Hosts several settings view controllers as tabs of one NSTabView and acts for them as a single
 * settings page. A subclass's LoadTabs, called from LoadView, registers each child through AddTab,
 * which binds the child to this host's connection model and widens the recorded maximum tab size.
 * The largest tab then sets the page's preferred size. OK validation and release go first through
 * the base class and then through every registered child.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    public abstract class BaseSettingsTabHostController : BaseSettingsViewController
    {
        List<BaseSettingsViewController> _items = new List<BaseSettingsViewController>();
        NSTabView _tabView = new NSTabView();

        private nfloat _maxHeight = 0;
        private nfloat _maxWidth = 0;


        protected BaseSettingsTabHostController(IntPtr handle)
            : base(handle)
        {
        }

        [Foundation.Export("initWithCoder:")]
        protected BaseSettingsTabHostController(Foundation.NSCoder coder)
            : base(coder)
        {
        }


        protected BaseSettingsTabHostController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, string.Empty, Foundation.NSBundle.MainBundle)
        {
        }


        public override void LoadView()
        {
            View = new Client.BaseView();

            // The tab view grows and shrinks with the host view in both directions.
            _tabView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // LoadTabs must run before the preferred size is set, because AddTab is what fills in
            // _maxWidth and _maxHeight.
            LoadTabs();

            View.AddSubview(_tabView);

            // The extra 25 points of height leave room for the tab strip. For example, tabs of
            // 400x300 and 350x320 give a preferred size of 400x345.
            View.PreferredSize = new CoreGraphics.CGSize(_maxWidth, _maxHeight + 25);
        }


        public override bool OnBeforeOKClick()
        {
            // If the host's own check fails, the children are not asked at all.
            var result = base.OnBeforeOKClick();

            if (!result)
            {
                return false;
            }

            // The &= operator on bools does not short-circuit, so every child runs its
            // OnBeforeOKClick even after an earlier one has failed. The result is false if any
            // child returns false.
            _items.ForEach(c => result &= c.OnBeforeOKClick());

            return result;
        }

        public override bool Release()
        {
            if (!base.Release())
            { 
                return false;
            }

            // The children's own Release results are ignored; all of them are released and the
            // list is emptied.
            _items.ForEach(c => c.Release());
            _items.Clear();

            return true;
        }


        protected abstract void LoadTabs();


        protected void AddTab(string label, BaseSettingsViewController controller)
        {
            var item = new NSTabViewItem();
            item.Label = label;
            _items.Add(controller);
            // Each child's ConnectionModel is bound to this host's "connectionModel" key, so all
            // tabs edit the same model. The binding is set up before the child's view is first
            // accessed.
            controller.Bind (nameof(ConnectionModel), this, "connectionModel", ObjectHelper.NSDictionaryEmpty);
            item.View = controller.View;

            // Reading controller.View loads the child's view, so its frame size is known here.
            // Only the largest width and the largest height seen so far are kept, even when they
            // come from different tabs.
            if (item.View.Frame.Height > _maxHeight)
            {
                _maxHeight = item.View.Frame.Height;
            }

            if (item.View.Frame.Width > _maxWidth)
            {
                _maxWidth = item.View.Frame.Width;
            }

            _tabView.Add (item);
        }
    }
}
