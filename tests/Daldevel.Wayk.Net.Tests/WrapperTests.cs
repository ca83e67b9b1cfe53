using System.Reflection;
using Daldevel.Wayk.Net;

namespace Daldevel.Wayk.Net.Tests;

/// <summary>
/// The managed rules around the native calls. Every wrapper shares one handle registry, so the
/// tests that make wrappers stay in this class and run one at a time.
/// </summary>
public class WrapperTests
{
    [Fact]
    public void HandlesMapBackToTheFirstWrapperUntilItIsDisposed()
    {
        var handle = (IntPtr)0x7A110001;
        var first = new NowFileTransferSession(handle);
        var second = new NowFileTransferSession(handle);

        Assert.Same(first, (NowObject)handle);
        Assert.NotSame(second, (NowObject)handle);
        Assert.Null((NowObject)(IntPtr)0x7A1100FF);

        first.Dispose();
        Assert.Null((NowObject)handle);
    }

    [Fact]
    public void DisposingALaterWrapperKeepsTheFirstRegistered()
    {
        var handle = (IntPtr)0x7A110002;
        using var first = new NowFileTransferSession(handle);
        var second = new NowFileTransferSession(handle);

        second.Dispose();
        Assert.Same(first, (NowObject)handle);
    }

    [Fact]
    public void PeerRequestsReachTheChannelThatTheNativePointerNames()
    {
        using var channel = new NowFileTransferChannel((IntPtr)0x7A110010);
        using var known = new NowFileTransferSession((IntPtr)0x7A110011);
        var cancelled = new List<NowFileTransferSession>();
        channel.OnCancel += (sender, session) => { Assert.Same(channel, sender); cancelled.Add(session); };

        int Native(string name, IntPtr session) => (int)typeof(NowFileTransferChannel)
            .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { channel.Context, session, IntPtr.Zero });

        Assert.Equal(1, Native("FileTransferOnCancelReq", known.Context));
        Assert.Equal(1, Native("FileTransferOnCancelReq", (IntPtr)0x7A110012));
        Assert.Equal(1, Native("FileTransferOnCancelRsp", known.Context));

        Assert.Equal(2, cancelled.Count);
        Assert.Same(known, cancelled[0]);
        Assert.Equal((IntPtr)0x7A110012, cancelled[1].Context);
    }

    [Fact]
    public void ApiInitWithoutTheEngineFailsAndIsTriedAgain()
    {
        var error = Assert.Throws<DllNotFoundException>(() => NowApi.Init());
        Assert.Contains("libDaldevelWayk", error.Message);
        Assert.Throws<DllNotFoundException>(() => NowApi.Init());
        NowApi.Shutdown();
    }

    [Fact]
    public void LicenceChecksStayWithTheEngine()
    {
        Assert.Throws<DllNotFoundException>(() => new NowLicense());
        using var license = new NowLicense((IntPtr)0x7A110020);
        Assert.Throws<DllNotFoundException>(() => license.Parse("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE"));
        Assert.Throws<DllNotFoundException>(() => license.Expired);
        Assert.Throws<DllNotFoundException>(() => license.Legacy);
    }
}
