using System;
using System.Windows.Media.Imaging;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// The outcome of an AsyncBitmapLoader load: the frozen bitmap, or the error.
    /// </summary>
    public class AsyncBitmapResult
    {
        public AsyncBitmapResult(AsyncBitmapRequest request, BitmapSource bitmap, Exception error)
        {
            Request = request;
            Bitmap = bitmap;
            Error = error;
        }

        public AsyncBitmapRequest Request { get; private set; }

        public BitmapSource Bitmap { get; private set; }

        public Exception Error { get; private set; }

        public bool IsSuccessStatus
        {
            get { return Bitmap != null; }
        }
    }
}
