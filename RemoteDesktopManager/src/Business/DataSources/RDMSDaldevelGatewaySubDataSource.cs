/*
 * Serves Daldevel Gateway data for a server-backed data source by forwarding each request to the
 * parent RDMSConnectionDataSource's Client and mapping the API models it returns into the
 * application's gateway entities. The token methods share one pattern: a result whose Result is
 * SaveResult.OK is converted and returned with a null second element, while any other result
 * yields a null token and an error message in that second element. Gateway tokens are read as JWTs
 * so that the session ID and primary destination can be filled from claims when the server
 * container lacks them. Gateway lists are converted recursively so that farm members come back as
 * nested gateways.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper.Models.Gateway;
using System.Collections.Immutable;
using System.IdentityModel.Tokens.Jwt;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using Gateway = Daldevel.Server.ApiWrapper.Models.Gateway.Gateway;

    public class RDMSDaldevelGatewaySubDataSource : DaldevelGatewaySubDataSource
    {
        /// <summary>
        /// Support follows the flag the server reports in its ServerInfo rather than a version
        /// check.
        /// </summary>
        public override bool IsSupported => DataSource.ServerInfo.DaldevelGatewayEnabled;

        /// <summary>
        /// Every server call in this class goes through this cast of Parent; when Parent is not an
        /// RDMSConnectionDataSource the property yields null.
        /// </summary>
        protected RDMSConnectionDataSource DataSource => Parent as RDMSConnectionDataSource;

        public override (string url, RecordingSessionType type) GetRecordingUrl(Guid recordingID)
        {
            return DataSource.GetRecordingUrl(recordingID);
        }

        public override DaldevelGatewayHealth CheckHealth(Guid gatewayID)
        {
            return ConvertToDaldevelGatewayHealth(DataSource.Client.CheckGatewayHealth(gatewayID));
        }

        public override (DaldevelGatewayToken token, string server) GenerateNetScanToken(Guid gatewayId)
        {
            Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<Daldevel.Server.ApiWrapper.Models.Gateway.TokenContainer> tokenInfo =
                DataSource.Client.GenerateNetScanToken(gatewayId);

            // The property pattern is false for a null result as well as for any non-OK Result, so
            // both cases take the error path.
            if (tokenInfo is { Result: SaveResult.OK })
            {
                return (ConvertToDaldevelGatewayToken(tokenInfo.Data), null);
            }

            // The detailed error is used as a resource key, so a known server code becomes a
            // localized message; when no resource matches, the raw ErrorMessage is used, then a
            // generic default. The null-conditional reads let this chain run when the call
            // returned null.
            var errorMessage = MsgResources.ResourceManager.GetString(tokenInfo?.DetailedErrorMessage ?? string.Empty)
             ?? tokenInfo?.ErrorMessage
             ?? MsgResources.DaldevelServerCouldNotGenerateANetworkScanToken;

            LogManager.LogDebug("BRAROVAN could not generate a netscan token for the Daldevel Gateway connection.",
                DebugLevel.Debug_1);
            // There is no host to fill in here, so the message is returned as is.
            return (null, errorMessage);
        }

        public override (DaldevelRecordingToken token, string server) GenerateRecordingToken(Connection connection, Guid sessionId)
        {
            Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<Daldevel.Server.ApiWrapper.Models.Gateway.RecordingTokenContainer> tokenInfo =
                DataSource.Client.GenerateRecordingToken(connection.ID, sessionId);

            if (tokenInfo is { Result: SaveResult.OK })
            {
                return (ConvertToDaldevelRecordingToken(tokenInfo.Data), null);
            }

            // Unlike the netscan path, the chosen message is used as a format string below, with
            // the connection host filling its first placeholder.
            var errorMessage = MsgResources.ResourceManager.GetString(tokenInfo?.DetailedErrorMessage ?? string.Empty)
                               ?? tokenInfo?.ErrorMessage
                               ?? MsgResources.DaldevelServerCouldNotGenerateATokenTowardsHostX;

            LogManager.LogDebug("BRAROVAN could not generate a recording token for the Daldevel Gateway connection.",
                DebugLevel.Debug_1);
            return (null, string.Format(errorMessage, connection.Host));
        }

        /// <summary>
        /// Requests a gateway token by connection ID and alternateHost only; the overload below
        /// also passes a gateway ID and an application protocol.
        /// </summary>
        public override (DaldevelGatewayToken token, string server) GenerateToken(Connection connection, string alternateHost)
        {
            Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<Daldevel.Server.ApiWrapper.Models.Gateway.TokenContainer> tokenInfo =
                DataSource.Client.GenerateGatewayToken(connection.ID, alternateHost);

            if (tokenInfo is { Result: SaveResult.OK })
            {
                return (ConvertToDaldevelGatewayToken(tokenInfo.Data), null);
            }

            var errorMessage = MsgResources.ResourceManager.GetString(tokenInfo?.DetailedErrorMessage ?? string.Empty)
                               ?? tokenInfo?.ErrorMessage
                               ?? MsgResources.DaldevelServerCouldNotGenerateATokenTowardsHostX;

            LogManager.LogDebug("BRAROVAN could not generate a token for the Daldevel Gateway connection.",
                DebugLevel.Debug_1);
            return (null, string.Format(errorMessage, connection.Host));
        }

        /// <summary>
        /// Same flow as the overload above, with gatewayId and applicationProtocol also forwarded
        /// to the server call.
        /// </summary>
        public override (DaldevelGatewayToken token, string server) GenerateToken(Connection connection, Guid gatewayId, string alternateHost, ApplicationProtocols applicationProtocol)
        {
            Daldevel.RemoteDesktopManager.Business.Entities.InfoDataEntity<Daldevel.Server.ApiWrapper.Models.Gateway.TokenContainer> tokenInfo =
                DataSource.Client.GenerateGatewayToken(connection.ID, gatewayId, alternateHost, applicationProtocol);

            if (tokenInfo is { Result: SaveResult.OK })
            {
                return (ConvertToDaldevelGatewayToken(tokenInfo.Data), null);
            }

            var errorMessage = MsgResources.ResourceManager.GetString(tokenInfo?.DetailedErrorMessage ?? string.Empty)
             ?? tokenInfo?.ErrorMessage
             ?? MsgResources.DaldevelServerCouldNotGenerateATokenTowardsHostX;

            LogManager.LogDebug("BRAROVAN could not generate a token for the Daldevel Gateway connection.",
                DebugLevel.Debug_1);
         return (null, string.Format(errorMessage, connection.Host));
     }

        public override DaldevelGateway GetGateway(Guid gatewayID)
        {
            // Converts the client's gateway directly, without the fallback that GetGateways uses.
            return ConvertToDaldevelGateway(DataSource.Client.GetGateway(gatewayID));
        }

        public override IEnumerable<DaldevelGateway> GetGateways()
        {
            try
            {
                // A null list from the server becomes an empty list, so callers can enumerate the
                // result without a null check.
                return DataSource.Client.GetDaldevelGateways()?.Select(ConvertToDaldevelGateway) ?? new List<DaldevelGateway>();
            }
            catch (Exception ex)
            {
                // A failing server call is logged and the base class result is returned instead of
                // letting the exception propagate.
                LogManager.LogDebugErrorWithoutErrorHandling(ex);
                return base.GetGateways();
            }
        }

    /// <summary>
    /// Null IDs map to Guid.Empty and null member lists to an empty array; each member is converted
    /// by this same method, so a farm with nested members keeps its whole tree.
    /// </summary>
    private static DaldevelGateway ConvertToDaldevelGateway(Gateway gateway)
        {
            return new DaldevelGateway()
            {
                ID = gateway.Id ?? Guid.Empty,
                Description = gateway.Description,
                ExpirationInMinutes = gateway.ExpirationMinutes,
                ForceIpAddress = gateway.ForceIpAddress,
                HealthCheckInternalMinutes = gateway.HealthCheckIntervalMinutes,
                FarmId = gateway.GatewayFarmId,
                Host = gateway.Host,
                IsDefault = gateway.IsDefault,
                LicenseID = gateway.LicenseID,
                Name = gateway.Name, 
                RdpPort = gateway.RdpPort,
                Members = gateway.Members?.Select(ConvertToDaldevelGateway).ToArray() ?? [],
            };
        }

        /// <summary>
        /// Null GatewayId, Id and TimeChecked are replaced by Guid.Empty and DateTime.MinValue, so
        /// the health entity gets these defaults instead of nulls.
        /// </summary>
        private static DaldevelGatewayHealth ConvertToDaldevelGatewayHealth(GatewayHealth gatewayHealth)
        {
            return new DaldevelGatewayHealth()
            {
                GatewayID = gatewayHealth.GatewayId ?? Guid.Empty,
                ID = gatewayHealth.Id ?? Guid.Empty,
                Message = gatewayHealth.Message,
                TimeChecked = gatewayHealth.TimeChecked ?? DateTime.MinValue,
                Up = gatewayHealth.Up,
            };
        }

        private static DaldevelGatewayToken ConvertToDaldevelGatewayToken(TokenContainer tokenContainer)
        {
            // ReadJwtToken only decodes the token so its claims can be read; it does not check the
            // signature.
            var tokenHandler = new JwtSecurityTokenHandler();
            var jwt = tokenHandler.ReadJwtToken(tokenContainer.Token);

            Guid sessionId;
            // A session ID from the server wins; otherwise it is taken from the jet_aid claim. If
            // that claim is missing or is not a GUID, parsedGuid stays Guid.Empty and that value
            // is stored.
            if (tokenContainer.GatewaySessionId == Guid.Empty)
            {
                Guid parsedGuid = Guid.Empty;
                bool isSuccessful = jwt.Payload.ContainsKey("jet_aid") && Guid.TryParse((string)jwt.Payload["jet_aid"], out parsedGuid);

                if (!isSuccessful)
                    LogManager.LogDebug("Gateway session ID was not returned by BRAROVAN and was absent from the token (this is likely a bug)", DebugLevel.Debug_1);

                sessionId = parsedGuid;
            }
            else
            {
                sessionId = tokenContainer.GatewaySessionId;
            }

            string primaryDestination;
            // The dst_hst claim supplies PrimaryDestination; when it is absent the token is still
            // returned, with a null destination and a debug log entry.
            if(jwt.Payload.TryGetValue("dst_hst", out var primaryDest))
            {
                primaryDestination = (string)primaryDest;
            }
            else
            {
                LogManager.LogDebug("Did not retrieve primary destination from Daldevel Gateway token. Claim `dst_hst` is missing.", DebugLevel.Debug_1);
                primaryDestination = null;
            }

            return new DaldevelGatewayToken()
            {
                GatewayID = tokenContainer.GatewayID,
                SessionID = sessionId,
                Token = tokenContainer.Token,
                GatewayHost = tokenContainer.GatewayHost,
                GatewayPort = tokenContainer.GatewayPort,
                GatewayUrl = tokenContainer.GatewayUrl,
                KdcProxyUrl = tokenContainer.KdcProxyUrl,
                PrimaryDestination = primaryDestination
            };
        }

        /// <summary>
        /// Copies only the gateway ID and recording URL; unlike gateway tokens, nothing here is
        /// parsed as a JWT.
        /// </summary>
        private static DaldevelRecordingToken ConvertToDaldevelRecordingToken(RecordingTokenContainer tokenContainer)
        {
            return new DaldevelRecordingToken
            {
                GatewayId = tokenContainer.GatewayId,
                RecordingUrl = tokenContainer.RecordingUrl,
            };
        }
    }
}
