/*
 * Shows the remote desktop image held by a SandboxedFreeRDPViewHelper through Metal and forwards
 * keyboard, mouse and focus events to that helper. The constructor creates the command queue and
 * shader library, then the shader functions, then the vertex and uniform buffers and the pipeline;
 * the pipeline needs the shader functions, so this order must hold. SetNeedsDisplayInRect merges
 * dirty rectangles under a lock. Draw skips when nothing is dirty; otherwise it copies the whole
 * pixel buffer into a BGRA texture, clears the dirty area and draws one textured quad over the
 * view. PrepareImage rebuilds the texture whenever the helper asks for a redraw.
 */
using AppKit;
using CoreGraphics;
using Daldevel.FreeRDP;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using Metal;
using MetalKit;
using OpenTK;
using System;
using System.Runtime.InteropServices;

namespace Client
{
	internal class SandboxedFreeRDPMetalView : MTKView, ISandboxedFreeRDPView, INSView
	{
		/// <summary>
		/// Guards copies from helper.PixelBuffer into the texture, in both Draw and Initialize.
		/// </summary>
		private readonly object bufferLock = new object();
		/// <summary>
		/// Token for the resign-active notification; removed in Dispose.
		/// </summary>
		private readonly NSObject observer;
		/// <summary>
		/// Guards updateRect between SetNeedsDisplayInRect and Draw.
		/// </summary>
		private readonly object updateRectLock = new object();
		private readonly SandboxedFreeRDPViewHelper helper;
		private IMTLCommandQueue commandQueue;
		private IMTLLibrary defaultLibrary;

		private IMTLFunction fragmentProgram;

		/// <summary>
		/// BGRA8 texture sized to the desktop. It stays null until Initialize succeeds, and
		/// whenever the desktop size is below 1.
		/// </summary>
		private IMTLTexture frameTexture;

		private IMTLRenderPipelineState pipelineState;

		private Matrix4 projectionMatrix;

		private IMTLBuffer uniformsBuffer;

		/// <summary>
		/// Union of the areas marked dirty since the last upload. While it is empty, Draw has
		/// nothing new to show and returns early.
		/// </summary>
		private CGRect updateRect = CGRect.Empty;

		private IMTLBuffer vertexBuffer;

		private IMTLFunction vertexProgram;

		/// <summary>
		/// Two Vector2 fields make 16 bytes per vertex. This must match the vertex descriptor:
		/// position at offset 0, texture coordinate at offset 8, stride 16.
		/// </summary>
		private struct MetalVertex
		{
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
			/// Uses the position as the texture coordinate too, so the unit-square corner (1,0)
			/// samples the texture at (1,0).
			/// </summary>
			public MetalVertex(float x, float y)
				: this(x, y, x, y)
			{
			}

			public readonly Vector2 Position;
			public readonly Vector2 TexCoord;
		}

		/// <summary>
		/// A single matrix, written into uniformsBuffer and bound as vertex buffer 1.
		/// </summary>
		private struct FrameUniforms
		{
			public Matrix4 projection;
		}

		/// <summary>
		/// Starts with an 800x600 frame on the system default Metal device.
		/// </summary>
		public SandboxedFreeRDPMetalView(SandboxedFreeRDPProxy proxy)
			: base(new CGRect(0, 0, 800, 600), MTLDevice.SystemDefault)
		{
			this.helper = new SandboxedFreeRDPViewHelper(this, proxy);
			this.observer = NSNotificationCenter.DefaultCenter.AddObserver(new NSString("NSApplicationDidResignActiveNotification"), (notification) =>
			{
				this.helper.ApplicationResignActive();
			});

			this.InitializeMetal();
			this.InitializeShaders();
			this.InitializeBuffers();
		}

		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		public event IpcExceptionHandler OnIpcException
		{
			add
			{
				this.helper.OnIpcException += value;
			}
			remove
			{
				this.helper.OnIpcException -= value;
			}
		}

