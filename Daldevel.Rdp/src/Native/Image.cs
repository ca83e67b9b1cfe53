/*
 * Wraps a native image object held through a single handle: it loads an image from a file or an
 * encoded buffer and writes it out in a chosen format. TryCreate allocates the native object for
 * both load methods, which then fill it and dispose it again if reading fails. The dimension and
 * format properties read 32-bit fields directly from the native struct, at offsets computed from
 * the WImage mirror. Dispose frees the native object and zeroes the handle; property reads,
 * TryWrite and Equal then treat the image as empty.
 */
using System.Runtime.InteropServices;

namespace Daldevel.Rdp.Native;

public class Image : IDisposable
{
	/// <summary>
	/// Native image pointer; IntPtr.Zero means nothing is held, either after default construction
	/// or after Dispose.
	/// </summary>
	private IntPtr handle;
	/// <summary>
	/// Passed to winpr_image_free as its free-buffer flag, so it decides whether Dispose also
	/// releases the pixel data.
	/// </summary>
	private bool owner;

	/// <summary>
	/// Each value is a distinct bit, so values can be combined before Equal casts them to uint;
	/// IgnoreDepth | IgnoreAlpha is 3.
	/// </summary>
	public enum ImageComparisonFlags : uint
	{
		NoFlags = Ffi.WINPR_IMAGE_CMP_NO_FLAGS,
		IgnoreDepth = Ffi.WINPR_IMAGE_CMP_IGNORE_DEPTH,
		IgnoreAlpha = Ffi.WINPR_IMAGE_CMP_IGNORE_ALPHA,
		Fuzzy = Ffi.WINPR_IMAGE_CMP_FUZZY
	}

	public enum ImageFormat : uint
	{
		Bitmap = Ffi.WINPR_IMAGE_BITMAP,
		Png = Ffi.WINPR_IMAGE_PNG,
		Jpeg = Ffi.WINPR_IMAGE_JPEG,
		WebP = Ffi.WINPR_IMAGE_WEBP
	}

	public uint Width
	{
		get
		{
			return GetValue(nameof(Ffi.WImage.Width));
		}
	}

	public uint Height
	{
		get
		{
			return GetValue(nameof(Ffi.WImage.Height));
		}
	}

	public uint BitsPerPixel
	{
		get
		{
			return GetValue(nameof(Ffi.WImage.BitsPerPixel));
		}
	}

	public uint BytesPerPixel
	{
		get
		{
			return GetValue(nameof(Ffi.WImage.BytesPerPixel));
		}
	}

	public uint Scanline
	{
		get
		{
			return GetValue(nameof(Ffi.WImage.Scanline));
		}
	}

	public ImageFormat Format
	{
		get
		{
			// Type is a signed int in WImage but is read as uint and cast, so only the four
			// constant values give a named format.
			return (ImageFormat)GetValue(nameof(Ffi.WImage.Type));
		}
	}

	public void Dispose()
	{
		// The zero-handle guard means calls after the first do nothing; clearing the handle after
		// freeing makes later property reads return 0.
		if (handle == IntPtr.Zero)
			return;

		Ffi.winpr_image_free(handle, owner);
		handle = IntPtr.Zero;
	}

	public static bool Equal(Image left, Image right, ImageComparisonFlags flags = ImageComparisonFlags.NoFlags)
	{
		// Two images without handles compare equal, an image without a handle never equals one
		// with a handle, and only two live handles reach the native comparison.
		if (left.handle == IntPtr.Zero && right.handle == IntPtr.Zero)
			return true;

		if (left.handle == IntPtr.Zero || right.handle == IntPtr.Zero)
			return false;

		return Ffi.winpr_image_equal(left.handle, right.handle, (uint)flags);
	}

	public static string FormatExtension(ImageFormat format)
	{
		// The returned native C string is converted through FromCString; this method does not free
		// the pointer.
		IntPtr result = Ffi.winpr_image_format_extension((uint)format);

		return result.FromCString();
	}

