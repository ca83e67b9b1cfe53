/*
 * Builds a modal dialog that collects up to five command parameter values for a connection, taking
 * each slot's label, default value and data type from connection.Cmd. The constructor binds the
 * builder widgets, wraps each value field in a PasswordEntry with its own visibility button, wires
 * the generate buttons, fills labels and defaults, and only then calls SetControlStates to decide
 * what each slot shows. Callers read the results through Parameter1Value to Parameter5Value, which
 * check reveal permission on every read. Slot numbers must match across the label, entry, view
 * button, generate button and Cmd properties, since nothing pairs them except the repeated code.
 */
using System;
using Client.Helpers;
using Client.Views;
using Client.Views.Controls;
using Daldevel.Cloud.ApiWrapper.Model;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.SessionConnectionLog;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Action = System.Action;
using Resources = Daldevel.RemoteDesktopManager.Properties.Resources;

namespace Client.Windows
{
    /// <summary>
    /// Modal prompt for up to five command parameters taken from connection.Cmd. Each slot is
    /// hidden when its data type is None.
    /// </summary>
    public class PromptCmdParametersWindow : BaseModalDialog
    {
        /// <summary>
        /// These fields carry Builder.Object, so builder.Autoconnect fills them by field name;
        /// renaming one means renaming the matching object in the builder file.
        /// </summary>
        [Builder.Object] private readonly Label lblParameterName1;
        [Builder.Object] private readonly Label lblParameterName2;
        [Builder.Object] private readonly Label lblParameterName3;
        [Builder.Object] private readonly Label lblParameterName4;
        [Builder.Object] private readonly Label lblParameterName5;

        [Builder.Object] private readonly Button butViewParameter1;
        [Builder.Object] private readonly Button butViewParameter2;
        [Builder.Object] private readonly Button butViewParameter3;
        [Builder.Object] private readonly Button butViewParameter4;
        [Builder.Object] private readonly Button butViewParameter5;

        [Builder.Object] private readonly Button butGenerateParameter1;
        [Builder.Object] private readonly Button butGenerateParameter2;
        [Builder.Object] private readonly Button butGenerateParameter3;
        [Builder.Object] private readonly Button butGenerateParameter4;
        [Builder.Object] private readonly Button butGenerateParameter5;

        /// <summary>
        /// The entries have no Builder.Object attribute, so Autoconnect leaves them alone; they are
        /// created in the constructor from the raw builder objects of the same name.
        /// </summary>
        private readonly PasswordEntry txtValueParameter1;
        private readonly PasswordEntry txtValueParameter2;
        private readonly PasswordEntry txtValueParameter3;
        private readonly PasswordEntry txtValueParameter4;
        private readonly PasswordEntry txtValueParameter5;

        /// <summary>
        /// Assigned before the null check, so it can hold null; every later member reads
        /// connection.Cmd directly and relies on the constructor having got past that check.
        /// </summary>
        private readonly Connection connection;

