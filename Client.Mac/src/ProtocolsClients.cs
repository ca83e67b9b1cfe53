namespace Daldevel.Protocols
{
	/// <summary>
	/// This library's file clients in the forms the macOS file views call: the disconnection as a
	/// CompletionCode (as the terminal controls give it) and a command's result as its transfer
	/// row's completion status.
	/// </summary>
	internal static class ProtocolsClients
	{
		extension(IDaldevelProtocolsClient client)
		{
			/// <summary>SUCCESS for a clean disconnection, the failure's code, else FAIL.</summary>
			public CompletionCode DisconnectionReason => TerminalControls.ReasonOf(client switch
			{
				SftpClient sftp => sftp.DisconnectionCause,
				FtpClient ftp => ftp.DisconnectionCause,
				WebDavClient webDav => webDav.DisconnectionCause,
				ScpClient scp => scp.DisconnectionCause,
				_ => null
			});
		}

		extension(CompletionCode code)
		{
			public Client.TransferView.Transfer.CompletionStatus ToCompletionStatus() => code switch
			{
				CompletionCode.SUCCESS => Client.TransferView.Transfer.CompletionStatus.Success,
				CompletionCode.FAIL_ABORTED or CompletionCode.FTP_FAIL_ABORTED => Client.TransferView.Transfer.CompletionStatus.Aborted,
				_ => Client.TransferView.Transfer.CompletionStatus.Failure
			};
		}
	}
}
