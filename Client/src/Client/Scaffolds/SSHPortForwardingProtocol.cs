namespace Client.Scaffolds
{
	/// <summary>
	/// The transport of one iTerm port forwarding, as its configuration string gives it ('4' is TCP).
	/// </summary>
	public enum SSHPortForwardingProtocol
	{
		TCP,
		UDP
	}
}
