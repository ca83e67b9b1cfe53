// Stand-in for macOS's OpenGL binding (the GL entry points the OpenGL renderer views call) and for the
// OpenTK.Mathematics Matrix4 one view names. There is no GL context here: the GL calls do nothing.
// OpenTK's own math (namespace OpenTK: Matrix4, Vector2) comes from the OpenTK package.

namespace OpenGL
{
	public static class GL
	{
		public static void ActiveTexture(TextureUnit texture) { }
		public static void Begin(BeginMode mode) { }
		public static void End() { }
		public static void BindTexture(TextureTarget target, int texture) { }
		public static void Clear(ClearBufferMask mask) { }
		public static void ClearColor(float red, float green, float blue, float alpha) { }
		public static void Color4(float red, float green, float blue, float alpha) { }
		public static void DeleteTexture(int texture) { }
		public static void Enable(EnableCap cap) { }
		public static void Flush() { }
		public static int GenTexture() => 0;
		public static void GenTextures(int n, out int textures) { textures = 0; }
		public static void LoadIdentity() { }
		public static void LoadMatrix(ref OpenTK.Matrix4 mat) { }
		public static void MatrixMode(MatrixMode mode) { }
		public static void PixelStore(PixelStoreParameter pname, int param) { }
		public static void TexCoord2(float s, float t) { }
		public static void TexImage2D(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels) { }
		public static void TexSubImage2D(TextureTarget target, int level, int xoffset, int yoffset, int width, int height, PixelFormat format, PixelType type, IntPtr pixels) { }
		public static void TexParameter(TextureTarget target, TextureParameterName pname, int param) { }
		public static void Vertex2(float x, float y) { }
		public static void Vertex3(double x, double y, double z) { }
		public static void Viewport(int x, int y, int width, int height) { }
	}

	public enum All { Nearest = 0x2600, Linear = 0x2601, ClampToEdge = 0x812F }
	public enum TextureUnit { Texture0 = 0x84C0 }
	public enum TextureTarget { Texture2D = 0x0DE1 }
	public enum PixelInternalFormat { Rgba = 0x1908 }
	public enum PixelFormat { Bgra = 0x80E1 }
	public enum PixelType { UnsignedByte = 0x1401 }
	public enum TextureParameterName { TextureMagFilter = 0x2800, TextureMinFilter = 0x2801, TextureWrapS = 0x2802, TextureWrapT = 0x2803 }
	public enum MatrixMode { Modelview = 0x1700, Projection = 0x1701 }
	public enum EnableCap { Texture2D = 0x0DE1 }
	[Flags] public enum ClearBufferMask { ColorBufferBit = 0x4000 }
	public enum BeginMode { Quads = 0x0007 }
	public enum PixelStoreParameter { UnpackRowLength = 0x0CF2 }
	public enum TextureMinFilter { Nearest = 0x2600, Linear = 0x2601 }
	public enum TextureMagFilter { Nearest = 0x2600, Linear = 0x2601 }
	public enum TextureWrapMode { ClampToEdge = 0x812F }
}

namespace OpenTK.Mathematics
{
	/// <summary>The newer OpenTK's Matrix4, computed by the OpenTK package's own.</summary>
	public struct Matrix4
	{
		OpenTK.Matrix4 value;
		public static Matrix4 CreateOrthographicOffCenter(float left, float right, float bottom, float top, float depthNear, float depthFar)
			=> new Matrix4 { value = OpenTK.Matrix4.CreateOrthographicOffCenter(left, right, bottom, top, depthNear, depthFar) };
		public static implicit operator OpenTK.Matrix4(Matrix4 m) => m.value;
	}
}
