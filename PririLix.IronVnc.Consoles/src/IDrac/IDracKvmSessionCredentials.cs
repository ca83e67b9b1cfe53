namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>The temporary user the iDRAC issues for one KVM session.</summary>
internal sealed record IDracKvmSessionCredentials(string TemporaryUsername, string TemporaryPassword);
