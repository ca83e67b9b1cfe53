/*
 * Shows a connection type and, where allowed, lets the user change it. It shows either a single
 * fixed display with image, text and radio button, or a list of radio entries, one per descriptor.
 * SetControlStates chooses between the two boxes from AllowChangeType and DisableChangeTypes.
 * LoadDescriptors builds the list and SetActiveTypeDescriptor changes the choice from code; both
 * mute events so that only user choices reach SelectedChanged.
 */
#pragma warning disable 0067

using ITypeDescriptor = Daldevel.RemoteDesktopManager.Business.ITypeDescriptor;
using IConnectionTypeDescriptor = Daldevel.RemoteDesktopManager.Business.IConnectionTypeDescriptor;
using Image = Daldevel.Drawing.Image;
using Gtk;
using Client.Helpers;
using Daldevel.Utils;
using Pixbuf = Gdk.Pixbuf;

namespace Client.Views.Connections;

public class TypeDescriptorSelectionView : ScrolledWindow, ITypeDescriptorSelection
{
    /// <summary>
    /// One list row: the descriptor's small image and a radio button labelled with its name. A null
    /// descriptor leaves the box empty and not made visible.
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
            
            this.Descriptor = descriptor;
            this.RadioButton = new RadioButton(descriptor.Name) { Visible = true };
            
            Add(new Gtk.Image((Pixbuf)descriptor.DefaultSmallImage) { Visible = true });
            Add(this.RadioButton);
        }

        public IConnectionTypeDescriptor Descriptor
        {
            get;
        }

        public RadioButton RadioButton
        {
            get;
        }

        public bool Selected
        {
            get => this.RadioButton.Active;
            set => this.RadioButton.Active = value;
        }
    }

#pragma warning disable 0649, 0169
    [Builder.Object] private readonly Box boxSelected;
    [Builder.Object] private readonly Box boxDescriptors;
    [Builder.Object] private readonly Gtk.Image image;
    [Builder.Object] private readonly RadioButton rbSelected;
    [Builder.Object] private readonly Label lblText;
#pragma warning restore 0649, 0169
    
    private bool disableChangeTypes;
    private bool allowChangeType;
    /// <summary>
    /// Set while code changes radio states, so that OnSelectedChanged ignores the toggles this
    /// causes.
    /// </summary>
    private bool muteEvents;
    private ITypeDescriptor connectionTypeDescriptor;

    public TypeDescriptorSelectionView() : this(BuilderHelper.CreateBuilder())
    {
    }

    private TypeDescriptorSelectionView(Builder builder) : base(builder.GetRawOwnedObject(nameof(TypeDescriptorSelectionView)))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
    }
    
    public Action<object, EventArgs> SelectedChanged { get; set; }
    
    public Widget FrameUserControl { get; set; }
    
    /// <summary>
    /// Setting this flag, or DisableChangeTypes, reapplies the control states immediately.
    /// </summary>
    public bool AllowChangeType { 
        get => allowChangeType;
        set
        {
            allowChangeType = value;
            SetControlStates();
        }
    }
    
    public bool DisableChangeTypes { 
        get => disableChangeTypes;
        set
        {
            disableChangeTypes = value;
            SetControlStates();
        }
    }
    
    public Image Image
    {
        set
        {
            image.Pixbuf = (Pixbuf)value;
        }
        get => (Image)image.Pixbuf;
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
    public IConnectionTypeDescriptor CurrentTypeDescriptor => 
        boxDescriptors.Children.OfType<TypeDescriptorEntry>().FirstOrDefault(entry => entry.Selected)?.Descriptor;
    
    /// <summary>
    /// The fixed box shows when changing is not allowed or is disabled, and the list shows
    /// otherwise; for example, AllowChangeType true with DisableChangeTypes false shows the list.
    /// The fixed radio button becomes insensitive when changes are disabled.
    /// </summary>
    public void SetControlStates()
    {
        boxSelected.Visible = !AllowChangeType || DisableChangeTypes;
        rbSelected.Sensitive = !DisableChangeTypes;

        boxDescriptors.Visible = !boxSelected.Visible;
    }

    /// <summary>
    /// Selects each entry whose descriptor Equals the given one, deselecting all others, and copies
    /// the descriptor's large image and name into the fixed display.
    /// </summary>
    public void SetActiveTypeDescriptor(IConnectionTypeDescriptor descriptor)
    {
        muteEvents = true;
        
        boxDescriptors.Children.OfType<TypeDescriptorEntry>().ForEach(entry => entry.Selected = entry.Descriptor.Equals(descriptor));

        this.Image = (Image)descriptor.GetLargeImage();
        this.Text = descriptor.Name;
        muteEvents = false;
    }

    /// <summary>
    /// Empty input turns off type changing, which shows the fixed box. Otherwise every radio button
    /// joins the first one's group so only one can be active. The entry whose descriptor is == to
    /// TypeDescriptor starts selected.
    /// </summary>
    public void LoadDescriptors(IConnectionTypeDescriptor[] descriptors)
    {
        if (descriptors.IsEmpty())
        {
            this.AllowChangeType = false;
            return;
        }

        muteEvents = true;
        RadioButton radioButton = null;
        for (var i = 0; i < descriptors.Length; i++)
        {
            var entry = new TypeDescriptorEntry(descriptors[i]);

            if (i == 0)
            {
                radioButton = entry.RadioButton;
            }
            else
            {
                entry.RadioButton.JoinGroup(radioButton);
            }
            
            entry.RadioButton.Toggled += (sender, args) => OnSelectedChanged(entry, args);

            entry.Selected = descriptors[i] == this.TypeDescriptor;
            
            boxDescriptors.Add(entry);
        }

        muteEvents = false;
    }

    /// <summary>
    /// Toggled fires for the button turned off as well as the one turned on, so only the newly
    /// active entry raises SelectedChanged, with its descriptor passed as the sender.
    /// </summary>
    private void OnSelectedChanged(object sender, EventArgs args)
    {
        if (muteEvents || sender is not TypeDescriptorEntry { Selected: true } entry)
        {
            return;
        }
        
        this.SelectedChanged?.Invoke(entry.Descriptor, args);
    }
}
