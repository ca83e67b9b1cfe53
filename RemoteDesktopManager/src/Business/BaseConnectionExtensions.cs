namespace Daldevel.RemoteDesktopManager.Business
{
    public static class BaseConnectionExtensions
    {
        /// <summary>
        /// A copy of the settings of the same kind, for the kinds that need no deeper copy than member by member.
        /// </summary>
        public static T Clone<T>(this T settings) where T : BaseConnection
        {
            return (T)settings.MemberwiseCopy();
        }
    }
}
