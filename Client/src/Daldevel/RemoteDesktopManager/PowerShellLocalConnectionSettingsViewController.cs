/*
 * Edits a local PowerShell session, choosing whether it runs a command line or an embedded script.
 * A popup is bound to CommandScriptValue, which maps between enum models and the private
 * commandScript field. That field decides which of the two rows is shown. LoadView seeds the field
 * from the connection before binding. OK checks that the chosen input is not blank and then
 * records the choice as IsEmbeddedScript.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(PowerShellLocalSessionToolConnectionTypeDescriptor))]
    public class PowerShellLocalConnectionSettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Built once from the CommandScript enum and cached, so the popup content and the getter
        /// below compare against the same model objects.
        /// </summary>
        [Export("availableCommandScripts")]
        NSArray AvailableCommandScripts => availableCommandScripts ?? (availableCommandScripts = UIHelper.GetEnumValues<CommandScript>());

        [Export("commandScript")]
        Client.Scaffolds.EnumValueModel CommandScriptValue
        {
            // Finds the cached model whose Value equals the current enum; popup selection matches
            // by object, so a new model would not be selected.
            get => AvailableCommandScripts.ToManagedArray<Client.Scaffolds.EnumValueModel>().FirstOrDefault(m => m.Value == (int)commandScript);
            set
            {
                WillChangeValue("commandScript");

                // Null or an undefined value falls back to Command; only a defined value also
                // refreshes row visibility.
                if (value == null || !Enum.IsDefined(typeof(CommandScript), value.Value))
                    commandScript = CommandScript.Command;
                else
                {
                    commandScript = (CommandScript)value.Value;
                    SetControlStates();
                }

                DidChangeValue("commandScript");
            }
        }

        const int LABEL_WIDTH = 150;
        const int TEXTFIELD_WIDTH = 300;

        NSArray availableCommandScripts;
        CommandScript commandScript;
        UIRow commandRow;
        UIRow embeddedRow;

        public PowerShellLocalConnectionSettingsViewController(Managers.ConnectionEngine engine, IConnectionTypeDescriptor descriptor) : base(engine, descriptor)
        {

        }

        public override void LoadView()
        {
            base.LoadView();

            var grid = new UIGrid.UIGrid(Class.Name);
            var box = grid.CreateBox();

            // Set before the popup binds, so the popup first shows the stored choice.
            commandScript = ConnectionModel.Connection.PowerShell.IsEmbeddedScript ? CommandScript.Embedded : CommandScript.Command;

            var commandScriptButtonCell = new UIPopUpButtonCell();
            commandScriptButtonCell.NativeButton.Bind("content", this, "self.availableCommandScripts");
            commandScriptButtonCell.NativeButton.Bind("contentValues", this, "self.availableCommandScripts.text");
            commandScriptButtonCell.NativeButton.Bind("selectedObject", this, "self.commandScript");
            box.CreateStandardRow(new UILabelCell(UIResources.lblRun, width: LABEL_WIDTH), commandScriptButtonCell);

            var commandField = new UITextFieldCell(TEXTFIELD_WIDTH);
            // Without continuous updates, the command reaches the model when editing ends.
            commandField.NativeTextField.Bind("value", this, "self.connectionModel.powershell.command");
            commandRow = box.CreateStandardRow(new UISpaceCell(LABEL_WIDTH), commandField);

            var editScriptBtn = new UIButtonCell(UIResources.lblEditEmbeddedScript, false);
            EventSubscriptionHandler.RegisterEventHandler(EditEmbeddedScript, handler => editScriptBtn.Activated += handler, handler => editScriptBtn.Activated -= handler);

            embeddedRow = box.CreateStandardRow(new UISpaceCell(LABEL_WIDTH), editScriptBtn);

            grid.EmbedUnder(View);

            // Requires both rows to exist, which is why it runs last.
            SetControlStates();
        }

        public override bool OnBeforeOKClick()
        {
            // Only the selected mode's input is checked, and a blank one shows an error and
            // returns false so the dialog stays open; the flag is written only after its input
            // passes.
            if (commandScript == CommandScript.Embedded)
            {
                if (string.IsNullOrWhiteSpace(ConnectionModel.Powershell.EmbeddedScript))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheEmbeddedScriptIsEmpty);

                    return false;
                }
                ConnectionModel.Connection.PowerShell.IsEmbeddedScript = true;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(ConnectionModel.Powershell.Command))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheCommandLineValueIsEmpty);

                    return false;
                }
                ConnectionModel.Connection.PowerShell.IsEmbeddedScript = false;
            }
            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// Edits a copy of the embedded script in a sheet; the result is copied back only on OK, so
        /// cancelling leaves the script unchanged.
        /// </summary>
        void EditEmbeddedScript(object sender, EventArgs e)
        {
            var controller = new ScriptEditorViewController(Engine, UIResources.lblPowerShellScript, ImageResources.GetSvgLargeImage(SvgNames.PowerShell)) { HideCompileBtn = true };

            controller.Script = ConnectionModel.Powershell.EmbeddedScript;

            if (DialogHelper.RunSheetForController(controller) == System.Windows.Forms.DialogResult.OK)
            {
                ConnectionModel.Powershell.EmbeddedScript = controller.Script;
            }
        }

        /// <summary>
        /// Shows the command field for Command and the edit button for Embedded.
        /// </summary>
        void SetControlStates()
        {
            commandRow.Visible = commandScript == CommandScript.Command;
            embeddedRow.Visible = commandScript == CommandScript.Embedded;
        }
    }
}
