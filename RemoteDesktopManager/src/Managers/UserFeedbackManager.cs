// ReSharper disable PropertyChangedCalledFromNonPropertyChanged

using RemoteDesktopManager.Business.Shared.UserFeedback;
using System;
using System.Net.Http;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class UserFeedbackManager
    {
        /// <summary>
        /// Runs the download on the first use of the class, so that first access can block for up
        /// to the five-second wait below; any failure leaves LoadedUserFeedback null.
        /// </summary>
        static UserFeedbackManager()
        {
            LoadedUserFeedback = FetchXmlFromWebsite();
        }
        
        #region Properties

        public static UserFeedback LoadedUserFeedback { get; set; }
        
        #endregion

        #region Methods

        /// <summary>
        /// Returns null instead of throwing when the text cannot be deserialized; the exception is
        /// only written to the console.
        /// </summary>
        public static UserFeedback FromXml(string parameters)
        {
            try
            {
                return SerializationManager.LoadObjectFromString<UserFeedback>(parameters, true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        public static void MarkAsRead(string id)
        {
            // Keeps the consulted list free of duplicate IDs, so marking the same ID twice has no
            // further effect.
            if (OptionManager.Options.ConsultedFeedbackIDList.Contains(id))
                return;
            
            OptionManager.Options.ConsultedFeedbackIDList.Add(id);
        }
        private static UserFeedback FetchXmlFromWebsite()
        {
            try
            {
                // With internet access disallowed, no request is made and nothing is loaded.
                if (!SystemManager.AllowInternetAccess)
                    return null;
                
                using var client = new HttpClient();

                var request = client.GetAsync("https://feedback.example/api/user-feedback.xml");

                if (request == null)
                {
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                }
            
                // Blocks for at most five seconds. A timeout, a non-success status or unreadable
                // XML all end in the catch below and return null.
                if (request.Wait(TimeSpan.FromSeconds(5)))
                {
                    var result = request.Result;

                    if (!result.IsSuccessStatusCode)
                    {
                        throw new Exception($"Failed to fetch XML content from URL: {"https://feedback.example/api/user-feedback.xml"}. Status code: {result.StatusCode}");
                    }

                    return SerializationManager.LoadObjectFromString<UserFeedback>(result.Content.ReadAsStringAsync().GetAwaiter().GetResult(), true);
                }
                else
                {
                    throw new TimeoutException("The request timed out.");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        public static System.Collections.Generic.List<FeedbackEntity> GetAvailableFeedbackEntities()
        {
            return LoadedUserFeedback?.FeedbackEntities?.FindAll(x =>
                x.PlatformValue is FeedbackEntity.Platforms.All or FeedbackEntity.Platforms.RemoteDesktopManager &&
                new Version(SystemService.AssemblyVersion) >= new Version(x.MinVersion) && x.IsExpired == false);
        }
        #endregion
    }
}
