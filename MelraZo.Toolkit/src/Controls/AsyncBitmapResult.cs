using System.Windows.Media.Imaging;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// The outcome of an AsyncBitmapLoader load: the frozen bitmap, null when the load failed.
    /// </summary>
    public class AsyncBitmapResult
    {
        public AsyncBitmapResult(AsyncBitmapRequest request, BitmapSource bitmap)
        {
            Request = request;
            Bitmap = bitmap;
        }

        public AsyncBitmapRequest Request { get; private set; }

        public BitmapSource Bitmap { get; private set; }

        public bool IsSuccessStatus
        {
            get { return Bitmap != null; }
        }
    }
}
