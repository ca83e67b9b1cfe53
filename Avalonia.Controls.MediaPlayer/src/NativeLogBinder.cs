using System;
using System.Reflection;
using System.Runtime.InteropServices;

/// <summary>
/// Entry points of the native libvlc library (3.x). Each name follows the libvlc function named in
/// its EntryPoint (or, for a wrapper, in the import it calls). Strings that libvlc allocates are
/// copied and freed here, so callers get managed strings.
/// </summary>
internal static unsafe class NativeLogBinder
{
    private const string Library = "libvlc";

    /// <summary>
    /// Names tried in order; the first that loads serves every libvlc import of this assembly.
    /// </summary>
    private static readonly string[] Candidates = ["libvlc.so.5", "libvlc.so", "libvlc.dylib", "libvlc.dll", Library];

    private static nint _library;

    /// <summary>
    /// Loads the first candidate library that exists and routes the libvlc imports to it. Throws
    /// DllNotFoundException when none loads, so VlcLoader can try again later.
    /// </summary>
    public static void GetFirstWorkingBackend()
    {
        if (_library != 0)
            return;

        foreach (var name in Candidates)
        {
            if (!NativeLibrary.TryLoad(name, out var handle))
                continue;

            _library = handle;
            NativeLibrary.SetDllImportResolver(typeof(NativeLogBinder).Assembly,
                static (name, _, _) => name == Library ? _library : 0);
            return;
        }

        throw new DllNotFoundException("libvlc could not be loaded; install libvlc5 and vlc-plugin-base.");
    }

    private static string? TakeString(byte* text)
    {
        if (text == null)
            return null;

        var value = Marshal.PtrToStringUTF8((nint)text);
        libvlc_free(text);
        return value;
    }

    #region Library

