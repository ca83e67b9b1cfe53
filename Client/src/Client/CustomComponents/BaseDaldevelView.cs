/*
 * An abstract labelled input control that inflates a layout supplied by a subclass into itself. It
 * then finds a label, a root container and a mandatory-marker image by fixed ids, and reads
 * labelID and isMandatory from the XML attributes. Setting Enabled is applied to the root
 * container and to every view inside it. The layout must contain views with the ids txtLabel,
 * rootView and imgMandatory, because InitView and the properties use all three without null
 * checks.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Daldevel.RemoteDesktopManager.Managers;
using _Microsoft.Android.Resource.Designer;

namespace Client.CustomComponents;

public abstract class BaseDaldevelView : LinearLayout
{
    protected const string BUNDLE_KEY_SUPER_STATE = "SUPER_STATE";

    private bool isMandatory;
    /// <summary>
    /// This is read inside InitView, which runs from the base constructor, before the subclass
    /// constructor body runs. An override must therefore not depend on fields that the subclass
    /// constructor sets.
    /// </summary>
    protected abstract int LayoutResourceId { get; }

    /// <summary>
    /// This constructor skips InitView, so txtLabel, RootView and imgMandatory stay null here.
    /// </summary>
    public BaseDaldevelView(Context context) : base(context)
    {

    }

    public BaseDaldevelView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InitView(context, attrs);
    }

    public BaseDaldevelView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        InitView(context, attrs);
    }

    public BaseDaldevelView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        InitView(context, attrs);
    }

    protected BaseDaldevelView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// This reports and changes the inflated root container, not the LinearLayout's own enabled
    /// flag.
    /// </summary>
    public override bool Enabled
    {
        get => RootView.Enabled;
        set
        {
            // SetEnabled only touches descendants, so the root itself is set on the next line.
            SetEnabled(value, RootView);
            RootView.Enabled = value;
        }
    }

    public bool IsMandatory
    {
        get => isMandatory;
        set
        {
            isMandatory = value;
            // Gone hides the marker and frees its space in the layout.
            this.imgMandatory.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    public virtual string Label
    {
        get => txtLabel.Text;
        set => txtLabel.Text = value;
    }

    /// <summary>
    /// This is null when the XML does not set labelID, and it can only be set from attributes.
    /// </summary>
    public string LabelID { get; private set; }

    public virtual ViewStates LabelVisibility
    {
        get => txtLabel.Visibility;
        set => txtLabel.Visibility = value;
    }

    public ViewStates RootVisibility
    {
        get => RootView.Visibility;
        set => RootView.Visibility = value;
    }
    protected ImageView imgMandatory { get; private set; }
    protected ViewGroup RootView { get; private set; }
    protected TextView txtLabel { get; private set; }

    /// <summary>
    /// The walk is depth-first, so grandchildren are set before their parent. For root &gt;
    /// LinearLayout &gt; EditText, the EditText changes first and the LinearLayout second.
    /// </summary>
    private static void SetEnabled(bool enabled, ViewGroup viewGroup)
    {
        for (int i = 0; i < viewGroup.ChildCount; i++)
        {
            View child = viewGroup.GetChildAt(i);
            if (child != null)
            {
                if (child is ViewGroup childView)
                {
                    SetEnabled(enabled, childView);
                }

                child.Enabled = enabled;
            }
        }
    }

    private void InitView(Context context, IAttributeSet attrs)
    {
        // attachToRoot is true, so the inflated views become children of this view, which is what
        // lets the FindViewById calls below find them.
        LayoutInflater.From(context).Inflate(LayoutResourceId, this, true);

        txtLabel = FindViewById<TextView>(Resource.Id.txtLabel);
        RootView = FindViewById<ViewGroup>(Resource.Id.rootView);
        imgMandatory = FindViewById<ImageView>(Resource.Id.imgMandatory);

        imgMandatory.SetImageDrawable(ImageResources.GetSvgImage(SvgNames.Dot, ImagePaletteType.Link, 14));

        TypedArray attributes = null;

        try
        {
            // attrs may carry values for labelID and isMandatory declared on the BaseDaldevelView
            // styleable.
            attributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.BaseDaldevelView);
            this.LabelID = attributes.GetString(Resource.Styleable.BaseDaldevelView_labelID);
            // The value goes through the property so the marker's visibility is updated too. An
            // absent attribute hides it.
            this.IsMandatory = attributes.GetBoolean(Resource.Styleable.BaseDaldevelView_isMandatory, false);
        }
        finally
        {
            // The null check covers an exception thrown before the assignment. Recycle hands the
            // TypedArray back after use.
            attributes?.Recycle();
        }
    }
}
