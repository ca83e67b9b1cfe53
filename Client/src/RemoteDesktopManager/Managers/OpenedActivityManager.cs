/*
 * Keeps one static list of open AppCompat activities, which other code uses as a source of a
 * Context.
 */
using AndroidX.AppCompat.App;
using System.Collections.Generic;

namespace RemoteDesktopManager.Managers
{
    public static class OpenedActivityManager
    {
        private static List<AppCompatActivity> _openedActivities;
        public static List<AppCompatActivity> OpenedActivities
        {
            get
            {
                if (_openedActivities == null)
                    _openedActivities = new List<AppCompatActivity>();

                return _openedActivities;
            }
        }

        /// <summary>
        /// Unlike OpenedActivities, this never creates the list; it returns the first activity, or
        /// null if none is registered.
        /// </summary>
        public static AppCompatActivity AnyActivity
        {
            get
            {
                return _openedActivities != null && _openedActivities.Count > 0 ? _openedActivities[0] : null;
            }
        }
    }
}
