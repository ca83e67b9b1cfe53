namespace PririLix.ILo;

/// <summary>A logged-in ILO account.</summary>
public sealed record ILoPeerInfo(string User, string Address);
