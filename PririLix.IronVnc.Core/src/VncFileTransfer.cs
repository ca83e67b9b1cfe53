using System.Text.Json.Serialization;

namespace PririLix.IronVnc.Core;

/// <summary>UVNC ServerFileUpload/ServerFileDownload direction.</summary>
public enum VncFileTransferDirection { Download, Upload }

/// <summary>UVNC ServerFileCmd command id.</summary>
public enum VncFileTransferCommand { CreateDirectory, DeleteFile, RenameItem }