		public override void Draw()
		{
			base.Draw();

			if (this.Window == null)
			{
				return;
			}

			// No desktop size is known yet, so there is nothing to draw.
			if (this.helper.DesktopWidth == 0 || this.helper.DesktopHeight == 0)
			{
				return;
			}

			// Takes a snapshot under the lock so a concurrent SetNeedsDisplayInRect cannot change
			// the rectangle mid-read.
			CGRect updateRect;
			lock (this.updateRectLock)
			{
				updateRect = this.updateRect;
			}

			if (updateRect.IsEmpty)
			{
				return;
			}

			// Creates the texture lazily. Initialize also uploads the current pixels, and leaves
			// the texture null if the desktop size is below 1.
			if (this.frameTexture == null)
			{
				this.Initialize();
				if (this.frameTexture == null)
				{
					return;
				}
			}

			this.UpdateUniforms();

			lock (bufferLock)
			{
				// Uploads the whole desktop, not only the dirty area. Each row is the texture
				// width times 4 bytes of BGRA; for example, a width of 1920 gives 7680 bytes.
				// Clearing updateRect afterwards marks this frame as consumed.
				this.frameTexture.ReplaceRegion(new MTLRegion(new MTLOrigin(0, 0, 0), new MTLSize(this.helper.DesktopWidth, this.helper.DesktopHeight, 1)), 0, this.helper.PixelBuffer, (nuint)(this.frameTexture.Width * 4));
				lock (updateRectLock)
				{
					this.updateRect = CGRect.Empty;
				}
			}

			// https://github.com/xamarin/ios-samples/blob/master/ios9/MetalBasicTexturing/MetalBasicTexturing/MetalRendererView.cs

			IMTLCommandBuffer commandBuffer = commandQueue.CommandBuffer();
			if (commandBuffer == null)
			{
				return;
			}

			commandBuffer.Label = "MetalRendererViewCommandBuffer";

			MTLRenderPassDescriptor renderPassDescriptor = CurrentRenderPassDescriptor;

			if (renderPassDescriptor != null)
			{
				// The viewport is in pixels, while Bounds is in points. An 800x600-point view on a
				// screen with a backing scale of 2 gets a 1600x1200 viewport; the scale stays 1
				// when there is no screen.
				nfloat scaleFactor = 1;

				if (this.Window != null && this.Window.Screen != null)
				{
					scaleFactor = this.Window.Screen.BackingScaleFactor;
				}

				IMTLRenderCommandEncoder renderCommandEncoder = commandBuffer.CreateRenderCommandEncoder(renderPassDescriptor);
				if (renderCommandEncoder == null)
				{
					return;
				}

				renderCommandEncoder.Label = "MetalRendererViewRenderCommandEncoder";

				renderCommandEncoder.SetViewport(new MTLViewport(0, 0, this.Bounds.Width * scaleFactor, this.Bounds.Height * scaleFactor, -1, 1));
				renderCommandEncoder.SetRenderPipelineState(this.pipelineState);
				// Vertex buffer index 0 holds the vertices, index 1 holds the uniforms and texture
				// slot 0 holds the frame. These indices must agree with the vertexMain and
				// fragmentMain arguments.
				renderCommandEncoder.SetVertexBuffer(this.vertexBuffer, 0, 0);
				renderCommandEncoder.SetVertexBuffer(this.uniformsBuffer, 0, 1);
				renderCommandEncoder.SetFragmentTexture(this.frameTexture, 0);
				// Six vertices, or two triangles, forming the unit-square quad.
				renderCommandEncoder.DrawPrimitives(MTLPrimitiveType.Triangle, 0, (nuint)vertices.Length);
				renderCommandEncoder.EndEncoding();

				if (CurrentDrawable != null)
				{
					commandBuffer.PresentDrawable(CurrentDrawable);
				}
			}

			// The command buffer is committed even when no render pass was available.
			commandBuffer.Commit();
		}

		/// <summary>
		/// The triangles (0,0)-(1,0)-(1,1) and (0,0)-(1,1)-(0,1) together cover the unit square.
		/// </summary>
		static readonly MetalVertex[] vertices =
		{
			new MetalVertex(0, 0),
			new MetalVertex(1, 0),
			new MetalVertex(1, 1),
			new MetalVertex(0, 0),
			new MetalVertex(1, 1),
			new MetalVertex(0, 1)
		};

