/*
 * Four initialization stages with explicit values 0 to 3, running from Preparing to either
 * Initialized or InitializeFailed.
 */
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Logging;
using MelraZo.Common.Common;
using System.Windows;
using System.Windows.Controls;

namespace MelraZo.Modules.Deals.ViewModels
{
    public enum GameInfoWidgetStatuses
    {
        Preparing = 0,
        Initializing = 1,
        Initialized = 2,
        InitializeFailed = 3
    }
}
