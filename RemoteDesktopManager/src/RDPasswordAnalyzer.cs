/*
 * Password analysis enums: export category, password box mode, complexity report type, complexity
 * template usage, and how complexity is applied and validated. All are implicitly numbered from 0
 * with one alias, and near-synonyms such as Inherited and Inherit are separate values.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PasswordAnalyzerExportCategory
	{
		All,
		Session,
		DataEntry,
		Credential
	}

	public enum PasswordBoxModeType
	{
		CredentialRedirection,
		Integrated,
		Advanced,
		Web,
	}

	public enum PasswordComplexityReportType
	{
		All,
		AllComplexities,
		SpecificComplexity,
		NoComplexity,
		CustomComplexity
	}

	public enum PasswordComplexityTemplateUsage
	{
		Default,
		Inherited,
		DataSourceSettings,
		List,
		Custom,
		None,
		UseCustomSettings,
		UseDatabaseSettings,
		PreDefinedTemplate,
		InUsePasswordConfigurationTemplates,
		NoRestriction,
		UseTemplate,
		CompliantWithAnAzureTenantPasswordPolicy,
		PasswordGenerator,
		Constraints,
		RDM,
		UserDefined,
		Inherit,
		Template,
		CustomUser,
		UseCheckupReport,
		Disabled,
		Enabled,
		DefaultTemplate,
		Manual,
		XKCD,
		NoPolicy,
		Predefined,
		CreateDynamic,
		Anonymous,
		ServerDefault,
		PasswordConfiguration,
		CustomPasswordConfiguration,
		SpecificTemplate,
		Select,
		ExistingTemplate,
		NoTemplate,
		Configured,
		/// <summary>
		/// Alias differing only in case: PredefinedTemplate equals PreDefinedTemplate, 8.
		/// </summary>
		PredefinedTemplate = PreDefinedTemplate,
	}

	public enum PasswordComplexityUsage
	{
		Default,
		None,
		Enabled,
		EnabledWarning,
		/// <summary>
		/// Inherited (4) and Inherit (14) are distinct, as are Disabled (15) and None (1).
		/// </summary>
		Inherited,
		Unchanged,
		PasswordNotUsed,
		WarningPasswordUnsecure,
		RecommendedComplexPassword,
		RequiredComplexPassword,
		UseDataSourceDefault,
		Obfuscation,
		Enforcement,
		Validation,
		Inherit,
		Disabled,
		Required,
		CustomRegex,
		AllowDefaultPassword,
		UseCustomSettings,
		OptionDefault,
		InheritedMode,
		Warn,
		Allow,
		RDM,
		MeetWindowsSecurityPolicy,
		Authentification,
		AuthenticationWarning,
	}

	public enum PasswordComplexityValidation
	{
		/// <summary>
		/// None is 0 here and Default 1, the reverse of PasswordComplexityUsage.
		/// </summary>
		None,
		Default,
		Warn,
		Required,
		Inherited,
		ValidateNone,
		Any,
		HighlyRecommendedComplexPassword,
		NeverLogInUnsecurePassword,
		Enforcement,
		Validation,
		Obfuscation,
		Disabled,
		CustomRegex,
		AllowDefaultPassword,
		SettingsDefault,
		Warning,
		Question,
		Forbidden,
	}
}