	public static string FormatMime(ImageFormat format)
	{
		IntPtr result = Ffi.winpr_image_format_mime((uint)format);

		return result.FromCString();
	}

	public static bool FormatSupported(ImageFormat format)
	{
		return Ffi.winpr_image_format_is_supported((uint)format);
	}

	public ImageBuffer ToBuffer(ImageFormat format)
	{
		// The native writer reports the encoded length through its out parameter, and the pointer
		// and length go together into the ImageBuffer.
		return new ImageBuffer(Ffi.winpr_image_write_buffer(handle, (uint)format, out nuint length), length, true);
	}

	public override string ToString()
	{
		return $"{Format} - {Width}x{Height} - {BitsPerPixel}bpp {BytesPerPixel}Bpp {Scanline}Sli";
	}

	public bool TryWrite(string filename)
	{
		// Uses the image's current format, read from the native struct at the time of the call.
		return TryWrite(filename, Format);
	}

	public bool TryWrite(string filename, ImageFormat format)
	{
		if (handle == IntPtr.Zero)
		{
			return false;
		}

		// The marshaled filename stays alive until the method returns, after the native write has
		// finished with it; a native result above 0 counts as success.
		using var marshaledFilename = new CString(filename);
		return Ffi.winpr_image_write_ex(handle, (uint)format, (IntPtr)marshaledFilename) > 0;
	}

	public static bool TryFromBuffer(ImageBuffer buffer, out Image? image)
	{
		if (!TryCreate(out image))
		{
			return false;
		}

		// The native reader allocates its own pixel data, so Dispose frees it together with the
		// image struct.
		image!.owner = true; /* the decoded pixel data is owned by this image, not by the caller's buffer */
		if (Ffi.winpr_image_read_buffer(image.handle, buffer.Handle, buffer.Length) > 0)
		{
			return true;
		}

		// On a failed decode the image built so far is freed and the out value set to null, so
		// callers get an image only with a true result.
		image.Dispose();
		image = null;
		return false;
	}

	public static bool TryLoad(string filename, out Image? image)
	{
		if (!TryCreate(out image))
		{
			return false;
		}

		using var marshaledFilename = new CString(filename);
		// Same shape as TryFromBuffer, reading from a file path instead of a memory buffer.
		if (Ffi.winpr_image_read(image!.handle, (IntPtr)marshaledFilename) > 0)
		{
			return true;
		}

		image.Dispose();
		image = null;
		return false;
	}

	private uint GetValue(string member)
	{
		if (handle == IntPtr.Zero)
			return 0;

		// Reads 4 bytes at the field's marshaled offset; in a 64-bit process Width is at 4, Data
		// is padded out to 16 and Scanline lands at 24, so a disposed image reports 0x0.
		return (uint)Marshal.ReadInt32(handle /* dereference pointer */, (int)Marshal.OffsetOf(typeof(Ffi.WImage), member));
	}

	private static bool TryCreate(out Image? image)
	{
		// A zero pointer from the native allocator gives false and a null image; otherwise the new
		// wrapper holds the allocation with owner set.
		var ptr = Ffi.winpr_image_new();
		if (ptr == IntPtr.Zero)
		{
			image = null;
			return false;
		}

		image = new()
		{
			handle = ptr,
			owner = true
		};

		return true;
	}

	/// <summary>
	/// Imports cdecl entry points from DaldevelRdp with a csharp_ prefix; each trailing comment
	/// gives the native signature being mirrored, and BOOL values cross as one byte through
	/// NativeBoolean.
	/// </summary>
	private static class Ffi
	{
		/// <summary>
		/// These are the numeric format codes passed as uint to the native calls; ImageFormat takes
		/// its values from them.
		/// </summary>
		internal const uint WINPR_IMAGE_BITMAP = 0;
		internal const uint WINPR_IMAGE_PNG = 1;
		internal const uint WINPR_IMAGE_JPEG = 2;
		internal const uint WINPR_IMAGE_WEBP = 3;