    [DllImport(Library, EntryPoint = "libvlc_new")]
    public static extern NativeContext* New(int argc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr)] string[] argv);

    public static string? ErrorMessage() => Marshal.PtrToStringUTF8((nint)libvlc_errmsg());

    [DllImport(Library)]
    private static extern byte* libvlc_errmsg();

    [DllImport(Library, EntryPoint = "libvlc_release")]
    public static extern void Release(NativeContext* instance);

    [DllImport(Library, EntryPoint = "libvlc_add_intf")]
    public static extern int AddInterface(NativeContext* instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    [DllImport(Library, EntryPoint = "libvlc_set_exit_handler")]
    public static extern void SetExitHandler(NativeContext* instance, IFinalizeCallback callback, void* data);

    [DllImport(Library, EntryPoint = "libvlc_set_user_agent")]
    public static extern void SetUserAgent(NativeContext* instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string name, [MarshalAs(UnmanagedType.LPUTF8Str)] string http);

    [DllImport(Library, EntryPoint = "libvlc_set_app_id")]
    public static extern void SetAppId(NativeContext* instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string id, [MarshalAs(UnmanagedType.LPUTF8Str)] string version, [MarshalAs(UnmanagedType.LPUTF8Str)] string icon);

    [DllImport(Library, EntryPoint = "libvlc_audio_filter_list_get")]
    public static extern Cursor* AudioFilterListGet(NativeContext* instance);

    [DllImport(Library, EntryPoint = "libvlc_video_filter_list_get")]
    public static extern Cursor* VideoFilterListGet(NativeContext* instance);

    [DllImport(Library, EntryPoint = "libvlc_module_description_list_release")]
    public static extern void ReleaseEntries(Cursor* list);

    [DllImport(Library, EntryPoint = "libvlc_log_set")]
    public static extern void SetLogCallback(NativeContext* instance, IDispatchCallback callback, void* data);

    [DllImport(Library)]
    private static extern void libvlc_free(void* pointer);

    #endregion

    #region Media

    [DllImport(Library, EntryPoint = "libvlc_media_new_path")]
    public static extern NativeMedia* MediaNewPath(NativeContext* instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string path);

    [DllImport(Library, EntryPoint = "libvlc_media_new_as_node")]
    public static extern NativeMedia* MediaNewAsNode(NativeContext* instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

    [DllImport(Library, EntryPoint = "libvlc_media_new_callbacks")]
    public static extern NativeMedia* MediaNewCallbacks(NativeContext* instance, IEnumerateCallback open, IReadCallback read, IWriteCallback? seek, IQueryCallback close, void* opaque);

    [DllImport(Library, EntryPoint = "libvlc_media_new_location")]
    public static extern NativeMedia* MediaNewLocation(NativeContext* instance, [MarshalAs(UnmanagedType.LPUTF8Str)] string location);

    [DllImport(Library, EntryPoint = "libvlc_media_add_option")]
    public static extern void MediaAddOption(NativeMedia* media, [MarshalAs(UnmanagedType.LPUTF8Str)] string option);

    [DllImport(Library, EntryPoint = "libvlc_media_add_option_flag")]
    public static extern void MediaAddOptionFlag(NativeMedia* media, [MarshalAs(UnmanagedType.LPUTF8Str)] string option, uint flags);

    [DllImport(Library, EntryPoint = "libvlc_media_release")]
    public static extern void MediaRelease(NativeMedia* media);

    public static string? MediaGetMrl(NativeMedia* media) => TakeString(libvlc_media_get_mrl(media));

    [DllImport(Library)]
    private static extern byte* libvlc_media_get_mrl(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_duplicate")]
    public static extern NativeMedia* MediaDuplicate(NativeMedia* media);

    public static string? MediaGetMeta(NativeMedia* media, NativeMetaType type) => TakeString(libvlc_media_get_meta(media, type));

    [DllImport(Library)]
    private static extern byte* libvlc_media_get_meta(NativeMedia* media, NativeMetaType type);

    [DllImport(Library, EntryPoint = "libvlc_media_set_meta")]
    public static extern void MediaSetMeta(NativeMedia* media, NativeMetaType type, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);

    public static bool MediaSaveMeta(NativeMedia* media) => libvlc_media_save_meta(media) != 0;

    [DllImport(Library)]
    private static extern int libvlc_media_save_meta(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_get_state")]
    public static extern NativeState MediaGetState(NativeMedia* media);

    public static bool MediaGetStats(NativeMedia* media, NativeStatistics* statistics) => libvlc_media_get_stats(media, statistics) != 0;

    [DllImport(Library)]
    private static extern int libvlc_media_get_stats(NativeMedia* media, NativeStatistics* statistics);

    [DllImport(Library, EntryPoint = "libvlc_media_subitems")]
    public static extern void* MediaSubitems(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_event_manager")]
    public static extern void* MediaEventManager(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_get_duration")]
    public static extern long MediaGetDuration(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_parse_with_options")]
    public static extern int MediaParseWithOptions(NativeMedia* media, Options options, int timeout);

    [DllImport(Library, EntryPoint = "libvlc_media_parse_stop")]
    public static extern void MediaParseStop(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_get_parsed_status")]
    public static extern Level MediaGetParsedStatus(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_set_user_data")]
    public static extern void MediaSetUserData(NativeMedia* media, void* data);

    [DllImport(Library, EntryPoint = "libvlc_media_get_user_data")]
    public static extern void* MediaGetUserData(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_tracks_get")]
    public static extern uint MediaTracksGet(NativeMedia* media, out Frame** tracks);

    [DllImport(Library, EntryPoint = "libvlc_media_tracks_release")]
    public static extern void ReleaseTracks(Frame** tracks, uint count);

    public static string? MediaGetCodecDescription(Offset2 type, uint codec) => Marshal.PtrToStringUTF8((nint)libvlc_media_get_codec_description(type, codec));

    [DllImport(Library)]
    private static extern byte* libvlc_media_get_codec_description(Offset2 type, uint codec);

    #endregion

    #region Events

    [DllImport(Library, EntryPoint = "libvlc_event_attach")]
    public static extern int AttachEvent(void* manager, KeyCode type, ICleanupCallback callback, void* data);

    [DllImport(Library, EntryPoint = "libvlc_event_detach")]
    public static extern void DetachEvent(void* manager, KeyCode type, ICleanupCallback callback, void* data);

    #endregion

    #region Player

    [DllImport(Library, EntryPoint = "libvlc_media_player_new")]
    public static extern NativePlayer* PlayerNew(NativeContext* instance);

    [DllImport(Library, EntryPoint = "libvlc_media_player_new_from_media")]
    public static extern NativePlayer* PlayerNewFromMedia(NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_player_release")]
    public static extern void PlayerRelease(NativePlayer* player);

    [DllImport(Library, EntryPoint = "libvlc_media_player_event_manager")]
    public static extern void* PlayerEventManager(NativePlayer* player);

    [DllImport(Library, EntryPoint = "libvlc_media_player_set_media")]
    public static extern void PlayerSetMedia(NativePlayer* player, NativeMedia* media);

    [DllImport(Library, EntryPoint = "libvlc_media_player_play")]
    public static extern int PlayerPlay(NativePlayer* player);

    [DllImport(Library, EntryPoint = "libvlc_media_player_set_pause")]
    public static extern void PlayerSetPause(NativePlayer* player, int pause);

    [DllImport(Library, EntryPoint = "libvlc_media_player_stop")]
    public static extern void PlayerStop(NativePlayer* player);

    [DllImport(Library, EntryPoint = "libvlc_media_player_get_state")]
    public static extern NativeState PlayerState(NativePlayer* player);

    [DllImport(Library, EntryPoint = "libvlc_media_player_set_time")]
    public static extern void PlayerSetTime(NativePlayer* player, long time);

    [DllImport(Library, EntryPoint = "libvlc_audio_set_volume")]
    public static extern int PlayerSetVolume(NativePlayer* player, int volume);

    [DllImport(Library, EntryPoint = "libvlc_audio_get_volume")]
    public static extern int PlayerGetVolume(NativePlayer* player);

    [DllImport(Library, EntryPoint = "libvlc_video_set_callbacks")]
    public static extern void SetVideoCallbacks(NativePlayer* player, IResolveCallback? lockCallback, IVisitCallback? unlockCallback, ICallbackPair? displayCallback, nint opaque);

    [DllImport(Library, EntryPoint = "libvlc_video_set_format_callbacks")]
    public static extern void SetVideoFormatCallbacks(NativePlayer* player, IQueryPairCallback? setup, ICallbackPtr? cleanup);

    #endregion
}
