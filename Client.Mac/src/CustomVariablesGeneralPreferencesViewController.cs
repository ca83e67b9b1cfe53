/*
 * Presents a preferences page listing custom variables, held in an NSArrayController. AwakeFromNib
 * loads the list from the preferences model, the new, edit and delete buttons change only the
 * array controller's contents, and OnClose writes the arranged list back to the model. Edits
 * therefore reach the model only when the page closes. Each new or edited variable goes through a
 * sheet editor that receives the full current list.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Properties;

// ReSharper disable BitwiseOperatorOnEnumWithoutFlags

// ReSharper disable InconsistentNaming
// ReSharper disable PossiblyMistakenUseOfParamsMethod
// ReSharper disable SuggestVarOrType_BuiltInTypes
// ReSharper disable RedundantTypeSpecificationInDelegateCreation
// ReSharper disable SuggestUseVarKeywordEvident
// ReSharper disable SuggestVarOrType_SimpleTypes

namespace Daldevel.RemoteDesktopManager
{
    [Register("CustomVariablesGeneralPreferencesViewController")]
    public class CustomVariablesGeneralPreferencesViewController : BasePreferencesViewController
    {
        public CustomVariablesGeneralPreferencesViewController() : base(@"GeneralPreferencesView")
        {
        }

        [Export("initWithCoder:")]
        public CustomVariablesGeneralPreferencesViewController(NSCoder coder)
            : base(coder)
        {
        }


        [Outlet]
        NSArrayController acCustomVariables { get; set; }

        [Action("butDeleteClick:")]
        private void butDeleteClick(NSObject sender)
        {
            // Does nothing unless exactly one row is selected, so an empty selection and a
            // multiple selection are both ignored.
            if (acCustomVariables.SelectedObjects.Length != 1)
            {
                return;
            }

            var selectedVariable = acCustomVariables.SelectedObjects[0] as OptionVariableModel;

            if (selectedVariable == null)
            {
                return;
            }

            // Removes the variable only after the user confirms; declining leaves the list
            // unchanged.
            if (Kernel.UIService.ShowConfirmationMessage(string.Format(MsgResources.DeleteXCustomVariable, selectedVariable.Name), View.Window.ToIWindow(), false))
            {
                acCustomVariables.Remove(selectedVariable);
            }
        }

        [Action("butEditClick:")]
        private void butEditClick(NSObject sender)
        {
            if (acCustomVariables.SelectedObjects.Length != 1)
            {
                return;
            }

            var selectedVariable = acCustomVariables.SelectedObjects[0] as OptionVariableModel;

            if (selectedVariable == null)
            {
                return;
            }

            // The editor receives every arranged object cast to OptionVariableModel, so any object
            // of another type appears in that array as null.
            var viewController = new CustomVariableOptionEditorViewController(
                acCustomVariables.ArrangedObjects().Select(o => o as OptionVariableModel).ToArray(), selectedVariable);

            // Any result other than OK discards the editor's changes.
            if (DialogHelper.RunSheetForController(viewController, View.Window) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Copies the name and value onto the existing object rather than replacing it, so the
            // variable keeps its position and identity in the array controller.
            selectedVariable.Name = viewController.CurrentVariable.Name;
            selectedVariable.Value = viewController.CurrentVariable.Value;
        }

        [Action("butNewClick:")]
        private void butNewClick(NSObject sender)
        {
            var variables = acCustomVariables.ArrangedObjects();
            var viewController = new CustomVariableOptionEditorViewController(
                variables.Select(o => o as OptionVariableModel).ToArray(),
                null);

            if (DialogHelper.RunSheetForController(viewController, View.Window) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            acCustomVariables.AddObject(viewController.CurrentVariable);
        }

        void ReleaseDesignerOutlets()
        {
            if (acCustomVariables != null)
            {
                acCustomVariables.Dispose();
                acCustomVariables = null;
            }
        }

        public override NSImage Icon => NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);
        public CustomVariablesGeneralPreferencesView View => (CustomVariablesGeneralPreferencesView)base.View;


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // With no sort descriptors, the arranged order matches the order in which variables
            // are added, which is the model's order.
            acCustomVariables.SortDescriptors = new NSSortDescriptor[0];

            var variables = Model.OptionVariableModels;

            // When the model has no list, the method returns before clearing the selection.
            if (variables == null)
            {
                return;
            }

            foreach (var v in variables)
            {
                acCustomVariables.AddObject(v);
            }

            // Clears whatever selection the additions produced, so the page opens with no variable
            // selected.
            acCustomVariables.SelectionIndexes = new NSIndexSet();
        }

        public override void OnClose()
        {
            base.OnClose();

            // Replaces the model's list with the current arranged objects, so additions, edits and
            // deletions are saved only at this point.
            Model.OptionVariableModels = acCustomVariables.ArrangedObjects().Select(o => o as OptionVariableModel).ToArray();
        }

        protected override void Initialize()
        {
            // The title is set before base.Initialize runs.
            Title = UIResources.butCustomVariables;

            base.Initialize();
        }
    }
}
