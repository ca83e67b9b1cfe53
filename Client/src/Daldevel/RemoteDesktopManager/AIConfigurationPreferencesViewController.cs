/*
 * Hosts the AI settings page of the preferences window as an Avalonia view bound to an
 * AIConfigurationViewModel. The constructor fills the view model from the stored options and turns
 * on its language list. Closing the page copies provider, model, endpoint and languages back into
 * the options. The API key itself goes to the sensitive option store, while the general options
 * keep only the fingerprint AIManager computes from it.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public class AIConfigurationPreferencesViewController : BaseAvaloniaPreferencesViewController<AIConfigurationViewModel>
    {
        public override NSImage Icon
        {
            get;
        }

        /// <summary>
        /// Convenience overload that creates a fresh view model and chains to the two-argument
        /// constructor.
        /// </summary>
        public AIConfigurationPreferencesViewController(Managers.ConnectionEngine engine) : this(engine, new AIConfigurationViewModel())
        { }

        /// <summary>
        /// The view model is filled here, before the page is shown, so the controls open with the
        /// saved values.
        /// </summary>
        public AIConfigurationPreferencesViewController(Managers.ConnectionEngine engine, AIConfigurationViewModel viewModel) : base(engine, viewModel)
        {
            viewModel.ShowLanguages = true;
            viewModel.LoadDataInControls(OptionManager.ToAIConfiguration());
            viewModel.Languages = OptionManager.Options.AITranslationLanguages;
        }

        protected override void Initialize()
        {
            this.Title = UIResources.lblAI;
            base.Initialize();
        }

        public override void OnClose()
        {
            AIConfiguration config = viewModel.ToConfiguration();
            OptionManager.Options.AI.Provider = config.Provider;
            OptionManager.Options.AI.Model = config.Model;
            OptionManager.Options.AI.Endpoint = config.Endpoint;
            OptionManager.Options.AIApiKeyFingerprint = AIManager.GetApiKeyFingerprint(config.APIKey);
            OptionManager.OptionSensitive.AIApiKey = config.APIKey;
            OptionManager.Options.AITranslationLanguages = viewModel.Languages;
            // Runs only after every value has been written back to the options.
            base.OnClose();
        }
    }
}
