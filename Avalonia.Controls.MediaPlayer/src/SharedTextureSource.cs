/*
 * Pairs a Vulkan image, created for opaque Win32 external memory, and a keyed mutex with a surface
 * and binding that can be rebuilt. RecreateBinding builds the surface and binding. Submit copies
 * the binding's target into the image through the mutex. Acquire signals the mutex and hands back
 * a disposable that resets it. Dispose releases the binding and surface, then the image and the
 * mutex. None of these methods takes the lock themselves; callers can lock on SyncRoot.
 */
using System;
using Avalonia;
using TerraFX.Interop.Vulkan;

internal unsafe class SharedTextureSource : IDisposable
{
    #region Private fields
    private readonly GraphicsDevice _parent;
    private readonly object _lockObject = new();
    /// <summary>
    /// This stays true from Acquire until the next Submit that finds an image. During that time,
    /// further Acquire calls return a no-op disposable, so only the first one resets the mutex.
    /// </summary>
    private bool _externalAccess;
    private Surface? _currentSurface;
    private SurfaceBinding? _binding;
    private KeyedMutex? _memoryMutex;
    private ImportedImage? _image;
    private readonly PixelSize _size;
    private nint _imageHandle;
    #endregion
    #region Constructors
    public SharedTextureSource(GraphicsDevice parent, PixelSize size)
    {
        _parent = parent;
        _size = size;

        var externalCreateInfo = new VkExternalMemoryImageCreateInfo
        {
            sType = VkStructureType.VK_STRUCTURE_TYPE_EXTERNAL_MEMORY_IMAGE_CREATE_INFO,
            handleTypes = VkExternalMemoryHandleTypeFlags.VK_EXTERNAL_MEMORY_HANDLE_TYPE_OPAQUE_WIN32_BIT
        };

        Image = ImportedImage.Create(
            size.Width,
            size.Height,
            default(VkImportMemoryWin32HandleInfoKHR),
            externalCreateInfo,
            false,
            true,
            1u);

        MemoryMutex = new KeyedMutex(true);
    }
    #endregion
    #region Public methods
    public object SyncRoot => _lockObject;
    public Surface? CurrentSurface
    {
        get => _currentSurface;
        private set => _currentSurface = value;
    }
    public SurfaceBinding? Binding
    {
        get => _binding;
        private set => _binding = value;
    }
    public KeyedMutex? MemoryMutex
    {
        get => _memoryMutex;
        private set => _memoryMutex = value;
    }
    public ImportedImage? Image
    {
        get => _image;
        private set => _image = value;
    }
    public PixelSize Size => _size;
    public nint ImageHandle
    {
        get => _imageHandle;
        private set => _imageHandle = value;
    }

    #region IDisposable methods
    public void Dispose()
    {
        ReleaseBinding();
        Image?.Dispose();
        Image = null;
        MemoryMutex?.Dispose();
        MemoryMutex = null;
    }
    #endregion
    /// <summary>
    /// The binding is disposed before the surface it was built from. Both are nulled, so calling
    /// this twice is harmless.
    /// </summary>
    public void ReleaseBinding()
    {
        Binding?.Dispose();
        Binding = null;

        CurrentSurface?.Dispose();
        CurrentSurface = null;
    }

    public void RecreateBinding()
    {
        ReleaseBinding();

        // The new surface takes the size fixed at construction, so rebuilding never changes its
        // dimensions.
        CurrentSurface = _parent.CreateSharedTexture((uint)Size.Width, (uint)Size.Height, null);
        Binding = new SurfaceBinding(CurrentSurface);
        Binding.CreateDevices();
    }

    public void Submit()
    {
        if (Image != null)
        {
            // If there is no binding or target, nothing is copied, but the access flag below is
            // still cleared.
            Binding?.Target?.CopyTo(Image, MemoryMutex);
            _externalAccess = false;
        }
    }

    public IDisposable Acquire()
    {
        if (_externalAccess)
        {
            return DelegateDisposable.CreateDisposable(() => { });
        }

        // The mutex is signalled only on the first Acquire after a Submit.
        MemoryMutex?.Signal();
        
        _externalAccess = true;
        return DelegateDisposable.CreateDisposable(() =>
        {
            MemoryMutex?.Reset();
        });
    }
    #endregion
}
