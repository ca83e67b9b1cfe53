/*
 * Turns the native library's last error code into a .NET exception. GetLastError reads the code
 * and casts it through uint to CommandId. ThrowIfError does nothing for zero and otherwise throws
 * whatever CreateException builds. Unknown codes become a generic PdfException that includes the
 * code.
 */
using Avalonia.Controls.Pdf.Native;

internal static class PdfErrorMapper
{
	public static CommandId GetLastError()
	{
		return (CommandId)(uint)NativeApi.GetLastError().Value;
	}

	public static void ThrowLastError()
	{
		ThrowIfError(GetLastError());
	}

	public static void ThrowIfError(CommandId error)
	{
		if (error != 0)
		{
			throw CreateException(error);
		}
	}

	public static System.Exception CreateException(CommandId error)
	{
		// Unset is the one case that throws InvalidOperationException here instead of returning an
		// exception. Every other known code returns a PdfException subtype or
		// FileNotFoundException.
		return error switch
		{
			CommandId.Unset => throw new System.InvalidOperationException("No error to report."), 
			CommandId.Open => new PdfException("An unknown PDFium error occurred."), 
			CommandId.Read => new System.IO.FileNotFoundException("The PDF file was not found."), 
			CommandId.Write => new PdfFormatException("The file is not a valid PDF document."), 
			CommandId.Seek => new PdfPasswordException("A password is required to open this document."), 
			CommandId.Flush => new PdfSecurityException("The document uses an unsupported security handler."), 
			CommandId.Close => new PdfPageException("The requested page was not found."), 
			CommandId.Reset => new PdfException("Failed to load XFA content."), 
			_ => new PdfException($"PDFium error: {error}"), 
		};
	}
}
