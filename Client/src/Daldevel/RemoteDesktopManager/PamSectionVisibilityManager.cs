using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// Manages visibility of PAM-specific configuration sections based on the provider type and descriptor.
/// </summary>
public class PamSectionVisibilityManager
{
	private readonly Connection connection;
	private readonly ConnectionEngine engine;

	public PamSectionVisibilityManager(ConnectionEngine engine, Connection connection)
	{
		this.engine = engine;
		this.connection = connection;
		// Resolved once at construction; later changes to the connection's provider type are not
		// reflected in Descriptor.
		this.Descriptor = PamProviderTypeManager.Find(engine, connection);
	}

	public PamProviderTypeDescriptor Descriptor { get; }

	/// <summary>
	/// Determines whether the Account Lifecycle Policy section should be displayed to the user.
	/// </summary>
	/// <returns><c>true</c> if the Account Lifecycle Policy section should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowAccountLifecyclePolicy()
	{
		return true;
	}

	/// <summary>
	/// Determines whether the Check-out Policy section should be displayed to the user.
	/// </summary>
	/// <returns><c>true</c> if the Check-out Policy section should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowCheckoutPolicy()
	{
		return this.engine.DataSource.Pam.IsCheckoutPoliciesSupported;
	}

	/// <summary>
	/// Determines whether the Custom Properties section should be displayed to the user.
	/// </summary>
	/// <returns><c>true</c> if the Custom Properties section should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowCustomProperties()
	{
		// Custom properties only apply to the Custom provider type, matching
		// PamCustomPropertiesEditor's template-driven rows.
		return this.connection.PAMProvider.PamType == PamConnectionType.Custom;
	}

	/// <summary>
	/// Determines whether the JIT Elevation section should be displayed to the user.
	/// </summary>
	/// <returns><c>true</c> if the JIT Elevation section should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowJitElevation()
	{
		// Both the provider descriptor and the data source must support JIT elevation; a null
		// descriptor hides the section.
		if (this.Descriptor is not { SupportJitElevation: true })
		{
			return false;
		}

		return this.engine.DataSource.Pam.IsJitElevationSupported;
	}

	/// <summary>
	/// Determines whether the PowerShell Settings section should be displayed to the user.
	/// </summary>
	/// <returns><c>true</c> if the PowerShell Settings section should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowPowershellSettings()
	{
		return this.connection.PAMProvider.PamType == PamConnectionType.Custom;
	}

	/// <summary>
	/// Determines whether the User Interface section should be displayed to the user.
	/// </summary>
	/// <returns><c>true</c> if the User Interface section should be shown; otherwise, <c>false</c>.</returns>
	public bool ShouldShowUserInterface()
	{
		return this.engine.DataSource.SupportPAMProviderAsConnection;
	}
}
