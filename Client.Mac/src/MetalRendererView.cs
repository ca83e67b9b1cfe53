/*
 * Draws a remote screen image, kept in a shared BGRA memory buffer, as a textured quad in a Metal
 * view. Only the parameterless constructor runs setup, and in a fixed order: InitializeMetal
 * creates the queue and library, PrepareShader takes the two shader functions from that library,
 * and PrepareBuffers builds the vertex data and the pipeline from those functions. Initialize
 * takes over a memory buffer and builds a texture of that size. RegionUpdated merges changed
 * rectangles under a lock. Each Draw takes that rectangle, copies only those pixels into the
 * texture while holding the buffer's own lock, and draws six vertices.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using CoreGraphics;
using Daldevel.RemoteConnections;
using Daldevel.Wayk.Native.macOS;
using Foundation;
using Metal;
using MetalKit;
using OpenTK;

namespace Daldevel.RemoteDesktopManager
{
	// Simple textured quad vertex structure
	public struct MetalVertex
	{
		/// <summary>
		/// Two Vector2 fields make 8 bytes each, 16 in all, which matches the offset of 8 and the
		/// stride of 16 in the vertex descriptor.
		/// </summary>
		public Vector2 Position;
		public Vector2 TexCoord;

		public MetalVertex(Vector2 position, Vector2 texCoord)
		{
			Position = position;
			TexCoord = texCoord;
		}

		public MetalVertex(float x, float y, float tx, float ty)
			: this(new Vector2(x, y), new Vector2(tx, ty))
		{
		}

		/// <summary>
		/// Uses the same pair as position and texture coordinate, so a corner of the unit square
		/// samples the matching corner of the texture.
		/// </summary>
		public MetalVertex(float x, float y)
			: this(x, y, x, y)
		{
		}
	}
}
namespace Daldevel.RemoteDesktopManager
{
	public class MetalRendererView : MTKView, IRendererView
	{
		#region Constructors

		public MetalRendererView() : base(new CGRect(0f, 0f, 800, 600), MTLDevice.SystemDefault)
		{
			InitializeMetal();
			PrepareShader();
			PrepareBuffers();
		}
		public MetalRendererView(NSCoder coder) : base(coder) { }
		public MetalRendererView(CGRect frameRect, IMTLDevice device) : base(frameRect, device) { }
		protected internal MetalRendererView(IntPtr handle) : base(handle) { }
		protected MetalRendererView(NSObjectFlag t) : base(t) { }
		#endregion
		/// <summary>
		/// Two triangles cover the square from (0,0) to (1,1). With the projection from
		/// UpdateFrameUniforms, y = 0 is the top, so texture row 0, the first row of the memory
		/// buffer, is drawn at the top.
		/// </summary>
		static MetalVertex[] _quadVertices = new MetalVertex[]
		{
			// Positions, texture coordinates
			new MetalVertex(0f, 0f), new MetalVertex(1f, 0f), new MetalVertex(1f, 1f),
			new MetalVertex(0f, 0f), new MetalVertex(1f, 1f), new MetalVertex(0f, 1f),
		};

		#region Fields
		IMTLCommandQueue _commandQueue = null;
		IMTLLibrary _defaultLibrary = null;
		IMTLFunction _fragmentProgram = null;
		/// <summary>
		/// Null until Initialize gets a positive size; Draw does nothing while it is null.
		/// </summary>
		IMTLTexture _texture = null;
		IMTLRenderPipelineState _pipelineState = null;
		Matrix4 _projection;
		/// <summary>
		/// Guards only _updateRect, which RegionUpdated writes and Draw reads and clears.
		/// </summary>
		readonly object _updateLock = new object();
		IMTLBuffer _uniformBuffer = null;
		/// <summary>
		/// Empty means no pixels have changed since the last upload.
		/// </summary>
		CGRect _updateRect = CGRect.Empty;
		IMTLBuffer _quadVertexBuffer = null;
		IMTLFunction _quadVertexFunction = null;
		#endregion

		#region Properties


		public IMemoryBuffer MemoryBuffer { get; private set; }

		#endregion

		#region Draw

		public override void Draw()
		{
			base.Draw();
			if (this.Window == null)
				return;

			if (_texture == null)
				return;

			CGRect updateRect;
			// Reading and clearing together means rectangles reported during the upload wait for
			// the next frame instead of being lost.
			lock (_updateLock)
			{
				updateRect = _updateRect;
				_updateRect = CGRect.Empty;
			}

			// With nothing changed, no command buffer is encoded for this frame.
			if (updateRect.IsEmpty == true)
				return;

			UpdateFrameUniforms();

			// Row stride is the texture width times 4 bytes, and the start offset is (Y × width +
			// X) × 4. For width 800 and a rectangle at X 10, Y 2, that gives an offset of 6440
			// bytes and a stride of 3200.
			lock (MemoryBuffer.Lock)
			{
				// Copy only updated region
				_texture.ReplaceRegion(new MTLRegion(new MTLOrigin((nint)updateRect.X, (nint)updateRect.Y, 0), new MTLSize((nint)updateRect.Width, (nint)updateRect.Height, 1)), 0, MemoryBuffer.Handle + (int)(updateRect.Y * _texture.Width + updateRect.X) * 4, _texture.Width * 4);
			}

			IMTLCommandBuffer commandBuffer = _commandQueue.CommandBuffer();
			if (commandBuffer == null) return;
			commandBuffer.Label = "AppCommand";

			// Create a render command encoder so we can render into something
			MTLRenderPassDescriptor renderPassDescriptor = CurrentRenderPassDescriptor;

			// create command encoder
			if (renderPassDescriptor != null)
			{
				// The viewport is in pixels, so bounds in points are multiplied by the backing
				// scale. At scale 2, an 800 × 600 view gives a 1600 × 1200 viewport.
				nfloat scale = 1f;

				if (this.Window != null)
				{
					if (this.Window.Screen != null)
					{
						scale = this.Window.Screen.BackingScaleFactor;
					}
				}
				IMTLRenderCommandEncoder renderEncoder = commandBuffer.CreateRenderCommandEncoder(renderPassDescriptor);

				if (renderEncoder == null) return;

				renderEncoder.Label = "MyRenderEncoder";

				// Set the region of the drawable to draw into
				renderEncoder.SetViewport(new MTLViewport(0, 0, (Bounds.Width * scale), (Bounds.Height * scale), -1.0, 1.0));

				renderEncoder.SetRenderPipelineState(_pipelineState);

				// Index 0 is the vertex layout's buffer in the vertex descriptor; the uniforms go
				// to index 1 for the vertex function.
				renderEncoder.SetVertexBuffer(_quadVertexBuffer, 0, 0);
				renderEncoder.SetVertexBuffer(_uniformBuffer, 0, 1);
				
				renderEncoder.SetFragmentTexture(_texture, 0);
				renderEncoder.DrawPrimitives(MTLPrimitiveType.Triangle, 0, (nuint)_quadVertices.Length);
				renderEncoder.EndEncoding();

				if (CurrentDrawable != null)
					commandBuffer.PresentDrawable(CurrentDrawable);
			}

			commandBuffer.Commit();
		}
		#endregion

		#region Graphics
		void InitializeMetal()
		{
			_commandQueue = Device.CreateCommandQueue();
			_defaultLibrary = Device.CreateDefaultLibrary();		// Default library contains .metal files in current bundle
			ClearColor = new MTLClearColor(1, 0, 1, 1);
		}

		void PrepareShader()
		{
			// Both names must exist in the bundle's default Metal library.
			_fragmentProgram = _defaultLibrary.CreateFunction("ps_main");
			_quadVertexFunction = _defaultLibrary.CreateFunction("quad_vertex");
		}

		void PrepareBuffers()
		{
			_quadVertexBuffer = Device.CreateBuffer(_quadVertices, (MTLResourceOptions)0);
			// Room for one FrameUniforms, written in place by UpdateFrameUniforms.
			_uniformBuffer = Device.CreateBuffer((nuint)Marshal.SizeOf<FrameUniforms>(), (MTLResourceOptions)0);

			var vertexDescriptor = new MTLVertexDescriptor();

			// Attribute 0 (position) and attribute 1 (texture coordinate) are each two floats from
			// buffer 0, interleaved per vertex.
			vertexDescriptor.Attributes[0].Format = MTLVertexFormat.Float2;
			vertexDescriptor.Attributes[0].Offset = 0;
			vertexDescriptor.Attributes[0].BufferIndex = 0;

			vertexDescriptor.Attributes[1].Format = MTLVertexFormat.Float2;
			vertexDescriptor.Attributes[1].Offset = 8;
			vertexDescriptor.Attributes[1].BufferIndex = 0;

			vertexDescriptor.Layouts[0].StepRate = 1;
			vertexDescriptor.Layouts[0].StepFunction = MTLVertexStepFunction.PerVertex;
			vertexDescriptor.Layouts[0].Stride = 16;
			

			var pipelineStateDescriptor = new MTLRenderPipelineDescriptor()
			{
				Label = "MyPipeline",
				VertexFunction = _quadVertexFunction,
				FragmentFunction = _fragmentProgram,
				VertexDescriptor = vertexDescriptor,
			};
			// Must match the view's drawable format, or the pipeline cannot render into it.
			pipelineStateDescriptor.ColorAttachments[0].PixelFormat = ColorPixelFormat;

			_pipelineState = Device.CreateRenderPipelineState(pipelineStateDescriptor, out var error);
			// Throws from the constructor, so the view is never left without a pipeline.
			if (_pipelineState == null)
				throw new Exception("Failed to create pipeline state: " + error.LocalizedDescription);
		}

		void UpdateFrameUniforms()
		{
			// The projection maps x 0..1 left to right and y 0..1 top to bottom, and is the same
			// on every frame.
			_projection = Matrix4.CreateOrthographicOffCenter(0, 1, 1, 0, -1.0f, 1.0f);

			// The struct is read back first so that any other uniform fields keep their values
			// when only the projection changes.
			var frame = Marshal.PtrToStructure<FrameUniforms>(_uniformBuffer.Contents);
			frame.projection = _projection;
			Marshal.StructureToPtr(frame, _uniformBuffer.Contents, true);
		}
		#endregion
		/// <summary>
		/// The view owns the memory buffer it is given: the previous one is disposed here and the
		/// current one in Dispose.
		/// </summary>
		public void Initialize(IMemoryBuffer memoryBuffer, int newWidth, int newHeight)
		{
			if (MemoryBuffer != null)
			{
				MemoryBuffer.Dispose();
				MemoryBuffer = null;
			}

			MemoryBuffer = memoryBuffer;

			if (_texture != null)
			{
				_texture.Dispose();
				_texture = null;
			}

			// A zero or negative size keeps the new buffer but leaves no texture, so Draw shows
			// nothing.
			if (newWidth < 1 || newHeight < 1)
				return;

			var descriptor = new MTLTextureDescriptor()
			{
				PixelFormat = MTLPixelFormat.BGRA8Unorm,
				Width = (nuint)newWidth,
				Height = (nuint)newHeight,
			};

			_texture = Device.CreateTexture(descriptor);

			// Initial texture data
			lock (memoryBuffer.Lock)
			{
				// The first upload copies the whole frame with rows of newWidth × 4 bytes; later
				// frames copy only changed regions.
				_texture.ReplaceRegion(new MTLRegion(new MTLOrigin(0, 0, 0), new MTLSize((nint)newWidth, (nint)newHeight, 1)), 0, memoryBuffer.Handle, (nuint)newWidth * 4);
			}
		}

		#region RemoteDesktopView

		/// <summary>
		/// Changes merge into one bounding rectangle: (0,0,10,10) and (20,20,5,5) become
		/// (0,0,25,25), so some unchanged pixels may be copied again.
		/// </summary>
		public void RegionUpdated(CGRect rect)
		{
			lock (_updateLock)
			{
				if (_updateRect.IsEmpty == true)
					_updateRect = rect;
				else
					_updateRect = CGRect.Union(_updateRect, rect);
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (MemoryBuffer != null)
			{
				MemoryBuffer.Dispose();
				MemoryBuffer = null;
			}
		}
	}


}
