/*
 * Keeps a Wayk refresh token for each context Guid in the application's option extension,
 * implementing ITokenStore for the credentials library. Every change is saved right away through
 * SaveOptionExtension, while Get only reads the current value.
 */
using System;
using System.Runtime.InteropServices;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.WaykDen.Credentials;
using Environment = System.Environment;

namespace Daldevel.RemoteDesktopManager.Business.WaykDen
{
    public class TokenStore : ITokenStore
    {
        readonly Guid _context;

        public TokenStore(Guid context)
        {
            _context = context;
        }

        Guid Context
        {
            get
            {
                return _context;
            }
        }

        public string Get()
        {
            return OptionService.OptionExtension.GetWaykDenRefreshToken(Context);
        }

        public void Remove()
        {
            OptionService.OptionExtension.DeleteWaykDenRefreshTokens(Context);
            OptionService.SaveOptionExtension();
        }

        public void Store(string token)
        {
            // Storing a null or empty token removes the tokens for this context instead of saving
            // an empty value.
            if (String.IsNullOrEmpty(token))
            {
                Remove();
                return;
            }

            OptionService.OptionExtension.AddWaykDenRefreshToken(Context, token);
            OptionService.SaveOptionExtension();
        }
    }
}
