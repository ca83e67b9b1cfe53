namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How long a message or link sent through the Send service stays readable. Each value but Custom is its number of
    /// seconds; Custom takes a day count the user enters (OptionExtension.DaldevelSendCustomDuration).
    /// </summary>
    public enum SendLinkDuration
    {
        Custom = 0,
        OneHour = 60 * 60,
        OneDay = 24 * 60 * 60,
        ThreeDays = 3 * 24 * 60 * 60,
        OneWeek = 7 * 24 * 60 * 60,
        OneMonth = 30 * 24 * 60 * 60,
    }
}
