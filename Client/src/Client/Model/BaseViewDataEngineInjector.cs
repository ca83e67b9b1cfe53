/*
 * Gives Bundle-based state a way to rebuild the right subclass. CreateBundle stores the runtime
 * type's assembly-qualified name under TYPE. GetViewDataEngineInjector later resolves that name,
 * creates the type through its public parameterless constructor, and asks the new instance to read
 * its own values through GetDataInjector.
 */
using System;
using System.Runtime.CompilerServices;
using Android.OS;
using Daldevel.Utils.Android;

namespace Client.Model
{
    public class BaseViewDataEngineInjector
    {

        public const String TYPE = "BUNDLE_KEY_CLASS_TYPE";



        public static BaseViewDataEngineInjector GetViewDataEngineInjector(Bundle bundle)
        {
            string type = bundle != null ? bundle.GetStringSafe(TYPE, null) : null;
            if (type == null)
            {
                return null;
            }
            // If the stored name cannot be resolved, Type.GetType returns null and CreateInstance
            // throws.
            var cInjector = Activator.CreateInstance(Type.GetType(type));
            return ((BaseViewDataEngineInjector)cInjector).GetDataInjector(bundle);
        }

        /// <summary>
        /// Subclasses that add values should override this and still call the base, so TYPE is
        /// written.
        /// </summary>
        public virtual Bundle CreateBundle(Bundle existingBundle)
        {
            return SetBundle(existingBundle ?? new Bundle());
        }


        /// <summary>
        /// The base version returns the freshly created instance with nothing read from the bundle.
        /// </summary>
        protected virtual BaseViewDataEngineInjector GetDataInjector(Bundle bundle)
        {
            return this;
        }

        /// <summary>
        /// The key is the runtime class name followed by the caller's argument text, so each
        /// property passed gets its own key.
        /// </summary>
        protected string Key<T>(T property, [CallerArgumentExpression(nameof(property))] string propertyName = null) => GetType().Name + propertyName;

        private Bundle SetBundle(Bundle bundle)
        {
            // An assembly-qualified name is used so Type.GetType can find the type outside the
            // calling assembly.
            bundle.PutString(TYPE, GetType().AssemblyQualifiedName);
            return bundle;
        }
    }
}
