/*
 * Builds in code the prompt for a Secret Server request, choosing its fields from the
 * SecretServerAPICode given to the constructor. Check-out and extend check-out get a reason text,
 * the password prompt gets a password field, and the approval request gets a duration pop-up plus
 * a reason. The fields bind through KVC to the comment, password and duration properties. The
 * comment and password setters call SetControlStates, which enables the dialog's OK button only
 * when the field that code needs is non-empty. ExpirationDate turns the chosen duration into a UTC
 * time when read.
 */
using System;
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public class SecretServerSecurityPromptViewController : BaseViewController
    {
        /// <summary>
        /// Selects both the rows LoadView builds and the rule SetControlStates applies to the OK
        /// button.
        /// </summary>
        private readonly SecretServerAPICode apiCode;
        /// <summary>
        /// Filled once by AvailableDurations and reused afterwards.
        /// </summary>
        private NSArray availableDurations;
        private string comment;
        /// <summary>
        /// Initial duration, and also the fallback when the pop-up supplies null or a value the
        /// enum does not define.
        /// </summary>
        private SecretServerApprovalDuration duration = SecretServerApprovalDuration.Minute30;
        private string password;

        public SecretServerSecurityPromptViewController(SecretServerAPICode apiCode)
        {
            this.apiCode = apiCode;
        }

        /// <summary>
        /// The setter is private but exported, so bindings write it through KVC; with
        /// ContinuouslyUpdatesValue each keystroke runs SetControlStates and re-evaluates the OK
        /// button.
        /// </summary>
        [Export("comment")]
        public string Comment
        {
            get => this.comment;
            private set
            {
                this.WillChangeValue("comment");
                this.comment = value;
                this.DidChangeValue("comment");
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Computed from the clock on every read, so two reads give different times. Most cases add
        /// a fixed span to UtcNow, e.g. Hour1 read at 09:00 UTC gives 10:00 UTC. Hours12 and
        /// Hours48 instead end at the last tick of the current or next local day: at local 10:00,
        /// Hours12 gives 23:59:59.9999999 local today and Hours48 the same time tomorrow, each
        /// converted to UTC. Any other value returns the current UTC time.
        /// </summary>
        public DateTime ExpirationDate
        {
            get
            {
                switch (this.duration)
                {
                    case SecretServerApprovalDuration.Minute30:
                        return DateTime.UtcNow.AddMinutes(30);
                    case SecretServerApprovalDuration.Hour1:
                        return DateTime.UtcNow.AddHours(1);
                    case SecretServerApprovalDuration.Hours4:
                        return DateTime.UtcNow.AddHours(4);
                    case SecretServerApprovalDuration.Hours8:
                        return DateTime.UtcNow.AddHours(8);
                    case SecretServerApprovalDuration.Hours12:
                        return DateTime.Now.Date.AddDays(1).AddTicks(-1).ToUniversalTime();
                    case SecretServerApprovalDuration.Hours24:
                        return DateTime.UtcNow.AddHours(24);
                    case SecretServerApprovalDuration.Hours48:
                        return DateTime.Now.Date.AddDays(2).AddTicks(-1).ToUniversalTime();
                    case SecretServerApprovalDuration.Day7:
                        return DateTime.UtcNow.AddDays(7);
                    case SecretServerApprovalDuration.Day30:
                        return DateTime.UtcNow.AddDays(30);
                    default:
                        return DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Same KVC pattern as Comment; each change re-evaluates the OK button for the password
        /// prompt.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get => this.password;
            private set
            {
                this.WillChangeValue("password");
                this.password = value;
                this.DidChangeValue("password");
                this.SetControlStates();
            }
        }

        /// <summary>
        /// Built once and cached, so the pop-up's content and the object DurationValue returns come
        /// from the same array; the selected object then matches one of the content items.
        /// </summary>
        [Export("availableDurations")]
        private NSArray AvailableDurations
        {
            get
            {
                if (this.availableDurations == null)
                {
                    this.availableDurations = UIHelper.GetEnumValues<SecretServerApprovalDuration>(null);
                }

                return this.availableDurations;
            }
        }

        /// <summary>
        /// The getter scans the cached entries for the one whose value equals duration and returns
        /// null if none does. The setter stores the chosen entry's value; for example, picking the
        /// Hours4 entry sets duration to Hours4, while null or an undefined value falls back to
        /// Minute30.
        /// </summary>
        [Export("duration")]
        private EnumValueModel DurationValue
        {
            get
            {
                for (nuint i = 0; i < this.AvailableDurations.Count; i++)
                {
                    var item = this.AvailableDurations.GetItem<EnumValueModel>(i);
                    if (item != null && (SecretServerApprovalDuration) item.Value == this.duration)
                        return item;
                }

                return null;
            }
            set
            {
                this.WillChangeValue("duration");
                if (value == null || !Enum.IsDefined(typeof(SecretServerApprovalDuration), value.Value))
                    this.duration = SecretServerApprovalDuration.Minute30;
                else
                    this.duration = (SecretServerApprovalDuration) value.Value;

                this.DidChangeValue("duration");
            }
        }

        public override void LoadView()
        {
            base.LoadView();
            
            this.View.TranslatesAutoresizingMaskIntoConstraints = false;
            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            // Extend check-out gets a combined Secret Server title; every other code uses the
            // general security prompt title.
            headerView.Title = this.apiCode == SecretServerAPICode.ExtendCheckOut ? StaticResources.SecretServer + " - " + UIResources.lblExtendCheckOut : UIResources.gbSecretServerSecurityPrompt;
            headerView.Image = ImageResources.DashboardSecretServerLarge;
            headerView.EmbedUnder(this.View);

            var uiGrid = new UIGrid.UIGrid(this.Class.Name);
            var uIBox = uiGrid.CreateBox(false);
            // An apiCode not listed here adds no rows, and SetControlStates then keeps OK disabled
            // for it.
            switch (this.apiCode)
            {
                case SecretServerAPICode.CheckOut:
                {
                    var textViewCell = new UITextViewCell(120, 350, false);
                    textViewCell.NativeTextView.Bind(AppkitConstants.ValueBindingName, this,
                        "self.comment", new BindingOptions {ContinuouslyUpdatesValue = true});
                    uIBox.CreateRow(textViewCell.GetMinimumRowHeight(), new UICell[]
                    {
                        new UILabelCell(UIResources.lblReasonForView, 150, true),
                        textViewCell
                    });
                }
                    break;
                case SecretServerAPICode.ExtendCheckOut:
                {
                    var textViewCell = new UITextViewCell(120, 350, false);
                    textViewCell.NativeTextView.Bind(AppkitConstants.ValueBindingName, this,
                        "self.comment", new BindingOptions {ContinuouslyUpdatesValue = true});
                    uIBox.CreateRow(textViewCell.GetMinimumRowHeight(), new UICell[]
                    {
                        new UILabelCell(UIResources.lblReason, 150, true),
                        textViewCell
                    });
                }
                    break;
                case SecretServerAPICode.SecurityPromptPassword:
                {
                    var passwordViewCell = new UIPasswordViewCell(this.Engine, 350);
                    passwordViewCell.NativePasswordView.ShowToggleButton = true;
                    passwordViewCell.NativePasswordView.ShowOptionButton = false;
                    passwordViewCell.NativePasswordView.TextField.Bind(AppkitConstants.ValueBindingName, this, "password",
                        new BindingOptions {ContinuouslyUpdatesValue = true});
                    uIBox.CreateStandardRow(new UICell[]
                    {
                        new UILabelCell(UIResources.lblDoubleLockPassword, 150, true),
                        passwordViewCell
                    });
                }
                    break;
                case SecretServerAPICode.SecurityPromptApproval:
                {
                    var popUpCell = new UIPopUpButtonCell(350);
                    // Content supplies the entries, contentValues their "text" for display, and
                    // selectedObject reads and writes the duration through DurationValue.
                    popUpCell.NativeButton.Bind(AppkitConstants.ContentBindingName, this, "self.availableDurations", null);
                    popUpCell.NativeButton.Bind(AppkitConstants.ContentValuesBindingName, this, "self.availableDurations.text", null);
                    popUpCell.NativeButton.Bind(AppkitConstants.SelectedObjectBindingName, this, "self.duration", null);
                    uIBox.CreateStandardRow(new UICell[]
                    {
                        new UILabelCell(UIResources.lblDuration, 150, true),
                        popUpCell
                    });

                    var textViewCell = new UITextViewCell(120, 350, false);
                    textViewCell.NativeTextView.Bind(AppkitConstants.ValueBindingName, this,
                        "self.comment", new BindingOptions {ContinuouslyUpdatesValue = true});
                    uIBox.CreateRow(textViewCell.GetMinimumRowHeight(), new UICell[]
                    {
                        new UILabelCell(UIResources.lblReasonForRequest, 150, true),
                        textViewCell
                    });
                }
                    break;
            }

            // The grid is measured before embedding, and 75 is added to its height; e.g. a 500 by
            // 120 grid gives a preferred size of 500 by 195.
            var uiGridSize = uiGrid.GetMinimumSize();
            uiGrid.EmbedUnder(this.View, headerView);
            this.View.PreferredSize = new CGSize(uiGridSize.Width, uiGridSize.Height + 75);
            // Sets the OK state for the still-empty field; nothing happens if no dialog host is
            // attached yet.
            this.SetControlStates();
        }

        /// <summary>
        /// Does nothing without a dialog host and OK button. Check-out, extend check-out and
        /// approval require a non-empty comment, the password prompt a non-empty password, and any
        /// other code keeps OK disabled.
        /// </summary>
        private void SetControlStates()
        {
            if (this.DialogHost?.OKButton != null)
            {
                switch (this.apiCode)
                {
                    case SecretServerAPICode.CheckOut:
                    case SecretServerAPICode.SecurityPromptApproval:
                    case SecretServerAPICode.ExtendCheckOut:
                        this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.Comment);
                        break;
                    case SecretServerAPICode.SecurityPromptPassword:
                        this.DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(this.Password);
                        break;
                    default:
                        this.DialogHost.OKButton.Enabled = false;
                        break;
                }
            }
        }
    }
}