        /// <summary>
        /// A fresh builder is created for each dialog, so every instance gets its own widget
        /// objects.
        /// </summary>
        public PromptCmdParametersWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private PromptCmdParametersWindow(Connection connection, Builder builder) : base(builder.GetRawOwnedObject(nameof(PromptCmdParametersWindow)))
        {
            // Autoconnect has to run first, because the PasswordVisibilityButton wrappers below
            // read OwnedHandle from the autoconnected butViewParameter fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            // With no connection the dialog cancels itself and returns early, leaving every entry
            // field null, so callers must check the response before reading values.
            if (connection == null)
            {
                // Respond records Cancel as the dialog result before Hide, so a caller that runs
                // the dialog sees a cancelled response without any user action.
                Respond(ResponseType.Cancel);
                Hide();
                return;
            }

            // Each entry gets the connection through TouchConnection and a visibility button for
            // reveal/hide.
            txtValueParameter1 = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtValueParameter1)), new PasswordVisibilityButton(butViewParameter1.OwnedHandle))
            {
                TouchConnection = connection
            };

            txtValueParameter2 = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtValueParameter2)), new PasswordVisibilityButton(butViewParameter2.OwnedHandle))
            {
                TouchConnection = connection
            };

            txtValueParameter3 = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtValueParameter3)), new PasswordVisibilityButton(butViewParameter3.OwnedHandle))
            {
                TouchConnection = connection
            };

            txtValueParameter4 = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtValueParameter4)), new PasswordVisibilityButton(butViewParameter4.OwnedHandle))
            {
                TouchConnection = connection
            };

            txtValueParameter5 = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtValueParameter5)), new PasswordVisibilityButton(butViewParameter5.OwnedHandle))
            {
                TouchConnection = connection
            };

            // The lambdas read the entry fields when clicked, and those fields were all assigned
            // just above, so each button writes into its own slot's entry.
            butGenerateParameter1.Clicked += (_, _) => GenerateParameterValue(txtValueParameter1);
            butGenerateParameter2.Clicked += (_, _) => GenerateParameterValue(txtValueParameter2);
            butGenerateParameter3.Clicked += (_, _) => GenerateParameterValue(txtValueParameter3);
            butGenerateParameter4.Clicked += (_, _) => GenerateParameterValue(txtValueParameter4);
            butGenerateParameter5.Clicked += (_, _) => GenerateParameterValue(txtValueParameter5);

            // Labels are set even for slots whose type is None; SetControlStates hides those
            // labels afterwards.
            lblParameterName1.Text = connection.Cmd.Parameter1Label;
            lblParameterName2.Text = connection.Cmd.Parameter2Label;
            lblParameterName3.Text = connection.Cmd.Parameter3Label;
            lblParameterName4.Text = connection.Cmd.Parameter4Label;
            lblParameterName5.Text = connection.Cmd.Parameter5Label;

            // Default values are loaded before SetControlStates applies any forced reveal.
            txtValueParameter1.Password = connection.Cmd.Parameter1DefaultValue;
            txtValueParameter2.Password = connection.Cmd.Parameter2DefaultValue;
            txtValueParameter3.Password = connection.Cmd.Parameter3DefaultValue;
            txtValueParameter4.Password = connection.Cmd.Parameter4DefaultValue;
            txtValueParameter5.Password = connection.Cmd.Parameter5DefaultValue;

            this.SetControlStates();
        }


        /// <summary>
        /// Returns empty when revealing passwords is not allowed for this connection or the slot's
        /// type is None, whatever the entry holds. Parameter2Value through Parameter5Value follow
        /// the same rule.
        /// </summary>
        public string Parameter1Value
        {
            get
            {
                // The engine and the permission are looked up again on each read rather than
                // cached, so the answer reflects the security state at the time of the call. For
                // example, a Text slot holding "abc" still returns an empty string when
                // AllowRevealPassword returns false.
                var engine = EngineCurrencyManager.EngineOrDefault(connection);
                if (!engine.Security.AllowRevealPassword(this.connection, false) || connection.Cmd.Parameter1DataType == CmdParamDataType.None)
                {
                    return string.Empty;
                }

                return this.txtValueParameter1.Password;
            }
        }

        public string Parameter2Value
        {
            get
            {
                var engine = EngineCurrencyManager.EngineOrDefault(connection);
                if (!engine.Security.AllowRevealPassword(this.connection, false) || connection.Cmd.Parameter2DataType == CmdParamDataType.None)
                {
                    return string.Empty;
                }

                return this.txtValueParameter2.Password;
            }
        }

        public string Parameter3Value
        {
            get
            {
                var engine = EngineCurrencyManager.EngineOrDefault(connection);
                if (!engine.Security.AllowRevealPassword(this.connection, false) || connection.Cmd.Parameter3DataType == CmdParamDataType.None)
                {
                    return string.Empty;
                }

                return this.txtValueParameter3.Password;
            }
        }

        public string Parameter4Value
        {
            get
            {
                var engine = EngineCurrencyManager.EngineOrDefault(connection);
                if (!engine.Security.AllowRevealPassword(this.connection, false) || connection.Cmd.Parameter4DataType == CmdParamDataType.None)
                {
                    return string.Empty;
                }

                return this.txtValueParameter4.Password;
            }
        }

        public string Parameter5Value
        {
            get
            {
                var engine = EngineCurrencyManager.EngineOrDefault(connection);
                if (!engine.Security.AllowRevealPassword(this.connection, false) || connection.Cmd.Parameter5DataType == CmdParamDataType.None)
                {
                    return string.Empty;
                }

                return this.txtValueParameter5.Password;
            }
        }

        /// <summary>
        /// The engine is resolved once and reused for every slot's reveal check.
        /// </summary>
        private void SetControlStates()
        {
            // Worked through for one slot: type Text shows the label and entry, forces reveal on
            // and hides both buttons; type Password shows the label and entry, keeps masking, and
            // shows the buttons only when reveal is allowed; type None hides the label, entry and
            // both buttons.
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            {
                var type = connection.Cmd.Parameter1DataType;
                lblParameterName1.Visible = type != CmdParamDataType.None;
                txtValueParameter1.Visible = type != CmdParamDataType.None;
                // Text-type parameters are always shown in clear. Password-type ones stay masked
                // unless revealed.
                txtValueParameter1.ForceReveal(type == CmdParamDataType.Text);
                // The view and generate buttons appear only for Password slots, and only when
                // revealing is allowed.
                butViewParameter1.Visible = butGenerateParameter1.Visible = type == CmdParamDataType.Password && engine.Security.AllowRevealPassword(this.connection, false);
            }

            {
                // Slots 2 to 5 repeat slot 1's block with their own fields and DataType property;
                // each block sits in its own braces so the local name type can be reused.
                var type = connection.Cmd.Parameter2DataType;
                lblParameterName2.Visible = type != CmdParamDataType.None;
                txtValueParameter2.Visible = type != CmdParamDataType.None;
                txtValueParameter2.ForceReveal(type == CmdParamDataType.Text);
                // The chained assignment gives the view and generate buttons the same visibility,
                // so one cannot appear without the other.
                butViewParameter2.Visible = butGenerateParameter2.Visible = type == CmdParamDataType.Password && engine.Security.AllowRevealPassword(this.connection, false);
            }

            {
                var type = connection.Cmd.Parameter3DataType;
                lblParameterName3.Visible = type != CmdParamDataType.None;
                txtValueParameter3.Visible = type != CmdParamDataType.None;
                txtValueParameter3.ForceReveal(type == CmdParamDataType.Text);
                butViewParameter3.Visible = butGenerateParameter3.Visible = type == CmdParamDataType.Password && engine.Security.AllowRevealPassword(this.connection, false);
            }

            {
                var type = connection.Cmd.Parameter4DataType;
                lblParameterName4.Visible = type != CmdParamDataType.None;
                txtValueParameter4.Visible = type != CmdParamDataType.None;
                txtValueParameter4.ForceReveal(type == CmdParamDataType.Text);
                butViewParameter4.Visible = butGenerateParameter4.Visible = type == CmdParamDataType.Password && engine.Security.AllowRevealPassword(this.connection, false);
            }

            {
                var type = connection.Cmd.Parameter5DataType;
                lblParameterName5.Visible = type != CmdParamDataType.None;
                txtValueParameter5.Visible = type != CmdParamDataType.None;
                txtValueParameter5.ForceReveal(type == CmdParamDataType.Text);
                butViewParameter5.Visible = butGenerateParameter5.Visible = type == CmdParamDataType.Password && engine.Security.AllowRevealPassword(this.connection, false);
            }

        }


        /// <summary>
        /// Opens the generator. A null or empty result, such as from a cancelled generator, leaves
        /// the entry unchanged.
        /// </summary>
        private static void GenerateParameterValue(PasswordEntry entry)
        {
            // The generator is shown and its result returned before this method continues, so the
            // entry is only updated once the generator is closed.
            var password = UIManager.ShowPasswordGenerator();
            if (string.IsNullOrEmpty(password))
            {
                return;
            }

            // Setting Password replaces whatever the entry held, including a default value or text
            // the user had already typed.
            entry.Password = password;
        }
    }
}