		internal const uint WINPR_IMAGE_CMP_NO_FLAGS = 0;
		internal const uint WINPR_IMAGE_CMP_IGNORE_DEPTH = 1;
		internal const uint WINPR_IMAGE_CMP_IGNORE_ALPHA = 2;
		internal const uint WINPR_IMAGE_CMP_FUZZY = 4;

		/* csharp wrappers for easier user-defined to CString marshaling */

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_format_extension", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI const char* winpr_image_format_extension(UINT32 format)
		internal static extern IntPtr winpr_image_format_extension(uint format);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_format_is_supported", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI BOOL winpr_image_format_is_supported(UINT32 format)
		[return: MarshalAs(NativeBoolean.BooleanType)]
		internal static extern bool winpr_image_format_is_supported(uint format);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_format_mime", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI const char* winpr_image_format_mime(UINT32 format)
		internal static extern IntPtr winpr_image_format_mime(uint format);

		/* csharp wrappers for base proc() */

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_bitmap_write", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI int winpr_bitmap_write(const char* filename, BYTE* data, size_t width, size_t height, size_t bpp)
		internal static extern int winpr_bitmap_write(IntPtr filename, IntPtr data, nuint width, nuint height, nuint bpp);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_bitmap_write_ex", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI int winpr_bitmap_write_ex(const char* filename, const BYTE* data, size_t stride, size_t width, size_t height, size_t bpp)
		internal static extern int winpr_bitmap_write_ex(IntPtr filename, IntPtr data, nuint stride, nuint width, nuint height, nuint bpp);

		/// <summary>
		/// Field order must stay as declared, because Marshal.OffsetOf over this struct gives the
		/// offsets that GetValue reads.
		/// </summary>
		internal struct WImage
		{
			internal int Type;
			internal uint Width;
			internal uint Height;
			internal IntPtr Data;
			internal uint Scanline;
			internal uint BitsPerPixel;
			internal uint BytesPerPixel;
		}

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_bitmap_construct_header", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI BYTE* winpr_bitmap_construct_header(size_t width, size_t height, size_t bpp)
		internal static extern IntPtr winpr_bitmap_construct_header(nuint width, nuint height, nuint bpp);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_write", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI int winpr_image_write(wImage* image, const char* filename)
		internal static extern int winpr_image_write(IntPtr image, IntPtr filename);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_write_ex", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI int winpr_image_write_ex(wImage* image, UINT32 format, const char* filename)
		internal static extern int winpr_image_write_ex(IntPtr image, uint format, IntPtr filename);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_read", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI int winpr_image_read(wImage* image, const char* filename)
		internal static extern int winpr_image_read(IntPtr image, IntPtr filename);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_write_buffer", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI BYTE* winpr_image_write_buffer(wImage* image, UINT32 format, size_t* size)
		internal static extern IntPtr winpr_image_write_buffer(IntPtr image, uint format, out nuint size);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_read_buffer", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI int winpr_image_read_buffer(wImage* image, const BYTE* buffer, size_t size)
		internal static extern int winpr_image_read_buffer(IntPtr image, IntPtr buffer, nuint size);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_free", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI void winpr_image_free(wImage* image, BOOL bFreeBuffer)
		internal static extern void winpr_image_free(IntPtr image, [MarshalAs(NativeBoolean.BooleanType)] bool freeBuffer);

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_new", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI wImage* winpr_image_new()
		internal static extern IntPtr winpr_image_new();

		[DllImport("DaldevelRdp", EntryPoint = "csharp_winpr_image_equal", CallingConvention = CallingConvention.Cdecl)] // WINPR_ABI BOOL winpr_image_equal(wImage* image_a, wImage* image_b, UINT32 flags)
		[return: MarshalAs(NativeBoolean.BooleanType)]
		internal static extern bool winpr_image_equal(IntPtr imageA, IntPtr imageB, uint flags);
	}
}
