/*
 * Runs work on thread-pool tasks and reports each outcome through one shared MutableLiveData,
 * wrapping results in JavaObjectWrapper. The tagged LoadData and LoadDataWithoutResult record a
 * tag in requestInProgress under a lock before starting and drop it when the work ends. They then
 * post a ViewModelResult carrying that tag, so observers can tell results apart. LoadComplete
 * reports whether any tagged work is still running. The load methods post to mutableLiveData
 * directly, so GetItems must have created it first.
 */
using AndroidX.Lifecycle;
using Daldevel.RemoteDesktopManager.Managers;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Client.ViewModels.Result;
using Daldevel.Utils.Android;

namespace Client.ViewModels
{
    public class BgalvoTecViewModel : ViewModel
    {
        /// <summary>
        /// Tags of running work, one entry per running call: with allowParallel, two calls for
        /// 'sync' hold that tag twice, and each completion removes one occurrence.
        /// </summary>
        private readonly List<string> requestInProgress = new List<string>();

        protected MutableLiveData mutableLiveData;

        public virtual MutableLiveData GetItems()
        {
            if (mutableLiveData == null)
            {
                mutableLiveData = new MutableLiveData();
            }

            return mutableLiveData;
        }

        public bool LoadComplete()
        {
            // Only tagged calls are counted here; the older untagged LoadData is not tracked.
            lock (requestInProgress) return requestInProgress.Count == 0;
        }

        [Deprecated]
        public void LoadData(Func<object> task)
        {
            Task.Run(() =>
            {
                try
                {
                    var result = task();

                    this.mutableLiveData.PostValue(new JavaObjectWrapper<object>
                    {
                        obj = result
                    });
                }
                catch (System.Exception ex)
                {
                    LogManager.LogError(ex);

                    // In the untagged form a failure is reported as a null value rather than as an
                    // error result.
                    this.mutableLiveData.PostValue(null);
                }
            });
        }

        public void LoadData(string tag, Func<object> task, bool allowParallel = false)
        {
            lock (requestInProgress)
            {
                // A call whose tag is already running is dropped silently unless allowParallel is
                // true.
                if (requestInProgress.Contains(tag) && !allowParallel)
                {
                    return;
                }

                requestInProgress.Add(tag);
            }

            Task.Run(() =>
            {
                try
                {
                    var result = task();

                    // The tag is removed before posting so that, when observers handle this
                    // result, LoadComplete already counts this call as finished.
                    lock (requestInProgress) requestInProgress.Remove(tag);

                    this.mutableLiveData.PostValue(new JavaObjectWrapper<ViewModelResult>
                    {
                        obj = ViewModelResult.FromSuccess(result, tag)
                    });
                }
                catch (System.Exception ex)
                {
                    LogManager.LogError(ex);

                    lock (requestInProgress) requestInProgress.Remove(tag);

                    this.mutableLiveData.PostValue(new JavaObjectWrapper<ViewModelResult>
                    {
                        obj = ViewModelResult.FromError(ex, tag)
                    });
                }
            });
        }

        public void LoadDataWithoutResult(string tag, Action task, bool allowParallel = false)
        {
            lock (requestInProgress)
            {
                if (requestInProgress.Contains(tag) && !allowParallel)
                {
                    return;
                }

                requestInProgress.Add(tag);
            }

            Task.Run(() =>
            {
                try
                {
                    task();

                    lock (requestInProgress) requestInProgress.Remove(tag);

                    this.mutableLiveData.PostValue(new JavaObjectWrapper<ViewModelResult>
                    {
                        obj = ViewModelResult.FromSuccess(null, tag)
                    });
                }
                catch (System.Exception ex)
                {
                    LogManager.LogError(ex);

                    lock (requestInProgress) requestInProgress.Remove(tag);

                    this.mutableLiveData.PostValue(new JavaObjectWrapper<ViewModelResult>
                    {
                        obj = ViewModelResult.FromError(ex, tag)
                    });
                }
            });
        }

        public void ResetData()
        {
            // SetValue, unlike the PostValue used by the loads, must run on the main thread under
            // LiveData's rules.
            this.mutableLiveData.SetValue(null);
        }
    }
}
