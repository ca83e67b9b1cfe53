/*
 * Lets the user sort customizable connection-setting categories between a common list and an
 * advanced list for the simplified view. When the view loads, BuildTables splits the categories
 * from OptionManager.Options by their IsAdvanced flag and puts each group into an array controller
 * outlet bound in the nib. The two button actions move the selected items from one controller to
 * the other. When the view closes, OnClose reads both controllers back and replaces the stored
 * category array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client
{
    /// <summary>
    /// Sorts customizable connection-setting categories into common and advanced lists for the
    /// simplified view.
    /// </summary>
    [Register("AdvancedUIModePreferencesViewController")]
    public class AdvancedUIModePreferencesViewController : BasePreferencesViewController
    {
        [Export("initWithCoder:")]
        public AdvancedUIModePreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Passes the nib name to the base class, which loads the view from it.
        /// </summary>
        public AdvancedUIModePreferencesViewController(ConnectionEngine engine) : base(engine, "AdvancedUIModePreferencesView")
        {
        }

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNameComputer);
        
        public new AdvancedUIModePreferencesView View => (AdvancedUIModePreferencesView) base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The acCommon and acAdvanced outlets are connected by the time AwakeFromNib runs, so
            // BuildTables can set their Content here.
            BuildTables();
        }

        public override void OnClose()
        {
            base.OnClose();

            var categories = new List<ConnectionSettingsCategoryEntity>();

            // Saved order is common first, then advanced, each in its displayed order; IsAdvanced
            // is reset from the list each item ends up in.
            foreach (var obj in acCommon.ArrangedObjects())
            {
                // Objects of any other type in the arranged list are skipped and are not saved.
                if (!(obj is SectionCategoryModel model))
                    continue;
                
                // Entity is the same object that BuildTables wrapped, so changing the flag edits
                // the category in place before it goes into the new array.
                model.Entity.IsAdvanced = false;
                categories.Add(model.Entity);
            }
            foreach (var obj in acAdvanced.ArrangedObjects())
            {
                if (!(obj is SectionCategoryModel model))
                    continue;
                
                model.Entity.IsAdvanced = true;
                categories.Add(model.Entity);
            }

            // Only customizable categories were loaded into the tables, so the others are carried
            // over from the current options into the stored array.
            categories.AddRange(OptionManager.Options.ConnectionSettingsCategories.Where(c => !c.IsCustomizable));
            // Example: with stored categories [A common, B advanced, C not customizable], moving A
            // to advanced and showing the advanced list as B then A stores [B, A, C], with
            // A.IsAdvanced set to true.
            OptionManager.Options.ConnectionSettingsCategories = categories.ToArray();
        }

        protected override void Initialize()
        {
            Title = UIResources.gbSimplifiedView;
            base.Initialize();
        }

        private void BuildTables()
        {
            // These are mutable arrays, so the array controllers can later add and remove objects
            // through RemoveObject and AddObjects.
            var commonList = new NSMutableArray();
            var advancedList = new NSMutableArray();

            var categories = OptionManager.Options.ConnectionSettingsCategories;
            foreach (var category in categories)
            {
                // Categories that are not customizable are never shown, so they cannot be moved.
                if (!category.IsCustomizable!)
                    continue;

                if (category.IsAdvanced)
                    advancedList.Add(new SectionCategoryModel(category));
                else
                    commonList.Add(new SectionCategoryModel(category));
            }

            // Assigning Content replaces anything the controllers held before.
            acAdvanced.Content = advancedList;
            acCommon.Content = commonList;
        }

        /// <summary>
        /// Wraps a category in an NSObject so that the array controllers and the nib bindings can
        /// hold it and read its properties through key-value coding.
        /// </summary>
        class SectionCategoryModel : NSObject
        {
            public SectionCategoryModel(ConnectionSettingsCategoryEntity entity)
            {
                Entity = entity;
            }

            public ConnectionSettingsCategoryEntity Entity { get; private set; }

            /// <summary>
            /// Exported under the key "name", so bindings can read it even though the C# property
            /// is private.
            /// </summary>
            [Export("name")]
            string Name => Entity.Name;
        }

        [Outlet] NSArrayController acAdvanced { get; set; }
        [Outlet] NSArrayController acCommon { get; set; }

        [Action("butSendToAdvanced:")]
        void butSendToAdvanced(NSObject sender)
        {
            // With no selection the action returns and nothing moves.
            if (acCommon.SelectedObjects == null || acCommon.SelectedObjects.Length == 0)
                return;

            // Copied before removal, since removing objects changes the controller's selection.
            var selected = acCommon.SelectedObjects;

            foreach (var obj in selected)
            {
                acCommon.RemoveObject(obj);
            }

            // The moved objects are added to the other controller's content, so the same wrappers,
            // and the same entities, move across.
            acAdvanced.AddObjects(NSArray.FromNSObjects(selected));
        }

        [Action("butSendToCommon:")]
        void butSendToCommon(NSObject sender)
        {
            if (acAdvanced.SelectedObjects == null || acAdvanced.SelectedObjects.Length == 0)
                return;

            // Copied first for the same reason as in butSendToAdvanced.
            var selected = acAdvanced.SelectedObjects;

            foreach (var obj in selected)
            {
                acAdvanced.RemoveObject(obj);
            }

            acCommon.AddObjects(NSArray.FromNSObjects(selected));
        }

        /// <summary>
        /// Disposes each outlet and sets it to null, so a second call finds null and does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acCommon != null)
            {
                acCommon.Dispose();
                acCommon = null;
            }

            if (acAdvanced != null)
            {
                acAdvanced.Dispose();
                acAdvanced = null;
            }
        }
    }
}
