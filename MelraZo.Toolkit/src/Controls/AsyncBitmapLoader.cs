/*
 * LoadAsync runs reading and decoding as a thread-pool task and posts the result back through a
 * dispatcher chosen before the task starts. Read picks a local file read or a WebClient download
 * by the form of the URI, and Decode turns the bytes into a bitmap. Any error other than
 * cancellation becomes a result with a null bitmap.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// Loads images off the UI thread: the bytes are read from the web or a file and decoded into a
    /// frozen bitmap, then the callback gets the result on the dispatcher given (the caller's when
    /// null). A cancelled load calls nothing back.
    /// </summary>
    public class AsyncBitmapLoader
    {
        private static readonly AsyncBitmapLoader _default = new AsyncBitmapLoader();

        public static AsyncBitmapLoader Default
        {
            get { return _default; }
        }

        public Task LoadAsync(AsyncBitmapRequest request, Action<AsyncBitmapResult> callback, CancellationToken cancellationToken, Dispatcher callbackDispatcher)
        {
            if (request == null) throw new ArgumentNullException("request");

            // Chosen on the calling thread: Dispatcher.CurrentDispatcher inside the task would
            // belong to a pool thread that runs no message loop, so the posted callback would
            // never run.
            var dispatcher = callbackDispatcher ?? Dispatcher.CurrentDispatcher;
            return Task.Run(() =>
            {
                AsyncBitmapResult result;
                try
                {
                    byte[] data = Read(request.UriSource);
                    // Checked after the possibly slow read, so a load cancelled during the
                    // download skips decoding.
                    cancellationToken.ThrowIfCancellationRequested();
                    result = new AsyncBitmapResult(request, Decode(data));
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception)
                {
                    result = new AsyncBitmapResult(request, null);
                }

                // Cancellation is checked here and again inside the posted action, because it can
                // arrive while the callback is waiting in the dispatcher's queue.
                if (cancellationToken.IsCancellationRequested || callback == null) return;
                dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        callback(result);
                    }
                }));
            }, cancellationToken);
        }

        private static byte[] Read(Uri uri)
        {
            // The name given is the request's property, where the null comes from. The catch in
            // LoadAsync turns this into a failed result rather than a thrown error.
            if (uri == null) throw new ArgumentNullException("UriSource");

            if (uri.IsAbsoluteUri && uri.IsFile)
            {
                return File.ReadAllBytes(uri.LocalPath);
            }
            using (var client = new WebClient())
            {
                return client.DownloadData(uri);
            }
        }

        private static BitmapSource Decode(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the MemoryStream can be
                // disposed on return. Freeze lets the UI thread use a bitmap built on a pool
                // thread.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
