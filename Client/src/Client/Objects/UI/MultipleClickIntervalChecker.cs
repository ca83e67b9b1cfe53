using Android.OS;

namespace Client.Objects.UI
{
    /// <summary>
    /// This class prevents the invocation of the associated action if the user is clicking to rapidly.
    /// This class should be put in a static context.
    /// </summary>
    public class MultipleClickIntervalChecker
    {
        #region Constants

        /// <summary>
        /// Milliseconds, compared against SystemClock.ElapsedRealtime.
        /// </summary>
        const int DefaultClickInterval = 1500;

        #endregion

        #region Fields

        readonly int _CLICK_INTERVAL;
        /// <summary>
        /// Zero lets the first click pass, because elapsed realtime since boot is already past the
        /// interval.
        /// </summary>
        long _LAST_CLICK_TIME = 0;

        #endregion

        #region Ctors

        /// <summary>
        /// Creates an instance of MultipleClickIntervalChecker
        /// </summary>
        public MultipleClickIntervalChecker()
        {
            _CLICK_INTERVAL = DefaultClickInterval;
        }

        /// <summary>
        /// Creates an instance of MultipleClickIntervalChecker
        /// </summary>
        public MultipleClickIntervalChecker(int clickInterval)
        {
            _CLICK_INTERVAL = clickInterval;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Check if the user can click (interval is expired)
        /// </summary>
        /// <returns>true if the delay between the clicks is longer than the interval</returns>
        public bool CanClick()
        {
            try
            {
                // Example: with 1500 ms, a click at 10000 after one at 9000 is refused, one at
                // 10500 is allowed.
                return SystemClock.ElapsedRealtime() - _LAST_CLICK_TIME >= _CLICK_INTERVAL;
            }
            finally
            {
                // Runs on both outcomes, so a refused click also restarts the interval and steady
                // rapid tapping keeps being refused.
                RegisterClick();
            }
        }

        /// <summary>
        /// Update internal values to add an interval between each clicks
        /// </summary>
        public void RegisterClick()
        {
            _LAST_CLICK_TIME = SystemClock.ElapsedRealtime();
        }

        #endregion
    }
}
