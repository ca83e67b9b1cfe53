/*
 * Wraps a native CLI object. New turns the managed argument strings into a temporary native argv
 * array of zero-terminated UTF-8 strings, builds the native object, and then frees those strings.
 * Process runs the native CLI, and the callback setters register managed delegates by name,
 * passing the wrapper as the context. Dispose frees the native object before base disposal.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowCLI : NowObject {

        /// <summary>
        /// With no arguments, the native CLI gets argc 0 and a null argv.
        /// </summary>
        public static NowCLI New(string[] argv) {
            if (argv.Length == 0) {
                return new NowCLI(0, IntPtr.Zero);
            }
            // One extra slot stays IntPtr.Zero and ends the array after the strings, so two
            // arguments give three slots with slot 2 zero.
            IntPtr[] argPtrs = new IntPtr[argv.Length + 1];
            try {
                for (int i = 0; i < argv.Length; i++) {
                    // The appended "\0" supplies each string's terminating zero byte, so "ab"
                    // becomes 3 bytes.
                    byte[] bytes = Encoding.UTF8.GetBytes(argv[i] + "\0");
                    argPtrs[i] = Marshal.AllocHGlobal(bytes.Length);
                    Marshal.Copy(bytes, 0, argPtrs[i], bytes.Length);
                }
                unsafe {
                    // The array is pinned only for the constructor call, and the finally block
                    // frees every string right after, so the pointer is valid only during
                    // NowCLI_New.
                    fixed (IntPtr* ptr = argPtrs) {
                        return new NowCLI(argv.Length, new IntPtr(ptr));
                    }
                }
            } finally {
                // This also runs if an allocation fails partway, and it frees only the slots
                // already filled.
                foreach (IntPtr argPtr in argPtrs) {
                    if (argPtr != IntPtr.Zero) {
                        Marshal.FreeHGlobal(argPtr);
                    }
                }
            }
        }
        private NowCLI(int argc, System.IntPtr argv)
            : base(NativeNow.NowCLI_New(argc, argv)) { }

        public int Process() => NativeNow.NowCLI_Process(this);

        /// <summary>
        /// Static fields keep the registered delegates reachable while native code calls them by
        /// address. Registering from a second instance replaces them.
        /// </summary>
        private static fnCLIOnAttachConsole onAttachConsoleCallback;
        private static fnCLIOnDetachConsole onDetachConsoleCallback;
        private static fnCLIOnBeforeCommand onBeforeCommandCallback;
        private static fnCLIOnCommand onCommandCallback;

        /// <summary>
        /// The delegates are stored in static fields before registration so they stay reachable.
        /// </summary>
        public void SetConsoleCallbacks(fnCLIOnAttachConsole onAttachConsole, fnCLIOnDetachConsole onDetachConsole) {
            onAttachConsoleCallback = onAttachConsole;
            onDetachConsoleCallback = onDetachConsole;
            RegisterCallback("OnAttachConsole", onAttachConsoleCallback);
            RegisterCallback("OnDetachConsole", onDetachConsoleCallback);
        }

        public void SetCommandCallbacks(fnCLIOnBeforeCommand onBeforeCommand, fnCLIOnCommand onCommand) {
             onBeforeCommandCallback = onBeforeCommand;
             onCommandCallback = onCommand;
             RegisterCallback("OnBeforeCommand", onBeforeCommandCallback);
             RegisterCallback("OnCommand", onCommandCallback);
        }

        public void RegisterCallback(string name, Delegate function) {
            using (NativeUtf8String nativeName = name) {
                // The wrapper itself is passed as the callback context.
                NativeNow.NowCLI_RegisterCallback(this, nativeName, WaykMarshaller.GetDelegateAddress(function), this);
            }
        }

        public override void Dispose() {
            NativeNow.NowCLI_Free(this);
            base.Dispose();
        }
    }
}
