/*
 * Shows a password-strength label whose text and background colour come from a
 * PasswordQualityEstimator value. Refresh scores the password with the chosen calculator, maps the
 * score to that value through PasswordStrengthManager and repaints. The value is saved as a string
 * in the instance-state bundle and read back in LoadDataInControls. Refresh, SetVisibility and
 * SetControlStates use the views found in SetControls, so those views must be looked up first.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Client.Fragments;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils.Android;
using Java.Lang;
 
namespace Client
{
    public class PasswordQualityFragment : BaseFragment
    {
        #region Private

        /// <summary>
        /// Bundle key under which the current quality value is saved and restored, so both the save
        /// and the load must use this same constant.
        /// </summary>
        private const string PasswordQualityEstimatorKey = "PASSWORD_QUALITY_ESTIMATION";

        #endregion Private

        #region Variables

        private TextView lblPasswordQuality;

        private PasswordQualityEstimator passwordQualityEstimator;

        private ViewGroup layout;

        #endregion Variables

        #region BaseFragment Methods / Overrides

        protected override int LayoutResourceId => Resource.Layout.PasswordQualityFragment;

        #endregion BaseFragment Methods / Overrides

        #region Methods

        public static PasswordQualityFragment NewInstance()
        {
            return new PasswordQualityFragment() { };
        }

        #endregion Methods

        #region Lifecycle Override

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores the enum's name as text, and LoadDataInControls reads it back with GetEnum
            // under the same key.
            outState.PutString(PasswordQualityEstimatorKey, passwordQualityEstimator.ToString());
        }

        #endregion Lifecycle Override

        #region Methods   

        public void Refresh(string password, PasswordStrengthCalculator strengthCalculator)
        {
            // A null, empty or whitespace-only password skips scoring and takes the enum's default
            // (zero) value.
            passwordQualityEstimator = string.IsNullOrWhiteSpace(password) ?
                default(PasswordQualityEstimator) :
                PasswordStrengthManager.GetQuality(EstimatePasswordQuality(password, strengthCalculator));

            lblPasswordQuality.Text = PasswordStrengthManager.GetQualityText(passwordQualityEstimator);

            SetControlStates();
        }

        public void SetVisibility(ViewStates visibility)
        {
            layout.Visibility = visibility;
        }

        protected override void LoadDataInControls(Bundle bundle)
        {
            // With no saved bundle, as on first creation, the quality starts at the enum's default
            // value.
            passwordQualityEstimator = bundle == null ? default(PasswordQualityEstimator) : bundle.GetEnum<PasswordQualityEstimator>(PasswordQualityEstimatorKey);
        }

        protected override void SetControls(View view)
        {
            lblPasswordQuality = view.FindViewById<TextView>(Resource.Id.lblPasswordQuality);
            layout = view.FindViewById<ViewGroup>(Resource.Id.relativeLayoutPasswordQuality);
        }

        protected override void SetControlStates()
        {
            Daldevel.Drawing.Color color = PasswordStrengthManager.GetQualityColor(passwordQualityEstimator);
            lblPasswordQuality.SetBackgroundColor((Android.Graphics.Color)color);
        }

        private int EstimatePasswordQuality(string password, PasswordStrengthCalculator strengthCalculator)
        {
            switch (strengthCalculator)
            {
                case PasswordStrengthCalculator.Google: return PasswordQualityHelper.EstimatePasswordWithGoogleMethod(password);
                // Native has no method of its own here and is scored with the zxcvbn method, the
                // same as Zxcvbn.
                case PasswordStrengthCalculator.Native:
                case PasswordStrengthCalculator.Zxcvbn: return PasswordQualityHelper.EstimatePasswordWithZxcvbnMethod(password);
                // Any other calculator gives -1, which PasswordStrengthManager.GetQuality then
                // maps like any other score.
                default: return -1;
            }
        }

        #endregion Methods
    }
}
