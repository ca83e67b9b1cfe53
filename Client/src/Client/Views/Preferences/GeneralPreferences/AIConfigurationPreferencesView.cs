/*
 * Edits the AI settings page, loading the current options into the view model when constructed and
 * writing them back on Save.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Preferences.GeneralPreferences;

public class AIConfigurationPreferencesView : BaseAvaloniaPreferencesView<AIConfigurationViewModel>, ISettingPage
{
	public AIConfigurationPreferencesView(ConnectionEngine engine) : base(engine, new AIConfigurationViewModel())
	{
		this.Name = "ai";
		this.Title = UIResources.lblAI;
		this.ViewModel.ShowLanguages = true;
		this.ViewModel.LoadDataInControls(OptionManager.ToAIConfiguration());
	}

	/// <summary>
	/// The API key goes to the sensitive options store and only its fingerprint to the regular
	/// options. The translation languages are saved too, and the result is always true.
	/// </summary>
	public bool Save()
	{
		var config = this.ViewModel.ToConfiguration();
		OptionManager.Options.AI.Provider = config.Provider;
		OptionManager.Options.AI.Model = config.Model;
		OptionManager.Options.AI.Endpoint = config.Endpoint;
		OptionManager.Options.AIApiKeyFingerprint = AIManager.GetApiKeyFingerprint(config.APIKey);
		OptionManager.OptionSensitive.AIApiKey = config.APIKey;

		OptionManager.Options.AITranslationLanguages = this.ViewModel.Languages;

		return true;
	}
}
