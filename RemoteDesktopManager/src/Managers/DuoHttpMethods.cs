using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The HTTP method names DuoManager hands to DuoApi.ApiCall, which takes the method as its name.
    /// </summary>
    public static class DuoHttpMethods
    {
        extension(HttpMethod)
        {
            public static string GET => HttpMethod.Get.Method;

            public static string POST => HttpMethod.Post.Method;
        }
    }
}
