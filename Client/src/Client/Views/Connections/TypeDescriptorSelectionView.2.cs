/*
 * Shows a connection type either as one fixed, selected entry (boxSelected) or as a radio list
 * with one entry per descriptor (boxDescriptors). LoadDescriptors builds the radio entries in a
 * single group and preselects the one that is the same object as TypeDescriptor. Choosing an entry
 * raises SelectedChanged with its descriptor unless muteEvents is set. SetControlStates picks the
 * visible box, and the AllowChangeType and DisableChangeTypes setters each call it.
 */
using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Utils;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Connections;

public class TypeDescriptorSelectionView : ScrolledWindow, ITypeDescriptorSelection
{
    /// <summary>
    /// One row holding the descriptor's small image and a radio button with its name; a null
    /// descriptor leaves an empty, hidden box with null Descriptor and RadioButton.
    /// </summary>
    private class TypeDescriptorEntry : Box
    {
        public TypeDescriptorEntry(IConnectionTypeDescriptor descriptor) : base(Orientation.Horizontal, 5)
        {
            if (descriptor == null)
            {
                return;
            }

            Visible = true;
            Descriptor = descriptor;

            RadioButton = new RadioButton(descriptor.Name) { Visible = true };
            Add(new Gtk.Image((Pixbuf) descriptor.DefaultSmallImage) { Visible = true });
            Add(RadioButton);
        }

        public IConnectionTypeDescriptor Descriptor { get; }
        public RadioButton RadioButton { get; }

        public bool Selected
        {
            get => RadioButton.Active;
            set => RadioButton.Active = value;
        }
    }

    [Gtk.Builder.Object] private readonly Box boxSelected;
    [Gtk.Builder.Object] private readonly Box boxDescriptors;
    [Gtk.Builder.Object] private readonly Gtk.Image image;
    [Gtk.Builder.Object] private readonly RadioButton rbSelected;
    [Gtk.Builder.Object] private readonly Label lblText;

    private bool disableChangeTypes;
    private bool allowChangeType;
    private bool muteEvents;
    private ITypeDescriptor connectionTypeDescriptor;

    public TypeDescriptorSelectionView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private TypeDescriptorSelectionView(Builder builder) : base(builder.GetRawOwnedObject("TypeDescriptorSelectionView"))
    {
        builder.Autoconnect(this);

        this.Translate();
    }

    public Action<object, EventArgs> SelectedChanged { get; set; }
    public Widget FrameUserControl { get; set; }
    public bool AllowChangeType
    {
        get => allowChangeType;
        set
        {
            allowChangeType = value;
            SetControlStates();
        }
    }
    public bool DisableChangeTypes
    {
        get => disableChangeTypes;
        set
        {
            disableChangeTypes = value;
            SetControlStates();
        }
    }

    public Image Image
    {
        get => (Image)image.Pixbuf;
        set => image.Pixbuf = (Pixbuf)value;
    }

    public bool Selected
    {
        get => rbSelected.Active;
        set => rbSelected.Active = value;
    }

    public int SubMode { get; set; }

    public string Text
    {
        get => lblText.Text;
        set => lblText.Text = value;
    }

    public ITypeDescriptor TypeDescriptor { get; set; }
    /// <summary>
    /// Descriptor of the first selected entry, or null when no entry is selected.
    /// </summary>
    public IConnectionTypeDescriptor CurrentTypeDescriptor => boxDescriptors.Children.OfType<TypeDescriptorEntry>().FirstOrDefault(entry => entry.Selected)?.Descriptor;

    public void SetControlStates()
    {
        // The fixed box shows when type changes are not allowed or are disabled; AllowChangeType
        // true with DisableChangeTypes false shows the radio list instead.
        boxSelected.Visible = !AllowChangeType || DisableChangeTypes;
        rbSelected.Sensitive = !DisableChangeTypes;
        boxDescriptors.Visible = !boxSelected.Visible;
    }

    /// <summary>
    /// Selects entries by Equals and updates the image and text; muting keeps the resulting toggles
    /// from raising SelectedChanged. The descriptor must not be null, since its name and image are
    /// read.
    /// </summary>
    public void SetActiveTypeDescriptor(IConnectionTypeDescriptor descriptor)
    {
        muteEvents = true;

        boxDescriptors.Children.OfType<TypeDescriptorEntry>().ForEach(entry => entry.Selected = entry.Descriptor.Equals(descriptor));
        Image = descriptor.GetLargeImage(string.Empty);
        Text = descriptor.Name;

        muteEvents = false;
    }

    /// <summary>
    /// An empty array turns off type changes and adds nothing. Otherwise the first entry's radio
    /// leads the group and the others join it, so only one entry can be active at a time.
    /// </summary>
    public void LoadDescriptors(IConnectionTypeDescriptor[] descriptors)
    {
        if (descriptors.IsEmpty())
        {
            AllowChangeType = false;
            return;
        }

        muteEvents = true;
        RadioButton currentRadio = null;

        for (var i = 0; i < descriptors.Length; i++)
        {
            TypeDescriptorEntry entry = new(descriptors[i]);

            if (i == 0)
            {
                currentRadio = entry.RadioButton;
            }
            else
            {
                entry.RadioButton.JoinGroup(currentRadio);
            }

            // Passes the entry, not the radio button, as sender so the handler can read its
            // descriptor.
            entry.RadioButton.Toggled += (_, args) => OnSelectedChanged(entry, args);
            
            // Compares by reference against TypeDescriptor. Events are muted, so matching here
            // does not raise SelectedChanged.
            entry.Selected = descriptors[i] == TypeDescriptor;
            boxDescriptors.Add(entry);
        }

        muteEvents = false;
    }

    /// <summary>
    /// A radio switch toggles both the old and the new button, so only the entry becoming selected
    /// raises SelectedChanged.
    /// </summary>
    private void OnSelectedChanged(object sender, EventArgs args)
    {
        if (muteEvents || sender is not TypeDescriptorEntry {Selected: true} entry)
        {
            return;
        }

        SelectedChanged?.Invoke(entry.Descriptor, args);
    }
}
