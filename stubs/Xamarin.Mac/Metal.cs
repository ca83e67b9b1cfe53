// Stand-in for macOS's Metal and MetalKit frameworks: the types the renderer views name. There is no
// GPU here: MTLDevice.SystemDefault is null and no device exists, so the renderers draw nothing.
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Metal
{
	public interface IMTLDevice : INativeObject, IDisposable
	{
		bool LowPower { get; }
		IMTLCommandQueue CreateCommandQueue();
		IMTLLibrary CreateDefaultLibrary();
		IMTLRenderPipelineState CreateRenderPipelineState(MTLRenderPipelineDescriptor descriptor, out NSError error);
		IMTLBuffer CreateBuffer(nuint length, MTLResourceOptions options);
		IMTLBuffer CreateBuffer<T>(T[] data, MTLResourceOptions options) where T : struct;
		IMTLTexture CreateTexture(MTLTextureDescriptor descriptor);
		IMTLTexture CreateTexture(MTLTextureDescriptor descriptor, IOSurface.IOSurface iosurface, nuint plane);
	}

	public interface IMTLCommandQueue : INativeObject, IDisposable { IMTLCommandBuffer CommandBuffer(); }
	public interface IMTLLibrary : INativeObject, IDisposable { IMTLFunction CreateFunction(string functionName); }
	public interface IMTLFunction : INativeObject, IDisposable { }
	public interface IMTLRenderPipelineState : INativeObject, IDisposable { }
	public interface IMTLBuffer : INativeObject, IDisposable { IntPtr Contents { get; } nuint Length { get; } }
	public interface IMTLDrawable : INativeObject, IDisposable { nuint DrawableId { get; } }
	public interface IMTLCommandEncoder : INativeObject, IDisposable { string Label { get; set; } void EndEncoding(); }

	public interface IMTLTexture : INativeObject, IDisposable
	{
		nuint Width { get; }
		nuint Height { get; }
		nuint MipmapLevelCount { get; }
		void ReplaceRegion(MTLRegion region, nuint level, IntPtr pixelBytes, nuint bytesPerRow);
	}

	public interface IMTLCommandBuffer : INativeObject, IDisposable
	{
		string Label { get; set; }
		IMTLRenderCommandEncoder CreateRenderCommandEncoder(MTLRenderPassDescriptor renderPassDescriptor);
		IMTLBlitCommandEncoder BlitCommandEncoder { get; }
		IMTLBlitCommandEncoder CreateBlitCommandEncoder(MTLBlitPassDescriptor blitPassDescriptor);
		void AddCompletedHandler(Action<IMTLCommandBuffer> block);
		void PresentDrawable(IMTLDrawable drawable);
		void Commit();
		void WaitUntilCompleted();
	}

	public interface IMTLRenderCommandEncoder : IMTLCommandEncoder
	{
		void SetRenderPipelineState(IMTLRenderPipelineState pipelineState);
		void SetVertexBuffer(IMTLBuffer buffer, nuint offset, nuint index);
		void SetFragmentTexture(IMTLTexture texture, nuint index);
		void SetViewport(MTLViewport viewport);
		void DrawPrimitives(MTLPrimitiveType primitiveType, nuint vertexStart, nuint vertexCount);
	}

	public interface IMTLBlitCommandEncoder : IMTLCommandEncoder { void GenerateMipmapsForTexture(IMTLTexture texture); }

	public static class MTLDevice
	{
		public static IMTLDevice SystemDefault => null;
		public static IMTLDevice[] GetAllDevices() => Array.Empty<IMTLDevice>();
	}

	public struct MTLOrigin
	{
		public nint X, Y, Z;
		public MTLOrigin(nint x, nint y, nint z) { X = x; Y = y; Z = z; }
	}

	public struct MTLSize
	{
		public nint Width, Height, Depth;
		public MTLSize(nint width, nint height, nint depth) { Width = width; Height = height; Depth = depth; }
	}

	public struct MTLRegion
	{
		public MTLOrigin Origin;
		public MTLSize Size;
		public MTLRegion(MTLOrigin origin, MTLSize size) { Origin = origin; Size = size; }
	}

	public struct MTLViewport
	{
		public double OriginX, OriginY, Width, Height, ZNear, ZFar;
		public MTLViewport(double originX, double originY, double width, double height, double znear, double zfar)
		{ OriginX = originX; OriginY = originY; Width = width; Height = height; ZNear = znear; ZFar = zfar; }
	}

	public struct MTLClearColor
	{
		public double Red, Green, Blue, Alpha;
		public MTLClearColor(double red, double green, double blue, double alpha) { Red = red; Green = green; Blue = blue; Alpha = alpha; }
	}

	public class MTLTextureDescriptor : NSObject
	{
		public MTLPixelFormat PixelFormat { get; set; }
		public nuint Width { get; set; }
		public nuint Height { get; set; }
		public nuint MipmapLevelCount { get; set; } = 1;
		public MTLTextureUsage Usage { get; set; }
	}

	public class MTLRenderPipelineColorAttachmentDescriptor : NSObject { public MTLPixelFormat PixelFormat { get; set; } }

	public class MTLRenderPipelineColorAttachmentDescriptorArray : NSObject
	{
		readonly Dictionary<nuint, MTLRenderPipelineColorAttachmentDescriptor> items = new();
		public MTLRenderPipelineColorAttachmentDescriptor this[nuint index] { get => items.TryGetValue(index, out var d) ? d : items[index] = new(); set => items[index] = value; }
	}

	public class MTLRenderPipelineDescriptor : NSObject
	{
		public string Label { get; set; }
		public IMTLFunction VertexFunction { get; set; }
		public IMTLFunction FragmentFunction { get; set; }
		public MTLVertexDescriptor VertexDescriptor { get; set; }
		public MTLRenderPipelineColorAttachmentDescriptorArray ColorAttachments { get; } = new();
	}

	public class MTLVertexAttributeDescriptor : NSObject
	{
		public MTLVertexFormat Format { get; set; }
		public nuint Offset { get; set; }
		public nuint BufferIndex { get; set; }
	}

	public class MTLVertexBufferLayoutDescriptor : NSObject
	{
		public nuint Stride { get; set; }
		public MTLVertexStepFunction StepFunction { get; set; }
		public nuint StepRate { get; set; }
	}

	public class MTLVertexAttributeDescriptorArray : NSObject
	{
		readonly Dictionary<nuint, MTLVertexAttributeDescriptor> items = new();
		public MTLVertexAttributeDescriptor this[nuint index] { get => items.TryGetValue(index, out var d) ? d : items[index] = new(); set => items[index] = value; }
	}

	public class MTLVertexBufferLayoutDescriptorArray : NSObject
	{
		readonly Dictionary<nuint, MTLVertexBufferLayoutDescriptor> items = new();
		public MTLVertexBufferLayoutDescriptor this[nuint index] { get => items.TryGetValue(index, out var d) ? d : items[index] = new(); set => items[index] = value; }
	}

	public class MTLVertexDescriptor : NSObject
	{
		public MTLVertexAttributeDescriptorArray Attributes { get; set; } = new();
		public MTLVertexBufferLayoutDescriptorArray Layouts { get; set; } = new();
	}

	public class MTLRenderPassDescriptor : NSObject { }
	public class MTLBlitPassDescriptor : NSObject { }

	public enum MTLPixelFormat : ulong { Invalid = 0, BGRA8Unorm = 80 }
	public enum MTLPrimitiveType : ulong { Point, Line, LineStrip, Triangle, TriangleStrip }
	[Flags] public enum MTLResourceOptions : ulong { CpuCacheModeDefault = 0 }
	public enum MTLVertexFormat : ulong { Invalid = 0, Float2 = 29 }
	public enum MTLVertexStepFunction : ulong { Constant, PerVertex, PerInstance }
	[Flags] public enum MTLTextureUsage : ulong { Unknown = 0, ShaderRead = 1, ShaderWrite = 2, RenderTarget = 4 }
	public enum MTLStorageMode : ulong { Shared, Managed, Private }
}

namespace MetalKit
{
	using Metal;

	public class MTKView : NSView
	{
		public MTKView() { }
		public MTKView(IntPtr handle) : base(handle) { }
		public MTKView(NativeHandle handle) : base(handle) { }
		public MTKView(NSCoder coder) : base(coder) { }
		protected MTKView(NSObjectFlag t) : base(t) { }
		public MTKView(CGRect frameRect, IMTLDevice device) : base(frameRect) { Device = device; }
		public IMTLDevice Device { get; set; }
		public MTLClearColor ClearColor { get; set; }
		public MTLPixelFormat ColorPixelFormat { get; set; }
		public CGSize DrawableSize { get; set; }
		public bool Paused { get; set; }
		public bool EnableSetNeedsDisplay { get; set; }
		public IMTLDrawable CurrentDrawable => null;
		public MTLRenderPassDescriptor CurrentRenderPassDescriptor => null;
		public virtual void Draw() { }
	}
}
