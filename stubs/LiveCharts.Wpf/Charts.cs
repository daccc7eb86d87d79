// Stand-in for the LiveCharts WPF chart controls (not served): a plain cartesian chart that draws
// its line series as polylines within the axes' limits, with none of the library's animation,
// tooltips or axis labels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LiveCharts.Configurations;

namespace LiveCharts.Wpf
{
    public class SeriesCollection : List<LineSeries>
    {
    }

    public class AxesCollection : List<Axis>
    {
    }

    public class Separator : FrameworkElement
    {
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(Separator), new PropertyMetadata(double.NaN));

        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }
    }

    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, CartesianChart.OnPartChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(Axis), new PropertyMetadata(double.NaN, CartesianChart.OnPartChanged));

        public static readonly DependencyProperty LabelFormatterProperty =
            DependencyProperty.Register("LabelFormatter", typeof(Func<double, string>), typeof(Axis));

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Never used, as this stub draws no labels and ignores Separator.Step as well; LiveCharts
        /// formats each axis label with it.
        /// </summary>
        public Func<double, string> LabelFormatter
        {
            get { return (Func<double, string>)GetValue(LabelFormatterProperty); }
            set { SetValue(LabelFormatterProperty, value); }
        }

        public Separator Separator { get; set; } = new Separator();

        internal CartesianChart Chart { get; set; }
    }

    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values", typeof(IEnumerable), typeof(LineSeries), new PropertyMetadata(null, OnValuesChanged));

        public IEnumerable Values
        {
            get { return (IEnumerable)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }

        /// <summary>
        /// Stored but not drawn here, nor are LineSmoothness and Fill; LiveCharts draws this
        /// geometry at each point, curves the line by the smoothness and fills the area under it.
        /// </summary>
        public Geometry PointGeometry { get; set; }

        public double LineSmoothness { get; set; }

        public Brush Fill { get; set; }

        /// <summary>
        /// Every series defaults to this one brush here, whereas LiveCharts gives series without a
        /// Stroke colours from its palette in turn.
        /// </summary>
        public Brush Stroke { get; set; } = Brushes.DeepSkyBlue;

        public double StrokeThickness { get; set; } = 1.5;

        internal CartesianChart Chart { get; set; }

        private static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (LineSeries)d;
            if (e.OldValue is INotifyCollectionChanged oldValues)
            {
                oldValues.CollectionChanged -= series.Values_CollectionChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newValues)
            {
                newValues.CollectionChanged += series.Values_CollectionChanged;
            }
            series.Chart?.InvalidateVisual();
        }

        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.Chart?.Dispatcher.BeginInvoke(new Action(() => this.Chart.InvalidateVisual()));
        }
    }

    public class CartesianChart : FrameworkElement
    {
        public CartesianChart()
        {
            this.Series = new SeriesCollection();
            this.AxisX = new AxesCollection();
            this.AxisY = new AxesCollection();
            // The parts are no children of the chart, so they are handed its data context.
            this.DataContextChanged += (s, e) =>
            {
                foreach (FrameworkElement part in this.Parts())
                {
                    part.DataContext = this.DataContext;
                }
            };
        }

        public SeriesCollection Series { get; set; }

        public AxesCollection AxisX { get; set; }

        public AxesCollection AxisY { get; set; }

        /// <summary>
        /// These three settings change nothing in this stub, while LiveCharts uses them for
        /// animation, hover highlighting and tooltips.
        /// </summary>
        public bool DisableAnimations { get; set; }

        public bool Hoverable { get; set; }

        public object DataTooltip { get; set; }

        internal static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Axis)?.Chart?.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            foreach (var part in this.Parts())
            {
                if (part is Axis axis) axis.Chart = this;
                if (part is LineSeries line) line.Chart = this;
            }

            foreach (var series in this.Series)
            {
                var values = series.Values?.Cast<object>().ToList();
                if (values == null || values.Count < 2)
                {
                    continue;
                }

                var mapper = Charting.GetMapper(values[0].GetType());
                var points = values.Select((v, i) => mapper == null ? new Point(i, Convert.ToDouble(v)) : new Point(mapper.GetX(v, i), mapper.GetY(v, i))).ToList();
                // An unset limit comes from this series' own points only, so each series fills the
                // chart by itself; LiveCharts takes an axis' limits from all the series on it
                // together.
                double minX = Limit(this.AxisX, true, points.Min(p => p.X));
                double maxX = Limit(this.AxisX, false, points.Max(p => p.X));
                double minY = Limit(this.AxisY, true, points.Min(p => p.Y));
                double maxY = Limit(this.AxisY, false, points.Max(p => p.Y));
                if (maxX <= minX || maxY <= minY)
                {
                    continue;
                }

                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        var point = new Point((points[i].X - minX) / (maxX - minX) * this.ActualWidth,
                                              this.ActualHeight - (points[i].Y - minY) / (maxY - minY) * this.ActualHeight);
                        if (i == 0)
                            context.BeginFigure(point, false, false);
                        else
                            context.LineTo(point, true, false);
                    }
                }
                geometry.Freeze();
                drawingContext.DrawGeometry(null, new Pen(series.Stroke, series.StrokeThickness), geometry);
            }
        }

        private static double Limit(AxesCollection axes, bool isMin, double dataValue)
        {
            var axis = axes.FirstOrDefault();
            double value = axis == null ? double.NaN : (isMin ? axis.MinValue : axis.MaxValue);
            return double.IsNaN(value) ? dataValue : value;
        }

        private IEnumerable<FrameworkElement> Parts()
        {
            foreach (var series in this.Series) yield return series;
            foreach (var axis in this.AxisX.Concat(this.AxisY))
            {
                yield return axis;
                if (axis.Separator != null) yield return axis.Separator;
            }
        }
    }
}
