/*
 * One row of a macOS CSV import screen: it pairs a CSV column name with an ImportProperty value
 * and writes both into the wrapped CsvImportMapping through KVC-exported properties that the nib's
 * bindings use. The mapping constructor stores the mapping and the column list, then loads the nib
 * and stretches its root view over this view. The Delete button raises OnDelete with the view
 * itself so the owner can remove it.
 */
using Client;
using static Daldevel.RemoteDesktopManager.Managers.CsvImportManager;
using CsvImportMapping = Daldevel.RemoteDesktopManager.Managers.CsvImportManager.CsvImportMapping;
using System;
using System.Linq;
using System.Reflection;
using AppKit;
using Client.Scaffolds;
using Foundation;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ImportGenericCsvMappingsView")]
    public class ImportGenericCsvMappingsView : BaseView
    {
        /// <summary>
        /// Built once from the ImportProperty enum on first read, then reused by every later read,
        /// including each ImportProperty get.
        /// </summary>
        private NSArray _availableImportProperties;
        [Export("availableImportProperties")]
        private NSArray AvailableImportProperties
        {
            get
            {
                if (_availableImportProperties == null)
                {
                    _availableImportProperties = UIHelper.GetEnumValues<ImportProperty>();
                }
                return _availableImportProperties;
            }
        }

        [Export("importProp")]
        private EnumValueModel ImportProperty
        {
            // Looks up the model whose Value equals the mapping's current enum value, so this
            // returns null when no listed value matches.
            get { return AvailableImportProperties.ToManagedArray<EnumValueModel>().FirstOrDefault(p => p.Value == (int)this.Mapping.ImportProperty); }
            set
            {
                // The Will/DidChangeValue pair around the write lets KVO observers and bindings
                // see the new selection.
                WillChangeValue("importProp");
                // A null selection, or a number that is not a defined ImportProperty member,
                // stores 0 instead of a cast value.
                if (value == null || !Enum.IsDefined(typeof(ImportProperty), value.Value))
                {
                    Mapping.ImportProperty = 0;
                }
                else
                {
                    Mapping.ImportProperty = (ImportProperty)value.Value;
                }
                
                DidChangeValue("importProp");
            }
        }

        [Export("selectedMapping")]
        private string SelectedMapping
        {
            get { return Mapping.MappingField; }
            set
            {
                WillChangeValue("selectedMapping");
                
                // The column name is stored as given, without checking that it is in MappingList.
                Mapping.MappingField = value;
                
                DidChangeValue("selectedMapping");
            }
        }

        public delegate void DeleteEventHandler(ImportGenericCsvMappingsView view);

        public event DeleteEventHandler OnDelete;

        public NSLayoutConstraint BottomConstraint { get; set; }
        public NSLayoutConstraint LeftConstraint { get; set; }

        public CsvImportMapping Mapping { get; private set; }

        [Export("mappingList")]
        public string[] MappingList { get; private set; }

        public NSLayoutConstraint RightConstraint { get; set; }
        public NSLayoutConstraint TopConstraint { get; set; }

        // Called when created from unmanaged code
        public ImportGenericCsvMappingsView(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ImportGenericCsvMappingsView(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Mapping and MappingList are assigned before Initialize, so they already hold their
        /// values when the nib is loaded.
        /// </summary>
        public ImportGenericCsvMappingsView(CsvImportMapping mapping, string[] mappingList)
        {
            Mapping = mapping;
            MappingList = mappingList;
            Initialize();
        }

        // Shared initialization code
        void Initialize()
        {
            base.Initialize();
            NSArray array;
            // With this view as the owner, the topView outlet is connected during loading; the
            // returned top-level array is not used.
            NSBundle.MainBundle.LoadNibNamed("ImportGenericCsvMappingsView", this, out array);

            // Autoresizing-mask translation is turned off on both views so that only the four
            // constraints below set the layout.
            topView.TranslatesAutoresizingMaskIntoConstraints = false;

            this.AddSubview(topView);

            this.TranslatesAutoresizingMaskIntoConstraints = false;

            // Multiplier 1 and constant 0 on every edge make topView fill this view exactly.
            this.AddConstraints(new[] {
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0),
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0),
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0)
            });
        }

        #region ActionEvents

        [Outlet]
        NSView topView { get; set; }

        [Action("Delete:")]
        private void Delete(NSObject sender)
        {
            // The null-conditional call does nothing when no handler is attached.
            OnDelete?.Invoke(this);
        }

        #endregion

        void ReleaseDesignerOutlets()
        {
            // The outlet is disposed and set to null, so a second call finds null and skips the
            // dispose.
            if (topView != null)
            {
                topView.Dispose();
                topView = null;
            }
        }
    }
}