		public override void FlagsChanged(NSEvent theEvent)
		{
			this.helper.FlagsChanged(theEvent);
		}

		public override void KeyDown(NSEvent theEvent)
		{
			this.helper.KeyDown(theEvent);
		}

		public override void KeyUp(NSEvent theEvent)
		{
			this.helper.KeyUp(theEvent);
		}

		public override void MouseDown(NSEvent theEvent)
		{
			this.helper.MouseDown(theEvent);
		}

		public override void MouseDragged(NSEvent theEvent)
		{
			this.helper.MouseDragged(theEvent);
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			this.helper.MouseMoved(theEvent);
		}

		public override void MouseUp(NSEvent theEvent)
		{
			this.helper.MouseUp(theEvent);
		}

		public override void OtherMouseDown(NSEvent theEvent)
		{
			this.helper.OtherMouseDown(theEvent);
		}

		public override void OtherMouseDragged(NSEvent theEvent)
		{
			this.helper.OtherMouseDragged(theEvent);
		}

		public override void OtherMouseUp(NSEvent theEvent)
		{
			this.helper.OtherMouseUp(theEvent);
		}

		/// <summary>
		/// Events that ShortcutManager filters take the normal key-equivalent path. Otherwise,
		/// while this view has focus, the event is sent to the helper as a key down and reported as
		/// handled, so nothing further processes it.
		/// </summary>
		public override bool PerformKeyEquivalent(NSEvent theEvent)
		{
			if (ShortcutManager.IsFilteredEvent(theEvent))
			{
				return base.PerformKeyEquivalent(theEvent);
			}

			if (this.IsFirstResponder())
			{
				this.helper.KeyDown(theEvent);
				return true;
			}

			return false;
		}

		/// <summary>
		/// When the helper flags a redraw, the texture is rebuilt from the current desktop size and
		/// pixels.
		/// </summary>
		public void PrepareImage(CGRect dirtyRect)
		{
			if (this.helper.DoRedraw)
			{
				this.Initialize();
			}
		}

		[Export("resetCursorRects")]
		public override void ResetCursorRects()
		{
			this.helper.ResetCursorRects();
		}

		public override void RightMouseDown(NSEvent theEvent)
		{
			this.helper.RightMouseDown(theEvent);
		}

		public override void RightMouseDragged(NSEvent theEvent)
		{
			this.helper.RightMouseDragged(theEvent);
		}

		public override void RightMouseUp(NSEvent theEvent)
		{
			this.helper.RightMouseUp(theEvent);
		}

		public override void ScrollWheel(NSEvent theEvent)
		{
			this.helper.ScrollWheel(theEvent);
		}

		/// <summary>
		/// Merges dirty areas until Draw consumes them. For example, (0,0,10,10) followed by
		/// (20,20,10,10) gives (0,0,30,30).
		/// </summary>
		public override void SetNeedsDisplayInRect(CGRect dirtyRect)
		{
			base.SetNeedsDisplayInRect(dirtyRect);

			lock (this.updateRectLock)
			{
				if (this.updateRect.IsEmpty)
				{
					this.updateRect = dirtyRect;
				}
				else
				{
					this.updateRect = CGRect.Union(this.updateRect, dirtyRect);
				}
			}
		}

		public void SmartResize()
		{
			this.helper.SmartResize();
		}

		public override void ViewDidEndLiveResize()
		{
			this.SmartResize();
		}

		/// <summary>
		/// The observer is removed on every path; the helper is disposed only on explicit disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			NSNotificationCenter.DefaultCenter.RemoveObserver(this.observer);

