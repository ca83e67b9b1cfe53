/*
 * Sets CyberArk feature support. Default is false, so every feature based on it is off, while
 * Edit, Delete, CustomEdit, AddEntry and a CyberArk-typed custom add stay on.
 */
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class CyberArkFeatureSubDataSource : FeatureSubDataSource
{
    // Fields
    private FeatureAction website;

    /// <summary>
    /// The initializer's IsSupported = true runs after the constructor's false and wins.
    /// </summary>
    public override CustomAddFeatureAction CustomAdd { get; set; } = new CustomAddFeatureAction()
    {
        IsSupported = true,
        ConnectionType = ConnectionType.CyberArkAIMWeb
    };

    // Properties
    public override FeatureAction CustomEdit => FeatureAction.True;

    public override FeatureAction Delete => FeatureAction.True;

    public override FeatureAction Edit => FeatureAction.True;

    public override FeatureAction Website
    {
        get
        {
            FeatureAction result;
            if ((object)(result = website) == null)
            {
                FeatureAction newWebsite = new FeatureAction();
                // Computed once and cached, so a later change of authentication mode is not
                // reflected; Parent must be a CyberArkConnectionDataSource.
                newWebsite.IsSupported = this.DataSource.Connection.CyberArkDashboard.AuthenticationMode != CyberArkAuthenticationMode.WebAccess;
                this.website = newWebsite;
                result = newWebsite;
            }
            return result;
        }
    }
    internal override FeatureAction Default => FeatureAction.False;

    private CyberArkConnectionDataSource DataSource => Parent as CyberArkConnectionDataSource;
}
