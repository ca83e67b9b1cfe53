/*
 * Base for view models that build their MutableLiveData lazily and fill it through the LoadData
 * override.
 */
using AndroidX.Lifecycle;
namespace RemoteDesktopManager.Misc.ViewModel
{
    public abstract class BaseViewModel : ViewModel
    {
        protected MutableLiveData mutableLiveData;
        public abstract void LoadData();

        /// <summary>
        /// Loading runs only when asked, so repeated calls return the same live data without
        /// reloading it.
        /// </summary>
        public virtual MutableLiveData GetItems(bool loadData = false)
        {
            if (mutableLiveData == null)
            {
                mutableLiveData = new MutableLiveData();
            }

            if (loadData == true)
            {
                LoadData();
            }

            return mutableLiveData;
        }
    }
}
