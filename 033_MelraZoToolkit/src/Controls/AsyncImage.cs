using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// An Image whose picture is loaded from UriSource off the UI thread; a new UriSource cancels
    /// the load before, and a failed load leaves no picture.
    /// </summary>
    public class AsyncImage : Image
    {
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register(
            "UriSource", typeof(Uri), typeof(AsyncImage), new PropertyMetadata(null, OnUriSourceChanged));

        private CancellationTokenSource _cancellationSource;

        public Uri UriSource
        {
            get { return (Uri)GetValue(UriSourceProperty); }
            set { SetValue(UriSourceProperty, value); }
        }

        private static void OnUriSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((AsyncImage)obj).Load((Uri)e.NewValue);
        }

        private void Load(Uri uri)
        {
            _cancellationSource?.Cancel();
            _cancellationSource = null;
            Source = null;
            if (uri == null) return;

            _cancellationSource = new CancellationTokenSource();
            AsyncBitmapLoader.Default.LoadAsync(new AsyncBitmapRequest { UriSource = uri },
                result => Source = result.Bitmap, _cancellationSource.Token, Dispatcher);
        }
    }
}
