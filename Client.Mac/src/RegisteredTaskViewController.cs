/*
 * Runs the sheet that creates or edits a scheduled remote task. One constructor wraps a copy of an
 * existing task; the other builds an empty task whose author is the given user. Both then load
 * values into the lazily built RemoteTaskModel. Actions and triggers are added or changed through
 * nested action and trigger sheets, whose results go into TaskModel.Definition. On OK, the task
 * must have a name, at least one action and at least one trigger before its values are saved back.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils.Mac;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("RegisteredTaskViewController")]
    public class RegisteredTaskViewController : BaseViewController
    {
        #region Outlets

        [Outlet]
        ActionBar abActionsActions { get; set; }
        [Outlet]
        ActionBar abTriggersActions { get; set; }
        [Outlet]
        NSArrayController acActions { get; set; }
        [Outlet]
        NSArrayController acTriggers { get; set; }
        [Outlet]
        HeaderView hvHeaderView { get; set; }

        #endregion

        #region Properties

        void ReleaseDesignerOutlets()
        {
            if (acActions != null)
            {
                acActions.Dispose();
                acActions = null;
            }

            if (acTriggers != null)
            {
                acTriggers.Dispose();
                acTriggers = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
            if (abTriggersActions != null)
            {
                abTriggersActions.Dispose();
                abTriggersActions = null;
            }
            if(abActionsActions != null)
            {
                abActionsActions.Dispose();
                abActionsActions = null;
            }
        }

        /// <summary>
        /// Set only by the two public constructors. When the controller is created from a handle or
        /// a coder, Task stays null.
        /// </summary>
        public RemoteTask Task { get; private set; }

        [Export("taskModel")]
        public RemoteTaskModel TaskModel => _localTaskModel ?? (_localTaskModel = new RemoteTaskModel(Task));

        public RegisteredTaskView View => (RegisteredTaskView)base.View;

        #endregion

        #region Members

        /// <summary>
        /// Exported as the Objective-C key "createMode". The setter sends the will/did-change
        /// notifications so that bindings on that key update when the mode is set.
        /// </summary>
        [Export("createMode")]
        bool _createMode
        {
            get { return _localCreateMode; }
            set
            {
                WillChangeValue("createMode");
                _localCreateMode = value;
                DidChangeValue("createMode");
            }
        }
        bool _localCreateMode;
        RemoteTaskModel _localTaskModel;
        string _user;
        #endregion

        #region Constructors

        public RegisteredTaskViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public RegisteredTaskViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Edit mode: the controller works on task.Copy(), not on the passed instance. Edits reach
        /// the caller only through Task after OK.
        /// </summary>
        public RegisteredTaskViewController(RemoteTask task) : base("RegisteredTaskViewController", NSBundle.MainBundle)
        {
            _createMode = false;

            Task = task.Copy();
            LoadValues();
        }

        /// <summary>
        /// Create mode: the controller starts from a blank task with an empty definition and
        /// records the given user as its author.
        /// </summary>
        public RegisteredTaskViewController(string user) : base("RegisteredTaskViewController", NSBundle.MainBundle)
        {
            User = user;
            _createMode = true;
            Task = new RemoteTask
            {
                Definition = new RemoteTaskDefinition()
            };

            // This is the first read of TaskModel, so the model is created here around the new
            // Task.
            TaskModel.Definition.RegistrationInfo.Author = User;
            LoadValues();
        }

        #endregion

        string User
        {
            get { return _user; }
            set { _user = value; }
        }

        #region BaseViewController

        /// <summary>
        /// Each list gets Add, Remove and Edit buttons. Add stays enabled. Remove and Edit are
        /// bound to the array controller's "canRemove" key through HasSelectionTransformer.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            abTriggersActions.AddActionButton(TriggerAddPressed, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);
            abTriggersActions.AddActionButton(TriggerDeletePressed, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove).Bind(new NSString("enabled"), acTriggers, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            abTriggersActions.AddActionButton(TriggerEditPressed, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit).Bind(new NSString("enabled"), acTriggers, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            abActionsActions.AddActionButton(ActionAddPressed, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAdd);
            abActionsActions.AddActionButton(ActionDeletePressed, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove).Bind(new NSString("enabled"), acActions, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            abActionsActions.AddActionButton(ActionEditPressed, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit).Bind(new NSString("enabled"), acActions, "canRemove", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            hvHeaderView.Image = ImageResources.RibbonTaskSchedulerLarge;
            hvHeaderView.Title = UIResources.FrmRegisteredTask_WizardTitle;
        }

        /// <summary>
        /// The base check runs first. Values are saved only when the task also passes
        /// CheckConditions. A false result at either step stops the OK.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (!CheckConditions())
                return false;

            SaveValues();
            
            return true;
        }

        #endregion

        /// <summary>
        /// Shows the first failing rule and stops there. For example, a named task with one action
        /// and no triggers gets only the trigger message and returns false.
        /// </summary>
        bool CheckConditions()
        {
            if (string.IsNullOrEmpty(TaskModel.Name))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ATaskNameIsRequired, false);
                return false;
            }

            if (Task.Definition.Actions.Count < 1)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ATaskActionIsRequired, false);
                return false;
            }

            if (Task.Definition.Triggers.Count < 1)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.ATaskTriggerIsRequired, false);
                return false;
            }

            return true;
        }

        void LoadValues()
        {
            TaskModel.LoadIntermediateValues();
        }

        /// <summary>
        /// The registration date is stamped only when a task is created, in year-month-day form.
        /// When an existing task is edited, its recorded date is kept.
        /// </summary>
        void SaveValues()
        {
            if (_createMode)
                Task.Definition.RegistrationInfo.Date = DateTime.Now.ToString("yyyy-MM-dd").Replace("/", "-");
            
            // Writes back what LoadValues read in through LoadIntermediateValues.
            TaskModel.SaveIntermediateValues();
        }

        #region Events

        /// <summary>
        /// The new action is added only when the sheet ends with OK. Cancelling leaves the
        /// definition unchanged.
        /// </summary>
        void ActionAddPressed(object sender, EventArgs e)
        {
            var taskActionViewController = new TaskActionViewController();
            if (DialogHelper.RunSheetForController(taskActionViewController) == DialogResult.OK)
                TaskModel.Definition.AddAction(taskActionViewController.ActionModel.RemoteTaskAction);
        }

        void TriggerAddPressed(object sender, EventArgs e)
        {
            var taskTriggerViewController = new TaskTriggerViewController();
            if (DialogHelper.RunSheetForController(taskTriggerViewController) == DialogResult.OK)
                TaskModel.Definition.AddTrigger(taskTriggerViewController.TriggerModel.RemoteTaskTrigger);
        }
        
        /// <summary>
        /// Only the first selected action is edited. The sheet receives a copy, and ReplaceAction
        /// swaps the original out only after OK.
        /// </summary>
        void ActionEditPressed(object sender, EventArgs e)
        {
            if (acActions.SelectedObjects.Length < 1)
                return;

            var actionModel = acActions.SelectedObjects[0] as RemoteTaskActionModel;
            if (actionModel == null)
                return;

            var localAction = actionModel.RemoteTaskAction;

            var taskActionViewController = new TaskActionViewController(localAction);
            if (DialogHelper.RunSheetForController(taskActionViewController) == DialogResult.OK)
                TaskModel.Definition.ReplaceAction(localAction, taskActionViewController.ActionModel.RemoteTaskAction);
        }

        /// <summary>
        /// Only the first selected trigger is edited. The original trigger is replaced in the
        /// definition only when the sheet ends with OK.
        /// </summary>
        void TriggerEditPressed(object sender, EventArgs e)
        {
            if (acTriggers.SelectedObjects.Length < 1)
                return;

            var triggerModel = acTriggers.SelectedObjects[0] as RemoteTaskTriggerModel;
            if (triggerModel == null)
                return;

            var localTrigger = triggerModel.RemoteTaskTrigger;

            var taskTriggerViewController = new TaskTriggerViewController(localTrigger);
            if (DialogHelper.RunSheetForController(taskTriggerViewController) == DialogResult.OK)
                TaskModel.Definition.ReplaceTrigger(localTrigger, taskTriggerViewController.TriggerModel.RemoteTaskTrigger);
        }

        /// <summary>
        /// Removes all selected actions at once. This handler casts directly, so each selected
        /// object must be a RemoteTaskActionModel.
        /// </summary>
        void ActionDeletePressed(object sender, EventArgs e)
        {
            var localActions = acActions.SelectedObjects.Select(a => ((RemoteTaskActionModel)a).RemoteTaskAction).ToArray();
            TaskModel.Definition.RemoveActions(localActions);
        }
        
        /// <summary>
        /// Removes all selected triggers together. The direct cast requires each selected object to
        /// be a RemoteTaskTriggerModel.
        /// </summary>
        void TriggerDeletePressed(object sender, EventArgs e)
        {
            var localTriggers = acTriggers.SelectedObjects.Select(a => ((RemoteTaskTriggerModel)a).RemoteTaskTrigger).ToArray();
            TaskModel.Definition.RemoveTriggers(localTriggers);
        }
        
        #endregion
    }
}
