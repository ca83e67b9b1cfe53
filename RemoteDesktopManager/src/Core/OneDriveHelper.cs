/*
 * Runs an interactive OneDrive sign-in: an HttpListener waits on the redirect address while the
 * system browser opens the API's authentication page. The one request received gets a self-closing
 * page, its URL is passed to the API, and the access token is fetched synchronously; success
 * requires a refresh token. ValidateOneDriveAccount instead relies on a UIService waiting dialog
 * and maps its result to an API, null or a cancel exception.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using KoenZomers.OneDrive.Api;
using KoenZomers.OneDrive.Api.Entities;
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Core
{
	public static class OneDriveHelper
	{
		public static readonly string OneDriveAuthenticationRedirectUrl = "https://auth.example/rdm/onedriveauthcompleted.html";

		public static (OneDriveApi api, bool)  DoOneDriveAuthentication()
        {
			HttpListener httpListener = new HttpListener();

			try
			{
				// Keeps the redirect URL up to and including its last slash, since HttpListener
				// prefixes must end with '/'.
				httpListener.Prefixes.Add(OneDriveAuthenticationRedirectUrl.Substring(0, OneDriveAuthenticationRedirectUrl.LastIndexOf('/') + 1));
				httpListener.Start();

				var oneDriveApi = OneDriveHelper.GetOneDriveApi();

				Process.Start(Uri.EscapeUriString(oneDriveApi.GetAuthenticationUri().ToString()));

				// Blocks with no timeout until the browser's redirect arrives.
				var context = httpListener.GetContext();
				var response = context.Response;

				var responseString = "<HTML><BODY onload='window.close();'>The authentication process now completed. You can close this window</BODY></HTML>";
				var buffer = Encoding.UTF8.GetBytes(responseString);

				response.ContentLength64 = buffer.Length;

				var output = response.OutputStream;
				
				output.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
				{
					output.Close();
					httpListener.Stop();
				});

				var url = context.Request.Url.ToString();

				var authorizationToken = oneDriveApi.GetAuthorizationTokenFromUrl(url);

				// Blocks on the async token request, so failures surface as an AggregateException.
				Task.Run(async () => await oneDriveApi.GetAccessToken()).Wait();

				if (oneDriveApi.AccessToken == null || string.IsNullOrEmpty(oneDriveApi.AccessToken.RefreshToken))
				{
					return (null, false);
				}

				return (oneDriveApi, true);
			}
			finally
			{
				// Stops the listener on every exit, exceptions included.
				httpListener.Stop();
            }
		}

        public static OneDriveApi GetOneDriveApi()
        {
            return new OneDriveGraphApi("00000000-0000-0000-0000-000000000000")
            {
                AuthenticationRedirectUrl = OneDriveAuthenticationRedirectUrl
            };
        }

		public static OneDriveApi ValidateOneDriveAccount()
		{
			var r = UIService.ShowWaitingForOneDrive();

			// Cancelling the dialog throws, while an OK result without success returns null.
			if (r.DialogResult != DialogResult.OK)
			{
				throw new UserCancelConnectionException();
			}

			if (!r.Success)
			{
				return null;
			}

			return r.OneDriveApi;
        }
    }
}
