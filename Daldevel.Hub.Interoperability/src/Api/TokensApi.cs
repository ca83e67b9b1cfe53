using System;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities;
using Daldevel.Hub.Interoperability.Extensions;

namespace Daldevel.Hub.Interoperability.Api
{
    /// <summary>
    ///  TokensApi
    /// </summary>
    public class TokensApi
    {
        #region Constants
        /// <summary>
        /// The path is joined to the client's base address by RestClient, which also adds the auth
        /// headers.
        /// </summary>
        private const string RoutePrefix = "/hub/v1/tokens";
        #endregion

        #region ctor
            /// <summary>
            /// Initializes a new instance of the <see cref="TokensApi"/> class.
            /// </summary>
            /// <param name="restClient">The rest client.</param>
            public TokensApi(RestClient restClient)
            {
                RestClient = restClient;
            }
        #endregion

        #region Properties

            /// <summary>
            /// Gets or sets the rest client.
            /// </summary>
            /// <value>
            /// The rest client.
            /// </value>
            private RestClient RestClient { get; set; }


        #endregion

        #region Methods (Public)

            /// <summary>
            /// Creates the token.
            /// </summary>
            /// <param name="login">The login.</param>
            /// <returns></returns>
            /// <exception cref="System.ArgumentNullException"></exception>
            public InfoDataEntity<AssetToken> Create(AssetLogin login)
            {
                // A null login is rejected here, before any request is built or sent.
                if (login == null)
                {
                    throw new ArgumentNullException(nameof(login));
                }

                // The response is read as InfoDataEntity<AssetToken> rather than the
                // SaveInfoEntity used by the single-type PostRequest overload.
                return RestClient.PostRequest<AssetLogin, InfoDataEntity<AssetToken>>(RoutePrefix, login);
            }

        #endregion
    }
}
