using Client.Tests;
using Microsoft.AspNetCore.Builder;

namespace Client.Linux.Tests;

/// <summary>
/// stubs/HubServer as a run sets it for the program: the sign-in service (its production and staging addresses), the
/// online drive and the personal Hub all at one address on 127.0.0.1, set in the environment variables the program reads
/// (RDM_SIGN_IN_URL, RDM_SIGN_IN_STAGING_URL, RDM_ONLINE_DRIVE_URL, RDM_HUB_PERSONAL_URL) before it starts (the program
/// reads the sign-in service's endpoints once a run); each test that
/// signs in starts its own server there, for its own account, and signs in at a stand-in browser.
/// </summary>
public partial class StartTests
{
    static readonly string hubServerUrl = SetHubServerAddresses();

    // The sign-in service's signing key, the same for the run (the program keeps the key set it first reads).
    static readonly string signingKey = Convert.ToBase64String(System.Security.Cryptography.RSA.Create(2048).ExportPkcs8PrivateKey());
    static WebApplication hubServer;

    static string SetHubServerAddresses()
    {
        var url = $"http://127.0.0.1:{Peers.FreePort()}";
        foreach (var name in new[] { "RDM_SIGN_IN_URL", "RDM_SIGN_IN_STAGING_URL", "RDM_ONLINE_DRIVE_URL", "RDM_HUB_PERSONAL_URL" })
        {
            Environment.SetEnvironmentVariable(name, url);
        }

        return url;
    }

    /// <summary>
    /// The stand-in, started at the address the program is given (in place of the one an earlier test started there), for
    /// the account named (its password "hub password").
    /// </summary>
    static WebApplication StartHubServer(string user, params string[] settings)
    {
        hubServer?.DisposeAsync().AsTask().Wait();
        hubServer = HubServer.Create(["--urls", hubServerUrl, "--signing-key", signingKey, "--user", user, "--password", "hub password", "--version", "2024.3.0.0",
            "--Logging:LogLevel:Default=Warning", .. settings]);
        hubServer.StartAsync().GetAwaiter().GetResult();
        return hubServer;
    }

    /// <summary>Puts a stand-in xdg-open first on PATH, which keeps the address the program opens in the file returned.</summary>
    static string StandInBrowser()
    {
        var browser = Directory.CreateTempSubdirectory("browser").FullName;
        var opened = Path.Combine(browser, "opened");
        File.WriteAllText(Path.Combine(browser, "xdg-open"), $"#!/bin/sh\necho \"$1\" > '{opened}'\n");
        File.SetUnixFileMode(Path.Combine(browser, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
        Environment.SetEnvironmentVariable("PATH", browser + ":" + Environment.GetEnvironmentVariable("PATH"));
        return opened;
    }

    /// <summary>The user signs in at the address the program opened in the stand-in browser, which then leaves PATH.</summary>
    static void SignInAtBrowser(string opened, string user)
    {
        Assert.True(SpinWait.SpinUntil(() => File.Exists(opened) && File.ReadAllText(opened).Contains('\n'), TimeSpan.FromSeconds(30)));
        Environment.SetEnvironmentVariable("PATH", Environment.GetEnvironmentVariable("PATH").Replace(Path.GetDirectoryName(opened) + ":", ""));
        using var http = new HttpClient();
        var signIn = http.PostAsync(File.ReadAllText(opened).Trim(), new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = user, ["password"] = "hub password" })).Result;
        Assert.True(signIn.IsSuccessStatusCode);
    }
}