			if (disposing)
			{
				this.helper.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Always drops the old texture first, so a desktop size change yields a texture of the new
		/// size. With a size below 1 it stays null.
		/// </summary>
		private void Initialize()
		{
			if (this.frameTexture != null)
			{
				this.frameTexture.Dispose();
				this.frameTexture = null;
			}

			if (this.helper.DesktopWidth < 1 || this.helper.DesktopHeight < 1)
			{
				return;
			}

			MTLTextureDescriptor textureDescriptor = new MTLTextureDescriptor
			{
				PixelFormat = MTLPixelFormat.BGRA8Unorm,
				Width = (nuint)this.helper.DesktopWidth,
				Height = (nuint)this.helper.DesktopHeight
			};

			this.frameTexture = Device.CreateTexture(textureDescriptor);
			lock (bufferLock)
			{
				// Fills the new texture right away, using a row pitch of the desktop width times
				// 4.
				this.frameTexture.ReplaceRegion(new MTLRegion(new MTLOrigin(0, 0, 0), new MTLSize(this.helper.DesktopWidth, this.helper.DesktopHeight, 1)), 0, this.helper.PixelBuffer, (nuint)this.helper.DesktopWidth * 4);
			}
		}

		private void InitializeBuffers()
		{
			// The uniform buffer is sized to FrameUniforms, which is one 4x4 float matrix.
			this.vertexBuffer = Device.CreateBuffer(vertices, MTLResourceOptions.CpuCacheModeDefault);
			this.uniformsBuffer = Device.CreateBuffer((nuint)Marshal.SizeOf<FrameUniforms>(), MTLResourceOptions.CpuCacheModeDefault);

			// Attributes 0 (position) and 1 (texture coordinate) both read from buffer 0, at
			// offsets 0 and 8, advancing 16 bytes per vertex.
			var attributes = new MTLVertexDescriptor
			{
				Attributes =
				{
					[0] =
					{
						Format = MTLVertexFormat.Float2,
						Offset = 0,
						BufferIndex = 0
					},
					[1] =
					{
						Format = MTLVertexFormat.Float2,
						Offset = 8,
						BufferIndex = 0
					}
				},
				Layouts =
				{
					[0] =
					{
						StepRate = 1,
						StepFunction = MTLVertexStepFunction.PerVertex,
						Stride = 16,
					}
				}
			};

			var pipelineStateDescriptor = new MTLRenderPipelineDescriptor
			{
				Label = "MetalRendererViewRenderPipeline",
				VertexFunction = this.vertexProgram,
				FragmentFunction = this.fragmentProgram,
				VertexDescriptor = attributes
			};

			// The pipeline's color format must match the view's drawable format.
			pipelineStateDescriptor.ColorAttachments[0].PixelFormat = this.ColorPixelFormat;

			this.pipelineState = Device.CreateRenderPipelineState(pipelineStateDescriptor, out NSError error);

			// The exception propagates out of the constructor, so the view is never created
			// without a pipeline.
			if (this.pipelineState == null)
			{
				throw new Exception("Metal pipeline could not be created: " + error.LocalizedDescription);
			}
		}

		private void InitializeMetal()
		{
			this.commandQueue = Device.CreateCommandQueue();
			this.defaultLibrary = Device.CreateDefaultLibrary();
			// The clear color is opaque magenta in RGBA.
			this.ClearColor = new MTLClearColor(1, 0, 1, 1);
		}

		private void InitializeShaders()
		{
			this.fragmentProgram = this.defaultLibrary.CreateFunction("fragmentMain");
			this.vertexProgram = this.defaultLibrary.CreateFunction("vertexMain");
		}

		private void UpdateUniforms()
		{
			// Maps x from 0..1 to -1..1 and y from 0..1 to 1..-1. This puts vertex (0,0) at the
			// top-left, matching the texture's first row at the top. The same constants are
			// rebuilt on every draw.
			this.projectionMatrix = Matrix4.CreateOrthographicOffCenter(0, 1, 1, 0, -1, 1);

			// Reads the struct from the buffer, sets the matrix and writes it back into the
			// buffer's memory.
			var frameUniforms = Marshal.PtrToStructure<FrameUniforms>(uniformsBuffer.Contents);
			frameUniforms.projection = this.projectionMatrix;

			Marshal.StructureToPtr(frameUniforms, uniformsBuffer.Contents, true);
		}
	}
}
