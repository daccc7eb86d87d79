using System;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// An image to load with AsyncBitmapLoader: a web address or a file path.
    /// </summary>
    public class AsyncBitmapRequest
    {
        public Uri UriSource { get; set; }
    }
}
