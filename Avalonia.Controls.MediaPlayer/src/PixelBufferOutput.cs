// https://developer.apple.com/documentation/avfoundation/avplayeritemvideooutput?language=objc

#if NET8_0_OR_GREATER

internal class PixelBufferOutput : NativeWrapper
{
    private static readonly nint _class = NativeClassLookup.GetClass("AVPlayerItemVideoOutput");
    private static readonly nint _selInitWithPixelBufferAttributes = ObjCMessage.MakeSelector("initWithPixelBufferAttributes:");
    private static readonly nint _selHasNewPixelBufferForItemTime = ObjCMessage.MakeSelector("hasNewPixelBufferForItemTime:");
    private static readonly nint _selSetDelegate = ObjCMessage.MakeSelector("setDelegate:queue:");
    private static readonly nint _selCopyPixelBufferForItemTime = ObjCMessage.MakeSelector("copyPixelBufferForItemTime:itemTimeForDisplay:");

    public PixelBufferOutput(NativeDictionary pixelBufferAttributes) : base(_class)
    {
        ObjCMessage.SendMessage_WithPointer(Handle, _selInitWithPixelBufferAttributes, pixelBufferAttributes.Handle);
    }

    public void Attach(NativeObject? @delegate, NativeObject? queue)
    {
        ObjCMessage.SendMessage_Void_TwoPointers(Handle, _selSetDelegate, @delegate != null ? @delegate.Handle : 0, queue != null ? queue.Handle : 0);
    }

    public bool HasNewPixelBufferForItemTime(CmTime itemTime)
    {
        return ObjCMessage.SendMessage_Bool_Time(Handle, _selHasNewPixelBufferForItemTime, itemTime) == 1;
    }

    protected nint CopyPixelBufferNative(CmTime itemTime, ref CmTime itemTimeForDisplay)
    {
        return ObjCMessage.SendMessage_Struct(Handle, _selCopyPixelBufferForItemTime, itemTime, out itemTimeForDisplay);
    }

    public PixelBuffer? CopyPixelBufferForItemTime(CmTime itemTime, ref CmTime itemTimeForDisplay)
    {
        var handle = CopyPixelBufferNative(itemTime, ref itemTimeForDisplay);
        return handle != 0 ? new(handle, true) : null;
    }
}

#endif
