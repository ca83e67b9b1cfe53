/*
 * Exposes a repository entity to Cocoa scripting as a registered Objective-C object. Its
 * objectSpecifier locates it by the repository's ID within the application's "vaults" element.
 * Key-value lookups for "id" and "name" are answered from the repository when the runtime asks for
 * keys the object does not define.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;
using ScriptingBridge;

namespace Client.Scripting
{
    [Register(nameof(ScriptableVault))]
    public class ScriptableVault : NSObject
    {
		public RepositoryEntity Repository { get; }

        const string ID_KEY = "id";
        const string NAME_KEY = "name";

        public ScriptableVault(RepositoryEntity repository)
        {
            Repository = repository;
        }

        public ScriptableVault(NSObjectFlag x) : base(x)
        {
        }

        public ScriptableVault(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        public ScriptableVault(ObjCRuntime.NativeHandle handle, bool alloced) : base(handle, alloced)
        {
        }

        public ScriptableVault()
        {
        }

        [Export("objectSpecifier")]
        private NSObject ObjectSpecifier
        {
            get {
                // The specifier is a unique-ID specifier whose container is the shared
                // application's own specifier, so a script reaches this vault as one element of
                // the application's "vaults" collection.
                UniqueIDSpecifier vaultSpecifier = new UniqueIDSpecifier(
                    RDMApplication.SharedApplication.ClassDescription(),
                    RDMApplication.SharedApplication.ObjectSpecifier,
                    key: "vaults",
                    new NSString(Repository == null ? string.Empty : Repository.ID.ToString()));
                
                return vaultSpecifier.ManagedObject;
            }
        }

        public override NSObject ValueForUndefinedKey(NSString key)
        {
            var kS = $"{key}";
            switch (kS)
            {
                case ID_KEY:
                    return new NSString(Repository.ID.ToString());
                case NAME_KEY:
                    return new NSString(Repository.Name);
                default:
                    return base.ValueForUndefinedKey(key);
            }
        }
    }
}
