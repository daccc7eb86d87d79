/*
 * A WPF user control, exported through MEF as a non-shared part, that lays itself out from the
 * state of its view model. The importing constructor sets the view model as DataContext and
 * subscribes to its PropertyChanged event. Each "Status" change switches the control between three
 * states: loading (spinner only), loaded (DLC and similar-game lists) and failed (error text). In
 * the loaded state it picks item sizes, wrapper widths and MaxWidth from the two list counts and
 * the uninstalled flag. When both lists show, it then rebuilds the root grid's columns in
 * proportion to their widths.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using MelraZo.Modules.Deals.ViewModels;

namespace MelraZo.Modules.Deals.Views
{
    /// <summary>
    /// Interaction logic for GameInfoWidgetView.xaml
    /// </summary>
    [Export("Deals_GameInfoWidget")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GameInfoWidgetView : UserControl
    {
        /// <summary>
        /// Held so the handler can read Status, DLCs, SimilarGames and IsUninstalledGame. Only the
        /// importing constructor sets it; a view built with the parameterless constructor has it
        /// null and never subscribes, so the handler never runs.
        /// </summary>
        private GameInfoWidgetViewModel _vm;

        public GameInfoWidgetView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF builds the view through this constructor. Chaining to this() runs
        /// InitializeComponent first, so named elements such as DLCsHost exist before any Status
        /// event can reach the handler. Until the view model raises "Status", the layout stays at
        /// its XAML defaults.
        /// </summary>
        [ImportingConstructor]
        public GameInfoWidgetView(GameInfoWidgetViewModel vm)
            : this()
        {
            this._vm = vm;
            this.DataContext = vm;
            vm.PropertyChanged += Vm_PropertyChanged;
        }

        public double DLCWidth
        {
            get { return (double) GetValue(DLCWidthProperty); }
            set { SetValue(DLCWidthProperty, value); }
        }

        /// <summary>
        /// Registered with a default of 0.0, so the width reads 0 until a loaded Status assigns a
        /// size. Every change is routed through the static callback below.
        /// </summary>
        public static readonly DependencyProperty DLCWidthProperty =
            DependencyProperty.Register("DLCWidth", typeof(double), typeof(GameInfoWidgetView),
                new PropertyMetadata(0.0, OnDLCWidthChanged));


        /// <summary>
        /// Casts the sender to this view and forwards the new and old values first. The double
        /// casts hold because the property is registered as typeof(double).
        /// </summary>
        private static void OnDLCWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameInfoWidgetView) obj).OnDLCWidthChanged((double) e.NewValue, (double) e.OldValue);
        }

        /// <summary>
        /// Empty hook; a subclass can override it to react to DLC width changes.
        /// </summary>
        protected virtual void OnDLCWidthChanged(double newValue, double oldValue)
        {
        }

        public double DLCHeight
        {
            get { return (double) GetValue(DLCHeightProperty); }
            set { SetValue(DLCHeightProperty, value); }
        }

        /// <summary>
        /// Same pattern as DLCWidthProperty, with its own callback and a 0.0 default.
        /// </summary>
        public static readonly DependencyProperty DLCHeightProperty =
            DependencyProperty.Register("DLCHeight", typeof(double), typeof(GameInfoWidgetView),
                new PropertyMetadata(0.0, OnDLCHeightChanged));


        private static void OnDLCHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameInfoWidgetView) obj).OnDLCHeightChanged((double) e.NewValue, (double) e.OldValue);
        }

        protected virtual void OnDLCHeightChanged(double newValue, double oldValue)
        {
        }

        public double SimilarGameWidth
        {
            get { return (double) GetValue(SimilarGameWidthProperty); }
            set { SetValue(SimilarGameWidthProperty, value); }
        }

        /// <summary>
        /// Same pattern, default 0.0; the handler sets it together with SimilarGameHeight.
        /// </summary>
        public static readonly DependencyProperty SimilarGameWidthProperty
            = DependencyProperty.Register("SimilarGameWidth", typeof(double), typeof(GameInfoWidgetView),
                new PropertyMetadata(0.0, OnSimilarGameWidthChanged));


        private static void OnSimilarGameWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameInfoWidgetView) obj).OnSimilarGameWidthChanged((double) e.NewValue, (double) e.OldValue);
        }

        protected virtual void OnSimilarGameWidthChanged(double newValue, double oldValue)
        {
        }

        public double SimilarGameHeight
        {
            get { return (double) GetValue(SimilarGameHeightProperty); }
            set { SetValue(SimilarGameHeightProperty, value); }
        }

        /// <summary>
        /// Same pattern, default 0.0, paired with SimilarGameWidth.
        /// </summary>
        public static readonly DependencyProperty SimilarGameHeightProperty
            = DependencyProperty.Register("SimilarGameHeight", typeof(double), typeof(GameInfoWidgetView),
                new PropertyMetadata(0.0, OnSimilarGameHeightChanged));


        private static void OnSimilarGameHeightChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((GameInfoWidgetView) obj).OnSimilarGameHeightChanged((double) e.NewValue, (double) e.OldValue);
        }

        protected virtual void OnSimilarGameHeightChanged(double newValue, double oldValue)
        {
        }

        /// <summary>
        /// Reacts only to the "Status" property name; every other name is ignored. It handles three
        /// Status values. Any other value leaves visibility, widths and grid columns as they were.
        /// </summary>
        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status")
            {
                // The large item size is twice the standard one: 327 × 2 = 654 and 184 × 2 = 368.
                // A list with exactly one item gets the large size.
                const double dlcItemWidth = 327;
                const double dlcItemHeight = 184;

                const double similarGameItemWidth = 654;
                const double similarGameItemHeight = 368;

                // Each column width adds one standard item width: 307 + 327 = 634, 634 + 327 =
                // 961, 961 + 327 = 1288. Wrappers are given these widths minus 6, and the ratio
                // step later adds the 6 back.
                const double smallItemsWidth = 307;
                const double largeItemsWidth = 634;
                const double itemsWidth6 = 961;
                const double itemsWidth10 = 1288;

                // Loading shows the spinner without the error text, and the width is capped at
                // two columns.
                if (_vm.Status == GameInfoWidgetStatuses.Initializing)
                {
                    MaxWidth = largeItemsWidth;
                    DLCsHost.Visibility = Visibility.Collapsed;
                    SimilarGamesHost.Visibility = Visibility.Collapsed;
                    Loading.Visibility = Visibility.Visible;
                    LoadingAnimatioin.Visibility = Visibility.Visible;
                    // The spinner is set indeterminate only while it is visible; both other states
                    // switch this off again.
                    LoadingAnimatioin.IsIndeterminate = true;
                    ErrorMessage.Visibility = Visibility.Collapsed;
                    // Returning here keeps the loaded-layout code from running while the counts
                    // are not ready.
                    return;
                }

                // The error text is shown in the failed state only.
                if (_vm.Status == GameInfoWidgetStatuses.Initialized)
                {
                    Loading.Visibility = Visibility.Collapsed;
                    LoadingAnimatioin.Visibility = Visibility.Collapsed;
                    LoadingAnimatioin.IsIndeterminate = false;
                    ErrorMessage.Visibility = Visibility.Collapsed;

                    // The counts are re-read from the view model on each Status change rather than
                    // cached.
                    int dlcCount = _vm.DLCs.Count;
                    int similarGameCount = _vm.SimilarGames.Count;

                    // Uninstalled games get wider layouts: the DLC count (0, 1 or more) picks the
                    // branch, and the similar-game count then sets MaxWidth.
                    if (_vm.IsUninstalledGame)
                    {
                        // With no DLCs, the similar games alone set the width. None gives MaxWidth
                        // 0; 1–4 give 634; 5–6 give 961; 7 or more give 1288. For example, 5 games
                        // give a wrapper of 955 and a MaxWidth of 961.
                        if (dlcCount == 0)
                        {
                            DLCsHost.Visibility = Visibility.Collapsed;

                            if (similarGameCount == 0)
                            {
                                SimilarGamesHost.Visibility = Visibility.Collapsed;
                                MaxWidth = 0;
                            }
                            else if (similarGameCount <= 4)
                            {
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                SimilarGamesItemsWrapper.Width = largeItemsWidth - 6;
                                MaxWidth = largeItemsWidth;
                            }
                            else if (similarGameCount <= 6)
                            {
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                SimilarGamesItemsWrapper.Width = itemsWidth6 - 6;
                                MaxWidth = itemsWidth6;
                            }
                            else
                            {
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                SimilarGamesItemsWrapper.Width = itemsWidth10 - 6;
                                MaxWidth = itemsWidth10;
                            }

                            // A single similar game is drawn at the large 654×368 size. Any other
                            // count, including 0 with the host collapsed, gets the standard
                            // 327×184.
                            if (similarGameCount == 1)
                            {
                                this.SimilarGameWidth = similarGameItemWidth;
                                this.SimilarGameHeight = similarGameItemHeight;
                            }
                            else
                            {
                                this.SimilarGameWidth = dlcItemWidth;
                                this.SimilarGameHeight = dlcItemHeight;
                            }
                        }
                        else if (dlcCount == 1)
                        {
                            // A lone DLC uses the large size inside a 628-wide wrapper.
                            DLCsHost.Visibility = Visibility.Visible;
                            DLCItemsWrapper.Width = largeItemsWidth - 6;
                            this.DLCWidth = similarGameItemWidth;
                            this.DLCHeight = similarGameItemHeight;

                            if (similarGameCount == 0)
                            {
                                SimilarGamesHost.Visibility = Visibility.Collapsed;
                                // With nothing beside it, the single DLC caps the width at 634.
                                // With similar games present, the total becomes 628 + 6 + 20 + 628
                                // + 6 = 1288.
                                MaxWidth = largeItemsWidth;
                            }
                            else
                            {
                                SimilarGamesItemsWrapper.Width = largeItemsWidth - 6;
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                MaxWidth = itemsWidth10;
                            }

                            if (similarGameCount == 1)
                            {
                                this.SimilarGameWidth = similarGameItemWidth;
                                this.SimilarGameHeight = similarGameItemHeight;
                            }
                            else
                            {
                                this.SimilarGameWidth = dlcItemWidth;
                                this.SimilarGameHeight = dlcItemHeight;
                            }
                        }
                        else
                        {
                            // Two or more DLCs sit in the narrow 301 wrapper at the standard size.
                            // This wrapper is the same in every sub-case below.
                            DLCsHost.Visibility = Visibility.Visible;
                            DLCItemsWrapper.Width = smallItemsWidth - 6;
                            this.DLCWidth = dlcItemWidth;
                            this.DLCHeight = dlcItemHeight;

                            if (similarGameCount == 0)
                            {
                                SimilarGamesHost.Visibility = Visibility.Collapsed;
                                MaxWidth = smallItemsWidth;
                            }
                            else if (similarGameCount <= 4)
                            {
                                // With 1–4 similar games the width is 301 + 6 + 20 + 628 + 6 =
                                // 961, which matches the MaxWidth set here.
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                SimilarGamesItemsWrapper.Width = largeItemsWidth - 6;
                                MaxWidth = itemsWidth6;
                            }
                            else
                            {
                                // With 5 or more, the similar-games wrapper widens to 955, giving
                                // 301 + 6 + 20 + 955 + 6 = 1288.
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                SimilarGamesItemsWrapper.Width = itemsWidth6 - 6;
                                MaxWidth = itemsWidth10;
                            }

                            if (similarGameCount == 1)
                            {
                                this.SimilarGameWidth = similarGameItemWidth;
                                this.SimilarGameHeight = similarGameItemHeight;
                            }
                            else
                            {
                                this.SimilarGameWidth = dlcItemWidth;
                                this.SimilarGameHeight = dlcItemHeight;
                            }
                        }
                    }
                    else
                    {
                        // Installed games never get a MaxWidth above 634: every branch below sets
                        // either 634 or 0.
                        if (dlcCount > 0)
                        {
                            if (similarGameCount == 0)
                            {
                                DLCsHost.Visibility = Visibility.Visible;
                                DLCItemsWrapper.Width = largeItemsWidth - 6;
                                SimilarGamesHost.Visibility = Visibility.Collapsed;
                                MaxWidth = largeItemsWidth;

                                // Only DLCs are shown here. One DLC gets the large size; several
                                // get the standard size.
                                if (dlcCount == 1)
                                {
                                    this.DLCWidth = similarGameItemWidth;
                                    this.DLCHeight = similarGameItemHeight;
                                }
                                else
                                {
                                    this.DLCWidth = dlcItemWidth;
                                    this.DLCHeight = dlcItemHeight;
                                }
                            }
                            else
                            {
                                // Both lists share the 634 width: two 301 wrappers at the standard
                                // size, since 301 + 6 + 20 + 301 + 6 = 634.
                                DLCsHost.Visibility = Visibility.Visible;
                                DLCItemsWrapper.Width = smallItemsWidth - 6;
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                SimilarGamesItemsWrapper.Width = smallItemsWidth - 6;
                                this.DLCWidth = dlcItemWidth;
                                this.DLCHeight = dlcItemHeight;
                                this.SimilarGameWidth = dlcItemWidth;
                                this.SimilarGameHeight = dlcItemHeight;
                                MaxWidth = largeItemsWidth;
                            }
                        }
                        else
                        {
                            DLCsHost.Visibility = Visibility.Collapsed;

                            if (similarGameCount == 0)
                            {
                                SimilarGamesHost.Visibility = Visibility.Collapsed;
                                // With both lists empty, the control collapses to MaxWidth 0.
                                MaxWidth = 0;
                            }
                            else
                            {
                                SimilarGamesItemsWrapper.Width = largeItemsWidth - 6;
                                SimilarGamesHost.Visibility = Visibility.Visible;
                                MaxWidth = largeItemsWidth;

                                if (similarGameCount == 1)
                                {
                                    this.SimilarGameWidth = similarGameItemWidth;
                                    this.SimilarGameHeight = similarGameItemHeight;
                                }
                                else
                                {
                                    this.SimilarGameWidth = dlcItemWidth;
                                    this.SimilarGameHeight = dlcItemHeight;
                                }
                            }
                        }
                    }

                    // When both lists are visible, the grid gets three star columns: DLCs, a
                    // 20-wide gap and similar games. Each star value is that part's share of the
                    // total width. In every branch that shows both lists, the total equals the
                    // MaxWidth just set. Example with both wrappers at 301: the total is 634, the
                    // DLC share is 307/634 ≈ 0.484 and the gap share is 20/634 ≈ 0.032.
                    if (DLCsHost.Visibility == Visibility.Visible && SimilarGamesHost.Visibility == Visibility.Visible)
                    {
                        double totalWidth = DLCItemsWrapper.Width + 6 + 20 + SimilarGamesItemsWrapper.Width + 6;
                        double dlcRatio = (DLCItemsWrapper.Width + 6) / totalWidth;
                        double similarGamesRatio = (SimilarGamesItemsWrapper.Width + 6) / totalWidth;
                        double middleRatio = 1 - dlcRatio - similarGamesRatio;

                        // Clearing first keeps columns from piling up across repeated Status
                        // changes.
                        Root.ColumnDefinitions.Clear();
                        Root.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(dlcRatio, GridUnitType.Star)
                        });
                        Root.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(middleRatio, GridUnitType.Star)
                        });
                        Root.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(similarGamesRatio, GridUnitType.Star)
                        });
                    }
                    else
                    {
                        // With at most one list visible, any columns left from an earlier two-list
                        // layout are removed.
                        if (Root.ColumnDefinitions.Count > 0)
                        {
                            Root.ColumnDefinitions.Clear();
                        }
                    }

                    // Returning here skips the failed-state check below.
                    return;
                }

                if (_vm.Status == GameInfoWidgetStatuses.InitializeFailed)
                {
                    // The failed state reuses the Loading container but hides the spinner, shows
                    // the error text and caps the width at two columns.
                    MaxWidth = largeItemsWidth;
                    DLCsHost.Visibility = Visibility.Collapsed;
                    SimilarGamesHost.Visibility = Visibility.Collapsed;
                    Loading.Visibility = Visibility.Visible;
                    LoadingAnimatioin.Visibility = Visibility.Collapsed;
                    LoadingAnimatioin.IsIndeterminate = false;
                    ErrorMessage.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
