/*
 * Holds up to three optional buttons beside a password field: visibility, generator and history.
 * One constructor wraps existing native widgets from raw handles; the other creates new flat
 * buttons, adds them to the box and shows them. In both, an absent button stays null, and the Has
 * properties report which buttons exist so PasswordEntry can check them before wiring click
 * handlers.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Controls
{
    public class PasswordbuttonBox : Box
    {
        public PasswordVisibilityButton ButVisibility { get; }
        public Button ButPasswordGenerator { get; }
        public Button ButPasswordHistory { get; }

        /// <summary>
        /// Each button is wrapped only when its handle is given; wrapped buttons get an icon and
        /// tooltip but are not added to the box here.
        /// </summary>
        public PasswordbuttonBox(
            nint raw,
            nint? rawRevealPassword = null,
            nint? rawPasswordGenerator = null,
            nint? rawPasswordHistory = null) : base(raw)
        {
            if (rawRevealPassword is not null)
            {
                ButVisibility = new PasswordVisibilityButton(rawRevealPassword.Value);
            }

            if (rawPasswordGenerator is not null)
            {
                ButPasswordGenerator = new Button(rawPasswordGenerator.Value)
                {
                    Image = new Image { Pixbuf = ImageResources.RibbonPasswordGeneratorSmall },
                    TooltipText = UIResources.lblPasswordGenerator
                };
            }

            if (rawPasswordHistory is not null)
            {
                ButPasswordHistory = new Button(rawPasswordHistory.Value)
                {
                    Image = new Image { Pixbuf = ImageResources.RibbonPasswordHistorySmall },
                    TooltipText = UIResources.lblPasswordHistory
                };
            }
        }

        /// <summary>
        /// Buttons are created and added in the order visibility, generator, history, which is
        /// their order in the box; ShowAll makes them visible at once.
        /// </summary>
        public PasswordbuttonBox(
            nint raw,
            bool hasRevealPassword,
            bool hasPasswordGenerator = false,
            bool hasPasswordHistory = false): base(raw)
        {
            if (hasRevealPassword)
            {
                ButVisibility = new PasswordVisibilityButton();
                Add(ButVisibility);
            }

            if (hasPasswordGenerator)
            {
                ButPasswordGenerator = new Button { Relief = ReliefStyle.None };
                ButPasswordGenerator.Image = new Image { Pixbuf = ImageResources.RibbonPasswordGeneratorSmall };
                ButPasswordGenerator.TooltipText = UIResources.lblPasswordGenerator;
                Add(ButPasswordGenerator);
            }

            if (hasPasswordHistory)
            {
                ButPasswordHistory = new Button { Relief = ReliefStyle.None };
                ButPasswordHistory.Image = new Image { Pixbuf = ImageResources.RibbonPasswordHistorySmall };
                ButPasswordHistory.TooltipText = UIResources.lblPasswordHistory;
                Add(ButPasswordHistory);
            }

            ShowAll();
        }

        /// <summary>
        /// These are derived from nullness, so they stay false for any button the chosen
        /// constructor did not build.
        /// </summary>
        public bool HasPasswordGeneratorButton => ButPasswordGenerator is not null;

        public bool HasPasswordHistoryButton => ButPasswordHistory is not null;

        public bool HasPasswordVisibilityButton => ButVisibility is not null;
    }
}
