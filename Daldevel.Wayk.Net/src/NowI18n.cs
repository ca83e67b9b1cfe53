/*
 * Wraps the native localisation object: setting the language and its search path, initialising,
 * and inserting extra language JSON. NowApi.Init creates its own instance with new, separate from
 * the lazily created static Instance. Dispose releases the wrapper and then calls the native
 * release.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowI18n : NowObject, IDisposable
    {
        private static NowI18n instance;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static NowI18n Instance => instance ?? (instance = new NowI18n());

        /// <summary>
        /// The wrapper context comes from the native getter called with false.
        /// </summary>
        public NowI18n() : base(NativeNow.NowI18n_Get(false))
        {
        }

        public void Init()
        {
            NativeNow.NowI18n_Init(this);
        }

        public void SetLanguage(string language)
        {
            using (var utf8Language = (NativeUtf8String)language)
            {
                NativeNow.NowI18n_SetLanguage(this, (IntPtr)utf8Language);
            }
        }

        /// <summary>
        /// Adds a named JSON language block; NowApi uses it to add an "override" block holding the
        /// product name.
        /// </summary>
        public void InsertLanguage(string language, string json)
        {
            using (var utf8Language = (NativeUtf8String)language)
            using (var utf8Json = (NativeUtf8String)json)
            {
                NativeNow.NowI18n_InsertLanguage(this, (IntPtr)utf8Language, (IntPtr)utf8Json);
            }
        }

        public void SetLanguagePath(string path)
        {
            using (var utf8Path = (NativeUtf8String)path)
            {
                NativeNow.NowI18n_SetLanguagePath(this, (IntPtr)utf8Path);
            }
        }

        /// <summary>
        /// Passes a caller-owned native string pointer straight through, without the temporary
        /// UTF-8 conversion the string overload uses.
        /// </summary>
        public void SetLanguagePath(IntPtr path)
        {
            NativeNow.NowI18n_SetLanguagePath(this, path);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The managed wrapper is disposed first, then the native object is released.
            NativeNow.NowI18n_Release();
        }
    }
}
