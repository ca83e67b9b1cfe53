/*
 * Works out which usage profile applies and uses it to decide whether a connection's type is
 * enabled. The profile comes from the data source's logged-in user when the data source supports
 * profiles, and otherwise from the local options. SupportType resolves the engine, gets the
 * profile object from CurrentUsageProfile, and checks the connection's type categories in a fixed
 * order; the first category that matches decides the result.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class UsageProfileManager
    {
        #region Properties

        /// <summary>
        /// Unlike CurrentUsageProfile, a supporting data source with no user or profile yields
        /// Undefined here instead of falling back to the local option.
        /// </summary>
        public static UsageProfile CurrentUsageProfileType
        {
            get
            {
                if (ConnectionManager.DataSource.IsUsageProfileSupported)
                {
                    return ConnectionManager.DataSource.Context.User?.UserEntity?.UserProfile?.UsageProfile ?? UsageProfile.Undefined; 
                }
                else
                {
                    return OptionManager.Options.UsageProfile;
                }
            }
        }
        public static BaseUsageProfile CurrentUsageProfile(BaseConnectionDataSource dataSource = null)
        {
            if (dataSource == null)
            {
                dataSource = ConnectionManager.DataSource;
            }

            // A context without a logged-in user falls back to the local option below.
            var user = dataSource.Context.User?.UserEntity;
            UsageProfile profile;
            
            if (dataSource.IsUsageProfileSupported && user != null)
            {      
                profile = user.UserProfile?.UsageProfile ?? UsageProfile.Undefined;
                // A user whose profile is Undefined takes the locally configured profile instead.
                profile = profile == UsageProfile.Undefined ? OptionManager.Options.UsageProfile : profile;
            }
            else
            {
                profile = OptionManager.Options.UsageProfile;
            }
            
            // Only BusinessUser gets the business profile; every other value, including an
            // Undefined local option, maps to the IT professional profile.
            if (profile == UsageProfile.BusinessUser)
            {
                return new BusinessUserUsageProfile();
            }
            else
            {
                return new ITProfessionalUsageProfile();
            }
        }
        #endregion

        #region Methode

        public static bool SupportType(Connection connection, ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                // Without an engine, EngineCurrencyManager picks one for the connection, so the
                // profile is read from that engine's data source.
                engine = EngineCurrencyManager.EngineOrDefault(connection);
            }

            var profile = CurrentUsageProfile(engine.DataSource);

            // The checks run in this order, so a connection matching several categories is decided
            // by the first one.
            if (ConnectionDefinitionManager.IsContactType(connection, false))
            {
                return profile.ContactTypeEnabled;
            }

            if (ConnectionDefinitionManager.IsCredentialType(connection, false))
            {
                // A null or empty SupportedCredentialTypes allows every credential type; otherwise
                // the connection's credential type must be listed.
                return profile.CredentialManagementTypeEnabled &&
                       (ArrayUtils.IsNullOrEmpty(profile.SupportedCredentialTypes) ||
                       profile.SupportedCredentialTypes.Contains(connection.Credentials.CredentialType));
            }

            if (ConnectionDefinitionManager.IsDocumentType(connection, false))
            {
                return profile.DocumentTypeEnabled;
            }

            if (ConnectionDefinitionManager.IsGroupType(connection, false))
            {
                return profile.FolderTypeEnabled;
            }

            if (ConnectionDefinitionManager.IsDataEntryType(connection, false))
            {
                return profile.InformationTypeEnabled;
            }

            if (ConnectionDefinitionManager.IsSessionScriptToolType(connection, false))
            {
                return profile.MacroScriptToolTypeEnabled;
            }

            // Terminal sessions skip this check and fall through to the sync and VPN checks,
            // ending at true when neither matches.
            if (ConnectionDefinitionManager.IsSessionType(connection, false) &&
                connection.ConnectionType != ConnectionType.Terminal)
            {
                return profile.SessionTypeEnabled;
            }

            if (ConnectionDefinitionManager.IsSyncType(connection, false))
            {
                return profile.SynchronizerTypeEnabled;
            }

            if (ConnectionDefinitionManager.IsVPNType(connection, false))
            {
                return profile.VPNTypeEnabled;
            }

            // Types outside every checked category are always allowed.
            return true;
        }

        #endregion
    }
}
