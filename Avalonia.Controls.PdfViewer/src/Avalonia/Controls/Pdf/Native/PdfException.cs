/*
 * Defines the exceptions used for PDF failures. PdfException is the base and can carry an inner
 * exception. Four sealed subtypes, each taking only a message, let callers catch format, password,
 * security and page errors separately or all together.
 */
using System;

namespace Avalonia.Controls.Pdf.Native;

public class PdfException : Exception
{
	public PdfException(string message)
		: base(message)
	{
	}

	public PdfException(string message, Exception inner)
		: base(message, inner)
	{
	}
}
public sealed class PdfFormatException : PdfException
{
	public PdfFormatException(string message)
		: base(message)
	{
	}
}
public sealed class PdfPasswordException : PdfException
{
	public PdfPasswordException(string message)
		: base(message)
	{
	}
}
public sealed class PdfSecurityException : PdfException
{
	public PdfSecurityException(string message)
		: base(message)
	{
	}
}
public sealed class PdfPageException : PdfException
{
	public PdfPageException(string message)
		: base(message)
	{
	}
}
