using System;

namespace Core.Graphics
{
    /// <summary>
    /// An image of the front end's platform, known to the core by its name; the front end's
    /// IImageFactory creates them.
    /// </summary>
    public interface IImage : IDisposable
    {
        string ImageName { get; set; }

        IImage Copy();
    }
}
