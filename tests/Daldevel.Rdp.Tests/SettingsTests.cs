using Daldevel.Rdp;
using Daldevel.Rdp.Native;

namespace Daldevel.Rdp.Tests;

/// <summary>
/// How the wrapper turns the session's settings into what the engine reads.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void CredentialsAreSplitTheWayMstscDoes()
    {
        var parsed = Credentials.Parse(@"CORP\alice", "ignored", CredentialParsingBehaviour.ParseMstsc);
        Assert.Equal(("alice", "CORP"), (parsed.Username, parsed.Domain));

        var upn = Credentials.Parse("alice@corp.example", "CORP", CredentialParsingBehaviour.ParseMstsc);
        Assert.Equal(("alice@corp.example", "CORP"), (upn.Username, upn.Domain));

        var raw = Credentials.Parse(@"CORP\alice", "OTHER", CredentialParsingBehaviour.Disabled);
        Assert.Equal((@"CORP\alice", "OTHER"), (raw.Username, raw.Domain));
    }

    [Fact]
    public void PerformanceFlagsAddOneBitPerChoice()
    {
        Assert.Equal(0u, NativeRdp.GetPerformanceFlags(false, false, false, false, false, false));

        var all = NativeRdp.GetPerformanceFlags(true, true, true, true, true, true);
        Assert.Equal(NativeRdp.PERF_DISABLE_WALLPAPER | NativeRdp.PERF_ENABLE_FONT_SMOOTHING | NativeRdp.PERF_ENABLE_DESKTOP_COMPOSITION
            | NativeRdp.PERF_DISABLE_FULLWINDOWDRAG | NativeRdp.PERF_DISABLE_MENUANIMATIONS | NativeRdp.PERF_DISABLE_THEMING, all);

        Assert.Equal(NativeRdp.PERF_DISABLE_WALLPAPER | NativeRdp.PERF_DISABLE_THEMING,
            NativeRdp.GetPerformanceFlags(true, false, false, false, false, true));
    }

    [Fact]
    public void EnvironmentSettingsReachTheProcessEnvironment()
    {
        var key = "DALDEVEL_RDP_TEST_" + Guid.NewGuid().ToString("N");
        var flag = new NativeRdp.EnvSetting<bool?, NativeRdp.BoolStringConvertable>(key);
        IEnvSetting env = flag;

        Assert.Null(flag.Value);

        flag.Value = true;
        Assert.Equal("true", NativeRdp.Environment.Get(key));
        Assert.True(flag.Value);

        NativeRdp.Environment.Set(key, "not a bool", true);
        Assert.False(flag.Value);

        env.Unset();
        Assert.Null(NativeRdp.Environment.Get(key));

        var text = new NativeRdp.EnvSetting<string, NativeRdp.StringConvertable>(key) { Value = "system" };
        Assert.Equal("system", text.Value);
        text.Value = string.Empty;
        Assert.Null(NativeRdp.Environment.Get(key));
    }

    [Fact]
    public void AuthenticationPackagesConvertToTheEnginesList()
    {
        Assert.Equal("ntlm,kerberos", SspiSettings.ToAuthPackageList(SspiSettings.AuthPackage.NTLM_KERBEROS));
        Assert.Equal(string.Empty, SspiSettings.ToAuthPackageList(SspiSettings.AuthPackage.None));

        var packages = SspiSettings.FromAuthPackageList(" Kerberos,pku2u,ntlm ", out var unknown);
        Assert.Equal(SspiSettings.AuthPackage.NTLM_KERBEROS, packages);
        Assert.Equal(new[] { "pku2u" }, unknown);
    }

    [Fact]
    public void ErrorCodesAreNamedByTheirClass()
    {
        var authentication = new RdpError(0x00020009, null);
        Assert.Equal(NativeRdp.ConnectErrors.AUTHENTICATION_FAILED, authentication.ConnectError);
        Assert.Equal("AUTHENTICATION_FAILED (0x00020009)", ErrorInfo.GetErrorInfo(0x00020009));

        Assert.Equal("RPC_INITIATED_DISCONNECT (0x00010001)", ErrorInfo.GetErrorInfo(0x00010001));
        Assert.True(ErrorInfo.FromErrorCode(0x00010001).Is(NativeRdp.InfoErrors.RPC_INITIATED_DISCONNECT));

        Assert.Equal(NativeRdp.ConnectErrors.NONE, new RdpError(0x00010001, null).ConnectError);
        Assert.Equal("0x0002FFFE", ErrorInfo.GetErrorInfo(0x0002FFFE));
    }

    [Fact]
    public void KeyboardLayoutCodesMapToTheirCulture()
    {
        Assert.Equal("en-US", Input.GetKeyboardCulture(0x00010409)?.Name);
        Assert.Equal("fr-FR", Input.GetKeyboardCulture(0x0000040C)?.Name);
    }
}
