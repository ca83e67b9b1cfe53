/*
 * Base dialog for composing a message with attachments: files, private vault entries and, only in
 * SendSecureMessageWindow, credentials. Files and credentials are collected in the attachments
 * list, and vault entries in the connections view. Each add handler appends to one of these and
 * calls SetControlStates, which refreshes control visibility and the tooltip summary.
 * PrepareAttachments hands both sets to DaldevelSendManager and returns the file to send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Utils;
using Client.Views;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Messages;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;

namespace Client.Windows.DaldevelSend;

public class BaseDaldeVelendWindow : BaseModalDialog
{
#pragma warning disable CS0649, CS0169

	[UI] protected readonly Button butAddAttachment;
	[UI] protected readonly Image pbAttachmentInfo;
	[UI] protected readonly Menu menuAddAttachment;
	[UI] protected readonly MenuItem mnuAddCredential;
	[UI] protected readonly MenuItem mnuAddPrivateEntries;
	[UI] protected readonly MenuItem mnuAddFile;

	protected readonly SecureMessageConnectionsView secureMessageConnectionsView;
	protected List<DataSourceMessageAttachment> attachments = [];

	protected BaseDaldeVelendWindow(ConnectionEngine engine, string filePath = null, [System.Runtime.CompilerServices.CallerFilePath] string path = null) : base(engine, path)
	{
		menuAddAttachment.Translate();

		// The credential item is wired only for SendSecureMessageWindow; in other windows it is
		// destroyed so it never appears in the menu.
		if (this is SendSecureMessageWindow)
		{
			mnuAddCredential.Activated += OnAddCredentials;
		}
		else
		{
			mnuAddCredential.Destroy();
		}

		mnuAddPrivateEntries.Activated += OnAddPrivateEntries;
		mnuAddFile.Activated += OnAddFile;
		butAddAttachment.Clicked += OnAddAttachment;

		// This must come before SetSelectedFileAttachment and SetControlStates, since both read
		// the view's Connections.
		secureMessageConnectionsView = new SecureMessageConnectionsView(Engine);

		if (!string.IsNullOrEmpty(filePath))
		{
			SetSelectedFileAttachment(filePath);
		}

		SetControlStates();
	}

	protected List<Connection> Connections
	{
		get
		{
			return this.secureMessageConnectionsView.Connections;
		}
	}

	/// <summary>
	/// A missing path is ignored silently, and a file rejected by the manager's size check shows
	/// the manager's message. Size holds the byte count as text, so 2048 bytes becomes "2048".
	/// </summary>
	protected void SetSelectedFileAttachment(string filePath)
	{
		if (!File.Exists(filePath))
		{
			return;
		}

		var data = File.ReadAllBytes(filePath);
		
		if (!DaldevelSendManager.ValidateFileSizeForSend(FileManager.GetFileSizeInMB(data.Length), out var message))
		{
			UIManager.ShowErrorMessage(message);
			return;
		}
		
		var attachment = new DataSourceMessageAttachment
		{
			Type = SecureAttachmentType.File,
			Id = Guid.NewGuid(),
			Name = System.IO.Path.GetFileName(filePath),
			Data = data,
			Size = data.Length.ToString()
		};
		
		this.attachments.Add(attachment);
		SetControlStates();
	}
	

	/// <summary>
	/// The manager fills the outputs by reference. If it returns bytes without an open stream, the
	/// bytes are written to the path it created and reopened for reading, and the caller receives
	/// that stream. fileBytes starts as an empty array, not null.
	/// </summary>
	protected void PrepareAttachments(out string fileName, out FileStream fileStream, out byte[] fileBytes)
	{
		string createdFilePath = null;
		MemoryStream attachmentJson = null;
		fileName = null;
		fileStream = null;
		fileBytes = [];

		DaldevelSendManager.PrepareAttachments(this.Engine, this.Connections, this.attachments, ref createdFilePath, ref fileStream, ref attachmentJson, ref fileBytes, ref fileName);

		if (fileBytes?.Length > 0 && fileStream == null)
		{
			File.WriteAllBytes(createdFilePath, fileBytes);
			fileStream = File.OpenRead(createdFilePath);
		}
	}

	protected void SetControlStates()
	{
		this.mnuAddPrivateEntries.Sensitive = this.Engine.Context.IsUserVaultSupported;
		this.butAddAttachment.Visible = ConnectionManager.DataSource.Message.IsSupportedAttachments;
		// The info icon appears only when there is at least one file, credential or vault entry.
		this.pbAttachmentInfo.Visible = this.attachments.Count > 0 || this.secureMessageConnectionsView.Connections.Count > 0;

		var attachmentList = new System.Text.StringBuilder();

		foreach (var attachment in this.attachments)
		{
			attachmentList.AppendLine(FileManager.GetFileName(attachment.Name));
		}

		foreach (var connection in this.secureMessageConnectionsView.Connections)
		{
			attachmentList.AppendLine(connection.Name);
		}

		// Attachment names come first, then entry names, one per line. For example, one file
		// "a.txt" and one entry "Srv" give a count of 2 followed by those two names.
		var attachmentCount = this.attachments.Count + this.secureMessageConnectionsView.Connections.Count;
		
		this.pbAttachmentInfo.TooltipText = $"{UIResources.gbAttachmentCountLabel}: {attachmentCount}\n{attachmentList}";
	}

	protected void OnAddAttachment(object sender, EventArgs args)
	{
		this.menuAddAttachment.Popup();
	}

	protected void OnAddPrivateEntries(object sender, EventArgs args)
	{
		var userEngine = this.Engine.UserEngine;
		// Only user vault entries whose credential type is not InternalCredential are offered; a
		// cancelled selection returns null and nothing is added.
		var connectionList = userEngine.Connections.Where(connection => connection.Credentials.CredentialType != Daldevel.RemoteDesktopManager.CredentialResolverConnectionType.InternalCredential).ToArray();
		var connection = UIManager.ShowSelectEntry(userEngine, connectionList);

		if (connection is null)
		{
			return;
		}

		this.secureMessageConnectionsView.AddConnection(connection);
		this.SetControlStates();
	}

	protected void OnAddCredentials(object sender, EventArgs args)
	{
		// The using declaration disposes the dialog when the method returns, after its Title,
		// Username and Password have been copied.
		using var secureMessagePasswordWindow = new SecureMessagePasswordAttachmentWindow();
		var result = secureMessagePasswordWindow.Run();

		if ((ResponseType)result != ResponseType.Ok)
		{
			return;
		}

		var attachment = new DataSourceMessageAttachment
		{
			Type = SecureAttachmentType.Credential,
			Id = Guid.NewGuid(),
			Name = secureMessagePasswordWindow.Title,
			Username = secureMessagePasswordWindow.Username,
			Password = secureMessagePasswordWindow.Password
		};

		this.attachments.Add(attachment);
		this.SetControlStates();
	}

	protected void OnAddFile(object sender, EventArgs args)
	{
		// Only the first selected file is used, and the picker opens in the user's Documents
		// folder.
		UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, files =>
		{
			if (files.Length == 0)
			{
				return;
			}

			var filePath = files[0];

			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			// The whole file is read before its size is checked.
			var data = File.ReadAllBytes(filePath);
			
			var fileSizeInMB = FileManager.GetFileSizeInMB(data.Length);
			
			// This handler applies a fixed 25 MB limit itself, whereas SetSelectedFileAttachment
			// asks DaldevelSendManager to validate the size.
			if (fileSizeInMB > 25)
			{
				UIManager.ShowErrorMessage(string.Format(MsgResources.MaximumFileSize, "25 MB"));
				return;
			}

			var attachment = new DataSourceMessageAttachment
			{
				Data = data,
				Type = SecureAttachmentType.File,
				Name = FileManager.GetFileName(filePath),
				Id = Guid.NewGuid(),
				Size = data.Length.ToString()
			};

			this.attachments.Add(attachment);
			this.SetControlStates();
		}, path: Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), false);
	}
}
