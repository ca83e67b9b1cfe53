using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    [Register("TodoEditorViewController")]
    public partial class TodoEditorViewController : Client.BaseViewController
    {
        #region Variables
		
        /// <summary>
        /// Created in every constructor, so it is never null, whichever path builds the controller.
        /// </summary>
        readonly TodoAssignmentsViewController _todoAssignment;
        private TodoEntity _todo;

        #endregion
        
        #region Constructors

        // Called when created from unmanaged code
        public TodoEditorViewController(IntPtr handle) : base(handle)
        {
            _todoAssignment = new TodoAssignmentsViewController ();
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public TodoEditorViewController(NSCoder coder) : base(coder)
        {
            _todoAssignment = new TodoAssignmentsViewController ();
        }

        // Call to load from the XIB/NIB file
        public TodoEditorViewController() : base("TodoEditorView", NSBundle.MainBundle)
        {
            _todoAssignment = new TodoAssignmentsViewController ();
        }

        #endregion

        #region XCode UI

        [Outlet]
        NSView cvAssignments { get; set; }

        [Outlet]
        NSView cvTask { get; set; }

        [Outlet]
        Client.HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (headerView != null) {
                headerView.Dispose ();
                headerView = null;
            }

            if (cvAssignments != null) {
                cvAssignments.Dispose ();
                cvAssignments = null;
            }

            if (cvTask != null) {
                cvTask.Dispose ();
                cvTask = null;
            }
        }

        #endregion

        #region Binding
		
        [Export("creationDate")]
        public string CreationDate { 
            get { return _creationDate; } 
            set { 
                // Each setter wraps the field assignment in WillChangeValue and DidChangeValue
                // with its exported key so bound controls see the change; any new bound property
                // needs the same pattern and a matching key string.
                WillChangeValue ("creationDate");
                _creationDate = value;
                DidChangeValue ("creationDate");
            } 
        }
        private string _creationDate;

        [Export("description")]
        public string Description { 
            get { return _description; } 
            set { 
                WillChangeValue ("description");
                _description = value;
                DidChangeValue ("description");
            } 
        }
        private string _description;

        [Export("dueDateChecked")]
        public bool DueDateChecked { 
            get { return _isDueDateChecked; } 
            set { 
                WillChangeValue ("dueDateChecked");
                _isDueDateChecked = value;
                DidChangeValue ("dueDateChecked");
            } 
        }
        private DateTime _dueDate;
        private bool _isDueDateChecked;

        [Export("entry")]
        public string Entry { 
            get { return _entry; } 
            set { 
                WillChangeValue ("entry");
                _entry = value;
                DidChangeValue ("entry");
            } 
        }
        private string _entry;

        [Export("name")]
        public string Name { 
            get { return _name; } 
            set { 
                WillChangeValue ("name");
                _name = value; 
                DidChangeValue ("name");
            } 
        }
        private string _name;

        [Export("priority")]
        public int Priority { 
            get { return _priority; } 
            set { 
                WillChangeValue ("priority");
                _priority = value; 
                DidChangeValue ("priority");
            } 
        }
        private int _priority;

        new public TodoEditorView View {
            get { return (TodoEditorView)base.View; }
        }
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.FrmTodoEditor_WizardTitle;
            headerView.Image = ImageResources.RibbonTodoLarge;

            // _todo is set only by Initialize, so without an earlier call the assignments panel is
            // never added.
            if (_todo == null)
                return;
            
            // The panel takes the placeholder's bounds and is added inside cvAssignments, so it occupies
            // the area laid out in the XIB.
            _todoAssignment.View.Frame = cvAssignments.Bounds;
            _todoAssignment.LoadDataInControls (UserManager.GetUserNamesForComboBox (), _todo);
            cvAssignments.AddSubview (_todoAssignment.View);
        }

        public bool CanSaveFromControls ()
        {
            // Null and empty names are both rejected with the same message; a name made only of
            // spaces has a length of at least 1 and passes.
            if (_name == null)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheEntryNameIsRequired);
                return false;
            }

            if (_name.Length < 1)
            {
                Kernel.UIService.ShowValidationMessage(MsgResources.TheEntryNameIsRequired);
                return false;
            }

            // The assignments panel's check runs only after the name passes, and a false result
            // from it blocks the save.
            if (!_todoAssignment.CanSaveFromControls())
                return false;

            return true;
        }

        #region Customs Methods

        public void Initialize(TodoEntity todo)
        {
            _todo = todo;
            // _todo is assigned first so that InitiliazeControlsValue runs with the new entity.
            InitiliazeControlsValue();
        }

        public override bool OnBeforeOKClick()
        {
            // If validation fails, nothing is copied or saved and false is returned;
            // base.OnBeforeOKClick is not called on either path.
            if (CanSaveFromControls())
            {
                // Values are copied into _todo before the save call, so the save sees the edited
                // fields.
                SaveDataFromControls();
                TodoManager.SaveTodoEntity(
                    EngineCurrencyManager.DataSourceEngine.FindConnection(_todo.ConnectionID), _todo);
                return true;
            }
            return false;
        }

        private void butCloseDate_Click()
        {
            // Clears the due-date check and the date value together.
            DueDateChecked = false;
            DueDate = null;
        }
        #endregion
    }
}
