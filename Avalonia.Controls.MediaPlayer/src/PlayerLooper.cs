// https://developer.apple.com/documentation/avfoundation/avplayerlooper?language=objc

internal class PlayerLooper : NativeObject
{
    /// <summary>
    /// The class and selectors are resolved once per type in static initializers and are reused by
    /// every instance.
    /// </summary>
    private static readonly nint _class = NativeClassLookup.GetClass("AVPlayerLooper");
    private static readonly nint _selPlayerLooperWithPlayerTemplateItem = ObjCMessage.MakeSelector("playerLooperWithPlayer:templateItem:");
    private static readonly nint _selPlayerLooperWithPlayerTemplateItemTimeRange = ObjCMessage.MakeSelector("playerLooperWithPlayer:templateItem:timeRange:");
    private static readonly nint _selDisableLooping = ObjCMessage.MakeSelector("disableLooping");

    /// <summary>
    /// Wraps an existing looper handle and passes owns through to the base wrapper unchanged.
    /// </summary>
    public PlayerLooper(nint handle, bool owns) : base(handle, owns)
    {
    }

    /// <summary>
    /// Creates the looper with the class factory playerLooperWithPlayer:templateItem:, sending the
    /// message to the class rather than an instance, and passes true as owns for the returned
    /// handle.
    /// </summary>
    public PlayerLooper(QueuePlayer player, PlayerItem templateItem) : base(ObjCMessage.SendMessage_TwoPointers(_class, _selPlayerLooperWithPlayerTemplateItem, player.Handle, templateItem.Handle), true)
    {
    }

    public void DisableLooping()
    {
        ObjCMessage.SendMessage_Void(Handle, _selDisableLooping);
    }
}
