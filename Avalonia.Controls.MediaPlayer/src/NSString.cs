// NSString is the name some of the macOS wrappers give NativeString (DynamicLibrary, HandleTableBase,
// the notification center): one class, two names.
global using NSString = NativeString;
