/*
 * Builds one input panel per credential field described by a BaseInMemoryCredentials object and
 * gathers the typed values back as a dictionary keyed by field ID. InitializePanels creates panels
 * for the plain fields and then for the extra fields, which arrive pre-filled, and wires each
 * panel's ValueChanged to SetControlStates. SetControlStates enables OK according to the
 * required-fields mode, and Fields turns the panels' current values into InMemoryCredentialField
 * values for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Windows;

public class InMemoryCredentialWindow : BaseModalDialog
{
    [Builder.Object]
    private readonly Box boxFields;
    [Builder.Object]
    private readonly Image imgHeader;
    [Builder.Object]
    private readonly Label lblTitle;
    [Builder.Object]
    private readonly Button butOk;

    /// <summary>
    /// Created on first use through FieldPanels.
    /// </summary>
    private List<InMemoryFieldPanel> fieldPanels;
    
    private BaseInMemoryCredentials inMemoryCredentials;

    public InMemoryCredentialWindow(BaseInMemoryCredentials inMemoryCredentials) : this(inMemoryCredentials, BuilderHelper.CreateBuilder())
    {
    }

    private InMemoryCredentialWindow(BaseInMemoryCredentials inMemoryCredentials, Builder builder) :
        base(builder.GetRawOwnedObject(nameof(InMemoryCredentialWindow)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);

        lblTitle.Text = inMemoryCredentials.Title;
        this.inMemoryCredentials = inMemoryCredentials;

        InitializePanels();
        // Sets the initial OK state before any value has changed.
        SetControlStates(this, EventArgs.Empty);
    }

    public List<InMemoryFieldPanel> FieldPanels => fieldPanels ??= new List<InMemoryFieldPanel>();

    /// <summary>
    /// Builds a new dictionary on each read; each value wraps the panel's name, its text turned
    /// into a secret string, and its sensitivity. Two panels with the same ID make ToDictionary
    /// throw an ArgumentException.
    /// </summary>
    public Dictionary<Guid, InMemoryCredentialField> Fields =>
        FieldPanels.Select(f =>
        {
            return new ValueTuple<Guid, InMemoryCredentialField>(f.ID, new InMemoryCredentialField(f.Name, SecretStringUtils.FromString(f.Value), f.IsSensitive));
        }).ToDictionary(x => x.Item1, y => y.Item2);

    private void InitializePanels()
    {
        if (inMemoryCredentials == null)
        {
            return;
        }

        // Since we "Add" the GtkWidget, the newer ones will be placed last, that's why we add them in reverse order
        if (inMemoryCredentials.Fields != null)
        {
            foreach ((Guid id, (string name, bool isSensitive)) in inMemoryCredentials.Fields.Reverse())
            {
                var field = new InMemoryFieldPanel(id, name, isSensitive);
                field.ValueChanged += SetControlStates;
                FieldPanels.Add(field);
                boxFields.Add(field);
            }
        }

        if (inMemoryCredentials.ExtraFields != null)
        {
            foreach ((Guid id, (string name, string value, bool isSensitive)) in inMemoryCredentials.ExtraFields.Reverse())
            {
                // Extra fields start with their supplied value, so in the all-fields mode they
                // already count as filled.
                var field = new InMemoryFieldPanel(id, name, isSensitive) { Value = value };

                field.ValueChanged += SetControlStates;
                FieldPanels.Add(field);
                boxFields.Add(field);
            }
        }
    }

    /// <summary>
    /// Runs once after the panels are built and again on each value change, so the OK button
    /// matches the current field values.
    /// </summary>
    private void SetControlStates(object sender, EventArgs e)
    {
        var canConfirm = false;

        // In the all-fields mode every panel needs a value, and with no panels All returns true,
        // so OK is enabled. In the some-fields mode one filled panel whose ID is in RequiredFields
        // is enough; for example, two required fields with one filled enables OK. Any other mode
        // leaves OK disabled.
        switch (inMemoryCredentials.RequiredFieldsMode)
        {
            case BaseInMemoryCredentials.RequiredMode.AllFieldsMustBeSpecified:
                canConfirm = FieldPanels.All(f => !string.IsNullOrEmpty(f.Value));
                break;
            case BaseInMemoryCredentials.RequiredMode.SomeFieldsMustBeSpecified:
                canConfirm = FieldPanels.Any(f => inMemoryCredentials.RequiredFields.Any(i => i == f.ID) && !string.IsNullOrEmpty(f.Value));
                break;
        }

        butOk.Sensitive = canConfirm;
    }
}
