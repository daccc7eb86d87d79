// Stand-in for the events of the maker's installer library Ixtelin.DalveLioCommon (not shipped), as the
// installer's windows subscribe to them.
namespace Ixtelin.DalveLioCommon
{
    using System;
    using System.Windows.Shell;
    using Microsoft.Practices.Prism.Events;

    /// <summary>Progress to show on the taskbar button.</summary>
    public class TaskbarProgressEvent : CompositePresentationEvent<TaskbarProgressEventArgs>
    {
    }

    public class TaskbarProgressEventArgs
    {
        public TaskbarProgressEventArgs(TaskbarItemProgressState state, double progress)
        {
            this.State = state;
            this.Progress = progress;
        }

        public TaskbarItemProgressState State { get; private set; }

        /// <summary>0..1</summary>
        public double Progress { get; private set; }
    }

    public enum NavigationDirection
    {
        Forward,
        Backward
    }

    /// <summary>Published when a page moves to another one, so the shell can slide.</summary>
    public class NavigatePageEvent : CompositePresentationEvent<NavigatePageEventArgs>
    {
    }

    public class NavigatePageEventArgs
    {
        public NavigatePageEventArgs(NavigationDirection direction)
        {
            this.Direction = direction;
        }

        public NavigationDirection Direction { get; private set; }
    }

    /// <summary>Published when a manifest download begins and when it ends.</summary>
    public class ManifestDownloadEvent : CompositePresentationEvent<ManifestDownloadEventArgs>
    {
    }

    public class ManifestDownloadEventArgs
    {
        public ManifestDownloadEventArgs(bool isBeginning)
        {
            this.IsBeginning = isBeginning;
        }

        public bool IsBeginning { get; private set; }
    }

    /// <summary>Published when the splash screen has done its work and the shell takes over.</summary>
    public class CloseSplashScreenEvent : CompositePresentationEvent<EventArgs>
    {
    }
}
