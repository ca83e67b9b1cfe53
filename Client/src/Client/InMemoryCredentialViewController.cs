/*
 * Builds a form from the fields of a set of in-memory credentials and hands back what the user
 * typed. LoadView creates one observable model per field, bound continuously to a password cell
 * for sensitive fields or a plain text field otherwise. Each edit fires ValueChanged, which
 * enables OK according to the credentials' required-field mode. On OK, every model is copied into
 * Fields, keyed by field id, with its value wrapped as a secret string. LoadView must run before
 * OnBeforeOKClick, since it creates both Fields and the models.
 */
using AppKit;
using CoreGraphics;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static Daldevel.RemoteDesktopManager.Business.BaseInMemoryCredentials;

namespace Client
{
    public class InMemoryCredentialViewController : BaseViewController
    {
        private readonly BaseInMemoryCredentials inMemoryCredentials;
        /// <summary>
        /// One model per credential field, in the order the credentials list them; read by both
        /// validation and OK.
        /// </summary>
        private readonly List<InMemoryCredentialModel> modelsList = new List<InMemoryCredentialModel>();

        public InMemoryCredentialViewController(ConnectionEngine engine, BaseInMemoryCredentials inMemoryCredentials) : base(engine)
        {
            this.inMemoryCredentials = inMemoryCredentials;
        }

        /// <summary>
        /// Created empty in LoadView and filled only when OK is accepted.
        /// </summary>
        public Dictionary<Guid, InMemoryCredentialField> Fields { get; private set; }

        public override void LoadView()
        {
            base.LoadView();

            this.Fields = new Dictionary<Guid, InMemoryCredentialField>();

            HeaderView headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = this.inMemoryCredentials.Title;
            headerView.Image = ImageResources.DashboardCredentialsLarge;

            // Constraint layout is used for the header, so autoresizing translation is turned off.
            View.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddSubview(headerView);

            // The header has a fixed height of 75; the preferred size below adds the same 75 on
            // top of the grid.
            headerView.AddConstraint(NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 75));

            View.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(headerView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, 0)
            });

            UIGrid grid = new UIGrid(Class.Name);

            UIBox box = grid.CreateBox();

            foreach (var field in this.inMemoryCredentials.Fields)
            {
                InMemoryCredentialModel model = new InMemoryCredentialModel(field.Key, field.Value.name, field.Value.isSensitive);

                // Both branches bind the cell to the model's "value" with continuous updates, so
                // each keystroke reaches the model and fires the observer.
                if (field.Value.isSensitive)
                {
                    UIPasswordViewCell cell = new UIPasswordViewCell(Engine, 200);
                    cell.NativePasswordView.TextField.Bind("value", model, "value", new BindingOptions { ContinuouslyUpdatesValue = true });
                    cell.NativePasswordView.ShowOptionButton = false;
                    cell.NativePasswordView.ShowToggleButton = true;
                    box.CreateStandardRow(new UILabelCell(model.Name, 150, true), cell);
                }
                else
                {
                    UITextFieldCell cell = new UITextFieldCell(200);
                    cell.NativeTextField.Bind("value", model, "value", new BindingOptions { ContinuouslyUpdatesValue = true });
                    box.CreateStandardRow(new UILabelCell(model.Name, 150, true), cell);
                }

                // Validation runs only on edits, so OK stays disabled until the first change, even
                // when there are no fields.
                this.ObservingHandler.StartObserving(model, "value", NSKeyValueObservingOptions.New, this.ValueChanged);
                this.modelsList.Add(model);
            }

            grid.EmbedUnder(View, headerView, null);
            // Width is fixed at 450; height is the grid's minimum plus the 75 point header.
            View.PreferredSize = new CGSize(450, grid.GetMinimumSize().Height + 75);

            // DialogHost is used here without a null check, unlike the other view controllers.
            DialogHost.OKButton.Enabled = false;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Dictionary.Add throws on a repeated Id, so each model id must be unique.
            foreach (var model in this.modelsList)
            {
                this.Fields.Add(model.Id, new InMemoryCredentialField(model.Name, SecretStringUtils.FromString(model.Value), model.IsSensitive));
            }

            return true; 
        }

        private void ValueChanged()
        {
            bool isValid = false;

            // All needs every field non-empty, ignoring RequiredFields. Any needs at least one
            // field whose id is in RequiredFields to be non-empty: with fields A and B and
            // RequiredFields {B}, filling only A keeps OK disabled, and filling B enables it. Any
            // other mode leaves isValid false.
            switch (this.inMemoryCredentials.RequiredFieldsMode)
            {
                case RequiredMode.All:
                    isValid = this.modelsList.All(f => !string.IsNullOrEmpty(f.Value));
                    break;
                case RequiredMode.Any:
                    isValid = this.modelsList.Any(f => this.inMemoryCredentials.RequiredFields.Any(i => i == f.Id) && !string.IsNullOrEmpty(f.Value));
                    break;
            }

            DialogHost.OKButton.Enabled = isValid;
        }

        /// <summary>
        /// An NSObject, so text fields can bind to it and the observer can watch "value"; the
        /// Will/Did change calls notify observers when the value is set.
        /// </summary>
        private class InMemoryCredentialModel : NSObject
        {
            private string value;

            public InMemoryCredentialModel(Guid id, string name, bool isSensitive)
            {
                this.Id = id;
                this.Name = name;
                this.IsSensitive = isSensitive;
            }

            public Guid Id { get; private set; }
            public bool IsSensitive { get; private set; }
            public string Name { get; private set; }

            [Export("value")]
            public string Value
            {
                get => value;
                set
                {
                    WillChangeValue("value");
                    this.value = value;
                    DidChangeValue("value");
                }
            }
        }
    }
}
