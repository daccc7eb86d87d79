namespace Ixtelin.DalveLioApp
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Ixtelin.DalveLioCommon;
    using System.Windows.Media;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;

    public partial class Shell
    {
        /// <summary>
        /// Serializes updates to inProgressCount and the cursor so that overlapping begin and end
        /// notifications keep the count consistent.
        /// </summary>
        private readonly object cursorLock = new object();

        private readonly IEventAggregator eventAggregator;

        private Border border;

        /// <summary>
        /// Number of manifest downloads that have begun and not yet ended. The wait cursor shows
        /// while it is above zero.
        /// </summary>
        private int inProgressCount;

        private Storyboard scrollToNextStoryboard;

        private Storyboard scrollToPreviousStoryboard;

        public Shell(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this.InitializeComponent();
            this.eventAggregator = eventAggregator;

            // All three subscriptions use ThreadOption.UIThread, so the handlers may touch the
            // window, cursor and taskbar even when the events are published from background
            // threads.
            this.eventAggregator.GetEvent<TaskbarProgressEvent>().Subscribe(this.OnTaskbarProgressEvent, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<NavigatePageEvent>().Subscribe(this.OnNavigatePageEvent, ThreadOption.UIThread);

            this.eventAggregator.GetEvent<ManifestDownloadEvent>().Subscribe(this.OnManifestDownloadEvent, ThreadOption.UIThread);

            this.scrollToNextStoryboard = this.FindResource("ScrollToNext") as Storyboard;
            this.scrollToPreviousStoryboard = this.FindResource("ScrollToPrevious") as Storyboard;

            // The region name and manager are attached to MainContent here, so pages navigated
            // into "MainRegion" appear in this ContentControl.
            RegionManager.SetRegionName(this.MainContent, "MainRegion");
            RegionManager.SetRegionManager(this.MainContent, regionManager);
        }

        /// <summary>
        /// Shows a wait cursor and blocks input to the current page while any manifest download is
        /// running. Input and the arrow cursor come back only when the last one ends. For example,
        /// with begin, begin, end, end the count goes 1, 2, 1, 0: the wait cursor is set at 1 and
        /// cleared at 0. An end without a matching begin drives the count below zero, and then
        /// neither branch fires until it climbs back to zero.
        /// </summary>
        private void OnManifestDownloadEvent(ManifestDownloadEventArgs args)
        {
            lock (this.cursorLock)
            {
                if (args.IsBeginning)
                {
                    this.inProgressCount++;
                }
                else
                {
                    this.inProgressCount--;
                }

                if (this.inProgressCount == 0)
                {
                    Application.Current.MainWindow.Cursor = Cursors.Arrow;
                    if (this.MainContent.Content is IxtelinWindowControlBase)
                    {
                        if ((this.MainContent.Content as IxtelinWindowControlBase).Content is UIElement)
                        {
                            ((this.MainContent.Content as IxtelinWindowControlBase).Content as UIElement).IsHitTestVisible = true;
                        }
                    }
                }
                else if (args.IsBeginning && this.inProgressCount == 1)
                {
                    Application.Current.MainWindow.Cursor = Cursors.Wait;
                    if (this.MainContent.Content is IxtelinWindowControlBase)
                    {
                        if ((this.MainContent.Content as IxtelinWindowControlBase).Content is UIElement)
                        {
                            ((this.MainContent.Content as IxtelinWindowControlBase).Content as UIElement).IsHitTestVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a snapshot of the current page into the overlay rectangle and slides it off screen
        /// while the new page shows underneath. On battery power it returns at once, so no slide
        /// animation runs.
        /// </summary>
        private void OnNavigatePageEvent(NavigatePageEventArgs args)
        {
            if (System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus
== System.Windows.Forms.PowerLineStatus.Offline)
            {
                return;
            }

            // The border is cleared for the snapshot and restored to 1 when the slide completes.
            // It stays null when no "GridMain" is found under MainContent.
            this.border = FindVisualTreeObject.FindChild(this.MainContent, "GridMain") as Border;
            if (this.border != null)
            {
                this.border.BorderThickness = new Thickness(0);
            }

            // The brush is frozen after its render options are set, because a frozen brush can no
            // longer be changed.
            var brush = new ImageBrush(BitmapFrame.Create(this.RenderBitmap(this.MainContent)));
            CachingHint hint = CachingHint.Cache;
            RenderOptions.SetCachingHint(brush, hint);
            BitmapScalingMode mode = BitmapScalingMode.LowQuality;
            RenderOptions.SetBitmapScalingMode(brush, mode);
            brush.Freeze();

            this.ScreenShotImage.Fill = brush;

            // A forward move slides the snapshot left by 1000, and any other direction slides it
            // right. Each Completed handler detaches itself after one run, so navigations do not
            // stack handlers.
            if (args.Direction == NavigationDirection.Forward)
            {
                this.scrollToNextStoryboard.Completed += this.ScrollToNextStoryboardOnCompleted;
                this.scrollToNextStoryboard.Begin();
            }
            else
            {
                this.scrollToPreviousStoryboard.Completed += this.ScrollToPreviousStoryboardOnCompleted;
                this.scrollToPreviousStoryboard.Begin();
            }
        }

        private void OnTaskbarProgressEvent(TaskbarProgressEventArgs args)
        {
            this.TaskbarItemInfo.ProgressState = args.State;
            this.TaskbarItemInfo.ProgressValue = args.Progress;
        }

        /// <summary>
        /// Renders a bitmap of a specific frameworkelement.
        /// </summary>
        [SuppressMessage(
            "StyleCop.CSharp.DocumentationRules",
            "SA1629:DocumentationTextMustEndWithAPeriod",
            Justification = "Url.")]
        [SuppressMessage(
            "StyleCop.CSharp.DocumentationRules",
            "SA1650:ElementDocumentationMustBeSpelledCorrectly",
            Justification = "Url.")]
        private RenderTargetBitmap RenderBitmap(FrameworkElement element)
        {
            // The snapshot uses 96 DPI and the element's whole-pixel size, truncated. It is drawn
            // through a VisualBrush offset 4 pixels to the right. An element with zero actual
            // width or height makes the RenderTargetBitmap constructor throw.
            double dpiX = 96;   // default value for WPF
            double dpiY = 96;   // default value for WPF            
            int surfaceWidth = (int)element.ActualWidth;     // width of the control you want to create the snapshot from
            int surfaceHeight = (int)element.ActualHeight;   // height of the control you want to create the snapshot from
            double x = 4;          // x position of where you want to draw the visual, in pixels, relative to the RenderTargetBitmap's surface area  
            double y = 0;          // y position of where you want to draw the visual, in pixels, relative to the RenderTargetBitmap's surface area  
            PixelFormat pixelFormat = PixelFormats.Default; // pixel format

            // create the VisualBrush
            VisualBrush vb = new VisualBrush(element);

            // create the DrawingVisual
            // we use this to get hold of a DrawingContext object which
            // we use to populate the DrawingVisual with some Graphics
            DrawingVisual dv = new DrawingVisual();

            // Open the DrawingVisual for writing by retrieving its DrawingContext
            // DrawingVisual.RenderOpen returns a DrawingContext object
            DrawingContext dc = dv.RenderOpen();

            // draw the VisualBrush onto the DrawingVisual surface with the Graphics specified in the "drawRect" Rectangle
            // this essentially draws a rectangle with the VisualBrush onto the underlying DrawingContext
            dc.DrawRectangle(vb, null, new Rect(x, y, surfaceWidth, surfaceHeight));

            // flush the DrawingContext to release resources and close the DrawingContext
            dc.Close();

            // create the RenderTargetBitmap representing a surface to draw on
            // ie the underlying bitmap of the RenderTargetBitmap will
            // have the specified width, height, and dpi, defined respectively in
            // surfaceWidth, surfaceHeight, dpiX, and dpiY
            RenderTargetBitmap rtb = new RenderTargetBitmap(surfaceWidth, surfaceHeight, dpiX, dpiY, pixelFormat);

            // draw the DrawingVisual to the current bitmap...
            // in this way we "lock" the DrawingVisual and the RenderTargetBitmap acquires the data
            rtb.Render(dv);
            return rtb;
        }

        /// <summary>
        /// Runs once per forward slide. It restores the border removed before the snapshot, then
        /// unhooks itself.
        /// </summary>
        private void ScrollToNextStoryboardOnCompleted(object sender, EventArgs eventArgs)
        {
            if (this.border != null)
            {
                this.border.BorderThickness = new Thickness(1);
            }

            this.scrollToNextStoryboard.Completed -= this.ScrollToNextStoryboardOnCompleted;
        }

        /// <summary>
        /// Runs once per backward slide. It restores the border removed before the snapshot, then
        /// unhooks itself.
        /// </summary>
        private void ScrollToPreviousStoryboardOnCompleted(object sender, EventArgs eventArgs)
        {
            if (this.border != null)
            {
                this.border.BorderThickness = new Thickness(1);
            }

            this.scrollToPreviousStoryboard.Completed -= this.ScrollToPreviousStoryboardOnCompleted;
        }
    }
}
