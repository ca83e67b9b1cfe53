/*
 * Dialog that collects settings for extracting an OTP entry from a connection: a name field and
 * two checkboxes, each bound by key path to an exported property that raises key-value change
 * notifications. LoadView reads the two checkbox values from the saved options before binding, so
 * the controls open showing the stored choices. It then lays out a header with a grid under it and
 * sizes the view from the grid. OnBeforeOKClick writes the checkbox values back to the options,
 * but only once the base validation passes. The entered name stays on OtpName for the caller to
 * read.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using NativeHelper = Daldevel.NativeHelper.NativeHelper;
using Client;

namespace Daldevel.RemoteDesktopManager;

public class RefactoringExtractOTPEntryViewController : BaseViewController
{
    /// <summary>
    /// Both flags start true, but LoadView replaces them with the saved option values before the
    /// checkboxes are bound.
    /// </summary>
    private bool applyToAllMatchingSession = true;
    private bool createInSameGroup = true;
    private string otpName;

    public RefactoringExtractOTPEntryViewController(ConnectionEngine engine, Connection connection)
    {
        // The default name is the connection name plus " OTP"; for example, a connection named
        // Web01 gives "Web01 OTP".
        OtpName = $"{connection.Name} OTP";
        LoadEngine(engine);
    }

    /// <summary>
    /// The exported key must match the key path string in the text field binding. The
    /// Will/DidChangeValue pair lets the bound field refresh when the property is set from code.
    /// </summary>
    [Export("otpName")]
    public string OtpName
    {
        get => otpName;
        set
        {
            WillChangeValue("otpName");
            otpName = value;
            DidChangeValue("otpName");
        }
    }

    [Export("applyToAllMatchingSession")]
    public bool ApplyToAllMatchingSession
    {
        get => applyToAllMatchingSession;
        set
        {
            WillChangeValue("applyToAllMatchingSession");
            applyToAllMatchingSession = value;
            DidChangeValue("applyToAllMatchingSession");
        }
    }

    [Export("createInSameGroup")]
    public bool CreateInSameGroup
    {
        get => createInSameGroup;
        set
        {
            WillChangeValue("createInSameGroup");
            createInSameGroup = value;
            DidChangeValue("createInSameGroup");
        }
    }

    public override void LoadView()
    {
        base.LoadView();

        // Continuous updates push every edit to the property right away rather than at the end of
        // editing, so the value is current when OK is pressed.
        var bindingOptions = new BindingOptions
        {
            ContinuouslyUpdatesValue = true
        };
        // Set before the bindings are created so the checkboxes open showing the stored choices.
        CreateInSameGroup = OptionExtension.RefactoringExtractOTPInSameGroup;
        ApplyToAllMatchingSession = OptionExtension.RefactoringExtractOTPShowMatchingSessions;


        var headerView = new HeaderView
        {
            TranslatesAutoresizingMaskIntoConstraints = false,
            Image = ImageResources.DashboardOTPLarge,
            Title = UIResources.mnuExtractOTPEntry
        };
        headerView.EmbedUnder(View);

        var uiGrid = new UIGrid.UIGrid(Class.Name);
        UIBox uiBox = uiGrid.CreateBox(false);

        var ownerTextFieldCell = new UITextFieldCell(300);
        ownerTextFieldCell.NativeTextField.Bind("value", this, "otpName", bindingOptions);

        uiBox.CreateStandardRow(new UILabelCell(UIResources.lblNewEntryName, 150, true), ownerTextFieldCell);


        var showMatchingSessionCheckBoxCell =
            new UICheckBoxCell(UIResources.lblShowMatchingSessionsWithNewOTPEntry, 300);
        showMatchingSessionCheckBoxCell.NativeButton.Bind("value", this, "applyToAllMatchingSession", bindingOptions);

        uiBox.CreateCheckboxRow(new UISpaceCell(150), showMatchingSessionCheckBoxCell);


        var createInSameGrouopCheckBoxCell = new UICheckBoxCell(UIResources.lblCreateOTPInSameGroup, 300);
        createInSameGrouopCheckBoxCell.NativeButton.Bind("value", this, "createInSameGroup", bindingOptions);

        uiBox.CreateCheckboxRow(new UISpaceCell(150), createInSameGrouopCheckBoxCell);

        uiGrid.EmbedUnder(View, headerView, null);


        // The preferred height is the grid's minimum plus 75; a grid 120 high gives 195.
        CGSize minSize = uiGrid.GetMinimumSize(false);
        View.PreferredSize = new CGSize(minSize.Width, minSize.Height + 75);
    }

    public override bool OnBeforeOKClick()
    {
        if (!base.OnBeforeOKClick())
        {
            return false;
        }

        // Only the two checkbox choices are persisted. OtpName is not saved here.
        OptionExtension.RefactoringExtractOTPInSameGroup = CreateInSameGroup;
        OptionExtension.RefactoringExtractOTPShowMatchingSessions = ApplyToAllMatchingSession;

        return true;
    }
}
