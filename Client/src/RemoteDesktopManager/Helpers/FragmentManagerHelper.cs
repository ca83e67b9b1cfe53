/*
 * Extension methods that wrap common FragmentManager transactions: replacing a container's
 * fragment, removing fragments, showing a dialog under a tag while handling one already shown,
 * listing nested fragments, and cloning a fragment together with its saved state. Each helper
 * commits its own transaction, except ShowAndReplaceDialog, whose transaction is committed by
 * DialogFragment.Show.
 */
using AndroidX.Fragment.App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;

namespace RemoteDesktopManager.Helpers
{
    public static class FragmentManagerHelper
    {
        public static void ChangeFragment(this FragmentManager fragmentManager, int containerViewId, Fragment fragment, string tag = null, int fragmentTransit = FragmentTransaction.TransitFragmentOpen, bool addToBackStack = false)
        {
            FragmentTransaction fragmentTransaction = fragmentManager.BeginTransaction()
                .Replace(containerViewId, fragment, tag);

            // Back-stack entries get no transition animation; only replacements kept off the back
            // stack use fragmentTransit.
            if (addToBackStack)
            {
                fragmentTransaction.AddToBackStack(null);
                fragmentTransaction.SetTransition(FragmentTransaction.TransitNone);
            }
            else
                fragmentTransaction.SetTransition(fragmentTransit);

            fragmentTransaction.Commit();
        }

        /// <summary>
        /// The clone is built through Java reflection, so the fragment class needs a public
        /// no-argument constructor; any Java exception is logged and gives null.
        /// </summary>
        public static Fragment CopyFragment(this FragmentManager fragmentManager, Fragment targetFragment, bool removePrevious = false)
        {
            try
            {
                var fragment = (Fragment)targetFragment.Class.NewInstance();
                fragment.Arguments = targetFragment.Arguments;
                // The state is captured before the optional removal below;
                // SaveFragmentInstanceState fails for a fragment that is not currently added to
                // this manager.
                fragment.SetInitialSavedState(fragmentManager.SaveFragmentInstanceState(targetFragment));

                if(removePrevious)
                    RemoveFragment(fragmentManager, targetFragment);

                return fragment;
            }
            catch(Java.Lang.Exception e)
            {
                LogManager.LogSilentError($"Fail to CopyFragment {targetFragment.Class.Name}{System.Environment.NewLine}{e.Message}");
            }

            return null;
        }

        /// <summary>
        /// Walks depth first, listing each fragment before the fragments nested in its
        /// ChildFragmentManager; a null manager or fragment list gives an empty list.
        /// </summary>
        public static List<Fragment> GetAllFragments(this FragmentManager fragmentManager)
        {
            var allFragments = new List<Fragment>();
            if (fragmentManager?.Fragments == null)
                return allFragments;

            foreach (var f in fragmentManager.Fragments)
            {
                allFragments.Add(f);
                allFragments.AddRange(GetAllFragments(f.ChildFragmentManager));
            }

            return allFragments;
        }

        public static void RemoveFragment(this FragmentManager fragmentManager, string tag)
        {
            Fragment fragment = fragmentManager.FindFragmentByTag(tag);
            if (fragment != null)
                RemoveFragment(fragmentManager, fragment);
        }

        public static void RemoveFragment(this FragmentManager fragmentManager, Fragment fragment)
        {
            if (fragment == null)
                return;

            // Any exception from the transaction is discarded, so a failed removal goes
            // unreported.
            try
            {
                FragmentTransaction transaction = fragmentManager.BeginTransaction();
                transaction.Remove(fragment);
                transaction.SetTransition(FragmentTransaction.TransitFragmentClose);
                transaction.Commit();
            }
            catch
            {

            }
        }

        public static void ShowAndReplaceDialog(this FragmentManager fragmentManager, AndroidX.Fragment.App.DialogFragment dialogFragment, string fragmentTag = "dialog", DialogReplaceAction dialogReplaceAction = DialogReplaceAction.Replace, bool addToBackStack = true)
        {
            var ft = fragmentManager.BeginTransaction();

            Fragment prev = fragmentManager.FindFragmentByTag(fragmentTag);
            // Replace removes the existing dialog in the same transaction that shows the new one;
            // any other action leaves an existing dialog in place and shows nothing.
            if (dialogReplaceAction == DialogReplaceAction.Replace)
            {
                if(prev != null)
                {
                    ft.Remove(prev);
                }
            }
            else if (prev != null)
            {
                return;
            }

            if (addToBackStack)
            {
                ft.AddToBackStack(null);
            }

            dialogFragment.Show(ft, fragmentTag);
        }
    }
}
