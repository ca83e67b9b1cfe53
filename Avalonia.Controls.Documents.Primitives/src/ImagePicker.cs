using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;

/// <summary>
/// Opens a file picker and reads the chosen image so it can be inserted into the document.
/// </summary>
internal static class ImagePicker
{
	/// <summary>
	/// The MIME type recorded when the type cannot be determined from the file's name.
	/// </summary>
	public const string DefaultMimeType = "application/octet-stream";

	/// <summary>
	/// Prompts for an image file and returns its contents, or <see langword="null"/> if the user cancels
	/// or picking is not supported on the current platform.
	/// </summary>
	public static async Task<PickedImage?> PickImageAsync(Visual visual, string title)
	{
		var topLevel = TopLevel.GetTopLevel(visual);
		// Returns null when no top level or storage provider is available, for example when the
		// visual isn't attached.
		if (topLevel?.StorageProvider is not { } storageProvider)
			return null;

		var files = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
		{
			Title = title,
			AllowMultiple = false,
			FileTypeFilter = new[] { FilePickerFileTypes.ImageAll },
		});

		// A cancelled dialog gives back an empty list rather than null.
		if (files.Count == 0)
			return null;

		var file = files[0];
		// Copies the whole file into memory; nothing caps its size.
		await using var stream = await file.OpenReadAsync();
		using var buffer = new MemoryStream();
		await stream.CopyToAsync(buffer);

		// A name with no known image extension is recorded as application/octet-stream.
		return new PickedImage(buffer.ToArray(), GetMimeType(file.Name) ?? DefaultMimeType, file.Name);
	}

	/// <summary>
	/// Maps a file name's extension to an image MIME type, e.g. <c>"photo.jpg"</c> is
	/// <c>"image/jpeg"</c>. Returns <see langword="null"/> when the name has no image extension.
	/// </summary>
	public static string? GetMimeType(string name)
	{
		var dot = name.LastIndexOf('.');
		// Covers a name with no dot and one ending in a dot, such as "photo.", which leaves
		// nothing to look up.
		if (dot < 0 || dot == name.Length - 1)
			return null;

		// Matching ignores case, so "PHOTO.JPG" gives "image/jpeg".
		return name.Substring(dot + 1).ToLowerInvariant() switch
		{
			"png" => "image/png",
			"jpg" or "jpeg" => "image/jpeg",
			"gif" => "image/gif",
			"bmp" => "image/bmp",
			"webp" => "image/webp",
			"tif" or "tiff" => "image/tiff",
			_ => null,
		};
	}

	/// <summary>
	/// The contents of a picked file along with the MIME type to record for them.
	/// </summary>
	public readonly record struct PickedImage(byte[] Data, string MimeType, string Name);
}
