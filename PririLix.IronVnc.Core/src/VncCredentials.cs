namespace PririLix.IronVnc.Core;

/// <summary>
/// Credentials supplied by <see cref="VncSessionSettings.CredentialsCallback"/>. VNC authentication
/// reads only the password.
/// </summary>
public sealed record VncCredentials(string Username, string Password);
