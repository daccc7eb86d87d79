/*
 * Shows a recorded FPS session as a LiveCharts line chart, with summary figures beside it. Init
 * takes the samples and fills the machine and resolution labels. It then pads time gaps with
 * zero-FPS samples, computes max, min and average, and picks axis ranges and tick steps through
 * InitTimeRelatedInfo. When a threshold allows it, the series is thinned to 500 points or fewer
 * before being loaded into Values on the dispatcher thread. The control is its own DataContext, so
 * its properties feed the XAML bindings; the plain auto-properties raise no change events, so Init
 * raises them after setting them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Modules.Games.Controls
{
    /// <summary>
    /// Interaction logic for FpsChart.xaml
    /// </summary>
    public partial class FPSChart : UserControl, INotifyPropertyChanged
    {
        public FPSChart()
        {
            InitializeComponent();

            // Charting.For registers the mapper by type for LiveCharts, so a series of FPSRecord
            // plots tick counts on X and Fps on Y; each new control registers it again.
            Charting.For<FPSRecord>(Mappers.Xy<FPSRecord>()
                            .X(model => model.DateTime.Ticks)
                            .Y(model => model.Fps));

            Values = new ChartValues<FPSRecord>();
            // Placeholder label format, used until InitTimeRelatedInfo swaps in an elapsed-time
            // formatter; the chart passes X values as ticks, hence the cast to long.
            DateTimeFormatter = value => new DateTime((long)value).ToString("hh:mm");
            
            // Binding to the control itself is what lets the XAML reach Values, the axis limits
            // and the summary strings.
            DataContext = this;
        }

        /// <summary>
        /// 图表数据
        /// </summary>
        public ChartValues<FPSRecord> Values { get; set; }

        /// <summary>
        /// Turns an X value (DateTime ticks) into an axis label; Init replaces it and then raises
        /// its change event explicitly.
        /// </summary>
        public Func<double, string> DateTimeFormatter { get; set; }
        /// <summary>
        /// Y-axis step; Init sets it to a third of the Y range.
        /// </summary>
        public double YInterval { get; set; } = 30;
        /// <summary>
        /// X-axis step in ticks, chosen by InitTimeRelatedInfo.
        /// </summary>
        public double XInterval { get; set; }

        /// <summary>
        /// Ticks of the first sample, also used as the zero point for elapsed-time labels.
        /// </summary>
        public long MinXValue { get; set; }

        public long MaxXValue { get; set; }

        /// <summary>
        /// Default Y ceiling, kept when no record has FPS above zero; otherwise Init sets it to 1.5
        /// times the maximum.
        /// </summary>
        public long MaxYValue { get; set; } = 120;

        public long MinYValue { get; set; }

        /// <summary>
        /// Summary strings start as "-", and each setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        private string _avg = "-";
        public string AVG
        {
            get { return _avg; }
            set
            {
                if (_avg == value)
                    return;

                _avg = value;
                OnPropertyChanged(AVGPropertyName);
            }
        }

        public const string AVGPropertyName = "AVG";

        private string _max = "-";
        public string MAX
        {
            get { return _max; }
            set
            {
                if (_max == value)
                    return;

                _max = value;
                OnPropertyChanged(MAXPropertyName);
            }
        }
        public const string MAXPropertyName = "MAX";

        private string _min = "-";

        public string MIN
        {
            get { return _min; }
            set
            {
                if (_min == value)
                    return;

                _min = value;
                OnPropertyChanged(MINPropertyName);
            }
        }

        public const string MINPropertyName = "MIN";

        private DateTime _lastPlayedTime;

        public DateTime LastPlayedTime
        {
            get { return _lastPlayedTime; }
            set
            {
                if (_lastPlayedTime == value)
                    return;

                _lastPlayedTime = value;
                OnPropertyChanged(LastPlayedTimePropertyName);
            }
        }

        public const string LastPlayedTimePropertyName = "LastPlayedTime";

        private TimeSpan _totalTime;

        public TimeSpan TotalTime
        {
            get { return _totalTime; }
            set
            {
                if (_totalTime == value)
                    return;

                _totalTime = value;
                OnPropertyChanged(TotalTimePropertyName);
            }
        }

        public const string TotalTimePropertyName = "TotalTime";
        private string _gpu = "-";

        public string GPU
        {
            get { return _gpu; }
            set
            {
                if (_gpu == value)
                    return;

                _gpu = value;
                OnPropertyChanged(GPUPropertyName);
            }
        }

        public const string GPUPropertyName = "GPU";

        private string _cpu = "-";

        public string CPU
        {
            get { return _cpu; }
            set
            {
                if (_cpu == value)
                    return;

                _cpu = value;
                OnPropertyChanged(CPUPropertyName);
            }
        }

        public const string CPUPropertyName = "CPU";

        private string _resolution = "-";

        public string Resolution
        {
            get { return _resolution; }
            set
            {
                if (_resolution == value)
                    return;

                _resolution = value;
                OnPropertyChanged(ResolutionPropertyName);
            }
        }

        public const string ResolutionPropertyName = "Resolution";

        private string _memory = "-";

        public string Memory
        {
            get { return _memory; }
            set
            {
                if (_memory == value)
                    return;

                _memory = value;
                OnPropertyChanged(MemoryPropertyName);
            }
        }

        public const string MemoryPropertyName = "Memory";

        /// <summary>
        /// Guards against overlapping Init calls: a call made before the previous one finishes
        /// returns at once, and the finally block clears the flag even after an error.
        /// </summary>
        private bool isIniting;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing for a null or empty list. The caller's list is changed in place, because
        /// zero-FPS records are inserted into its gaps. datas[0] is used unguarded, so a null first
        /// record throws, and that exception is only logged.
        /// </summary>
        public void Init(List<FPSRecord> datas)
        {
            if (isIniting)
            {
                return;
            }
            isIniting = true;

            try
            {
                if (datas != null && datas.Count > 0)
                {
                    CPU = PCInfoHelper.GetCPUInfo();
                    GPU = PCInfoHelper.GetGPUInfo();

                    var tempResolution = string.Empty;

                    // Resolution comes from the newest record that carries both dimensions, and
                    // widths of 3840 and up get a 4K prefix, e.g. 4K(3840×2160); with no such
                    // record the monitor's resolution is shown.
                    for (int i = datas.Count - 1; i >= 0; i--)
                    {
                        if (datas[i].ResolutionHeight > 0 && datas[i].ResolutionWidth > 0)
                        {
                            var height = datas[i].ResolutionHeight;
                            var width = datas[i].ResolutionWidth;

                            if (width >= 3840)
                            {
                                tempResolution = $"4K({width}×{height})";
                            }
                            else
                            {
                                tempResolution = $"{width}×{height}";
                            }
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(tempResolution))
                    {
                        Resolution = PCInfoHelper.GetMonitorResolution();
                    }
                    else
                    {
                        Resolution = tempResolution;
                    }

                    Memory = PCInfoHelper.GetMemoryInfo();

                    MinXValue = datas[0].DateTime.Ticks;

                    // MinXValue and MaxXValue must both be set before InitTimeRelatedInfo runs,
                    // since it derives the tick step from their difference; the duration runs from
                    // the first record to the last non-null one.
                    for (int i = datas.Count - 1; i >= 0; i--)
                    {
                        if (datas[i] != null)
                        {
                            var time = datas[i].DateTime;
                            MaxXValue = datas[i].DateTime.Ticks;
                            InitTimeRelatedInfo(datas[i].DateTime - datas[0].DateTime);
                            break;
                        }
                    }

                    List<FPSRecord> tempResult = new List<FPSRecord>();

                    List<int> intervals = new List<int>();
                    var lastFpsValue = datas[0].Fps;
                    var maxFpsValue = datas[0].Fps;
                    var minFpsValue = datas[0].Fps;
                    var sumFps = (long)datas[0].Fps;

                    // 第一条数据不处理
                    var lastRecordDate = datas[0].DateTime;
                    // A gap of 3 seconds or more gets zero-FPS records one second apart, until
                    // less than 2 seconds remain; a gap of exactly 2 seconds is left alone.
                    // Example: records at 0 s and 5 s get zeros inserted at 1, 2, 3 and 4 s. Each
                    // insert shifts the current record right, so i++ keeps datas[i] on it.
                    for (int i = 1; i < datas.Count; i++)
                    {
                        if (datas[i] != null)
                        {
                            var time = datas[i].DateTime;
                            if ((datas[i].DateTime - lastRecordDate).TotalSeconds >= 3)
                            {
                                while ((datas[i].DateTime - lastRecordDate).TotalSeconds >= 2)
                                {
                                    lastRecordDate = lastRecordDate.AddSeconds(1);
                                    datas.Insert(i, new FPSRecord() { Fps = 0, DateTime = lastRecordDate });
                                    i++;
                                }
                            }
                            lastRecordDate = datas[i].DateTime;
                        }
                    }

                    // 先遍历一遍
                    for (int i = 1; i < datas.Count; i++)
                    {
                        if (datas[i] != null)
                        {
                            var time = datas[i].DateTime;

                            // Max, min and sum include the inserted zero records, so a session
                            // with any filled gap reports a minimum of 0.
                            if (datas[i].Fps > maxFpsValue)
                            {
                                maxFpsValue = datas[i].Fps;
                            }
                            if (datas[i].Fps < minFpsValue)
                            {
                                minFpsValue = datas[i].Fps;
                            }

                            sumFps += datas[i].Fps;
                        }
                    }

                    // 第一轮筛选
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (datas[i] != null)
                        {
                            var time = datas[i].DateTime;

                            // Only the record that opens each rising, falling or flat run is kept.
                            // A rising or falling run's last index opens the next run; the loop's
                            // i++ steps past a flat run's last index. Each run's rise or drop is stored as a candidate
                            // thinning threshold.
                            tempResult.Add(datas[i]);

                            // The last record ends the pass, because it has no successor to
                            // compare with.
                            if (i + 1 >= datas.Count)
                            {
                                break;
                            }

                            if (datas[i + 1].Fps > datas[i].Fps)
                            {
                                var nextLargestIndex = FindNextLargestIndex(i, datas);
                                if (nextLargestIndex == -1)
                                {
                                    break;
                                }

                                // Rise from the run's start to its peak, e.g. 40 rising to 55
                                // records 15.
                                InsertInterval(intervals, datas[nextLargestIndex].Fps - datas[i].Fps);

                                i = nextLargestIndex - 1;
                            }
                            else if (datas[i + 1].Fps < datas[i].Fps)
                            {
                                var nextLeastIndex = FindNextLeastIndex(i, datas);
                                if (nextLeastIndex == -1)
                                {
                                    break;
                                }

                                InsertInterval(intervals, datas[i].Fps - datas[nextLeastIndex].Fps);

                                i = nextLeastIndex - 1;
                            }
                            else
                            {
                                var nextLeastIndex = FindLastEqualIndex(i, datas);
                                if (nextLeastIndex == -1)
                                {
                                    break;
                                }

                                InsertInterval(intervals, 0);

                                i = nextLeastIndex;
                            }
                        }
                    }

                    // Thresholds are tried smallest first, so the first one that brings the series
                    // to 500 points or fewer keeps the most detail; if none does, the unthinned
                    // run-start list is plotted.
                    if (tempResult.Count > 500)
                    {
                        foreach (int interval in intervals)
                        {
                            var limitedResult = FilterByInterval(tempResult, interval);
                            if (limitedResult.Count <= 500)
                            {
                                tempResult = limitedResult;
                                break;
                            }
                        }
                    }

                    // A zero maximum falls back to the 120 ceiling and "-". Example: a maximum of
                    // 90 gives MaxYValue 135.
                    if (maxFpsValue != 0)
                    {
                        MAX = maxFpsValue.ToString();
                        MaxYValue = (long)(maxFpsValue * 1.5);
                    }
                    else
                    {
                        MaxYValue = 120;
                        MAX = "-";
                    }

                    // Example: a minimum of 45 gives MinYValue 27 (45 × 0.6); inserted gap zeros
                    // pull it down to 0. The else branch runs only for a negative minimum.
                    if (minFpsValue >= 0)
                    {
                        MIN = minFpsValue.ToString();
                        MinYValue = (long)(minFpsValue * 0.6);
                    }
                    else
                    {
                        MinYValue = 0;
                        MIN = "-";
                    }

                    // Both limits are longs, so the division truncates before the result becomes a
                    // double: 135 - 27 = 108 gives 36, and 100 - 0 gives 33.
                    YInterval = (MaxYValue - MinYValue) / 3;

                    if (sumFps != 0)
                    {
                        // Long division over datas.Count, which includes inserted zero records and
                        // any null entries: a sum of 1000 over 3 records shows 333.
                        AVG = (sumFps / datas.Count).ToString("f0");
                    }
                    else
                    {
                        AVG = "-";
                    }

                    // These are plain auto-properties, so bindings only see their new values
                    // through these explicit notifications.
                    OnPropertyChanged(nameof(DateTimeFormatter));
                    OnPropertyChanged(nameof(XInterval));
                    OnPropertyChanged(nameof(MinXValue));
                    OnPropertyChanged(nameof(MaxXValue));
                    OnPropertyChanged(nameof(MinYValue));
                    OnPropertyChanged(nameof(MaxYValue));
                    OnPropertyChanged(nameof(YInterval));

                    // Raised again unconditionally, because the setters stay silent when a value
                    // is unchanged.
                    OnPropertyChanged(CPUPropertyName);
                    OnPropertyChanged(GPUPropertyName);
                    OnPropertyChanged(MemoryPropertyName);
                    OnPropertyChanged(ResolutionPropertyName);

                    // FilterByInterval's loop stops before the final record, so the last sample is
                    // appended here when thinning dropped it, keeping the line running to
                    // MaxXValue.
                    if (tempResult[tempResult.Count - 1].DateTime.Ticks < MaxXValue)
                    {
                        tempResult.Add(datas[datas.Count - 1]);
                    }

                    // A fresh collection is bound first, so the chart clears before points are
                    // added one by one.
                    Values = new ChartValues<FPSRecord>();
                    OnPropertyChanged(nameof(Values));
                    for (int i = 0; i < tempResult.Count; i++)
                    {
                        if (tempResult[i] != null)
                        {
                            // Around zero samples, an extra point 100 ms away turns a slope into a
                            // near-vertical step. Example: 60 at 10 s followed by 0 at 11 s adds
                            // 60 at 10.9 s. Because of the i - 1 > 0 test, the record at index 1
                            // never gets such a point.
                            if (tempResult[i].Fps == 0)
                            {
                                if (i - 1 > 0 && tempResult[i - 1].Fps != 0)
                                {
                                    FPSRecord temp = new FPSRecord();
                                    temp.Fps = tempResult[i - 1].Fps;
                                    temp.DateTime = tempResult[i].DateTime.AddMilliseconds(-100);
                                    // Invoke runs the action on the control's dispatcher and waits
                                    // for it, so Values is changed only on the UI thread.
                                    this.Dispatcher.Invoke(new Action(() => 
                                    { 
                                        try
                                        {
                                            Values.Add(temp);
                                        }
                                        catch { }
                                    }));
                                }
                            }
                            else
                            {
                                // Mirror case: 0 at 20 s followed by 50 at 25 s adds 50 at 20.1 s.
                                if (i - 1 > 0 && tempResult[i - 1].Fps == 0)
                                {
                                    // 前一个数据为0，则需要填补一个当前数据的值
                                    FPSRecord temp = new FPSRecord();
                                    temp.Fps = tempResult[i].Fps;
                                    temp.DateTime = tempResult[i - 1].DateTime.AddMilliseconds(100);
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        try
                                        {
                                            Values.Add(temp);
                                        }
                                        catch { }
                                    }));
                                }
                            }

                            // Because Invoke is synchronous, the lambda reads tempResult[i] before
                            // the loop changes i.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                Values.Add(tempResult[i]);
                            }));
                        }
                    }
                    OnPropertyChanged(nameof(Values));
                }
            }
            catch (Exception ex)
            {
                // Any failure ends Init early with only a log entry, and Values may then hold a
                // partial series.
                LogService.Error($"Init failed.\r\n{ex}");
            }
            finally
            {
                isIniting = false;
            }
        }

        public void LoadBackground(FPSBackground background)
        {
            // A null background clears to transparent. An image path takes precedence over a
            // colour string, and both apply the stored opacity to a separate overlay element.
            if (background == null)
            {
                bdBackground.Background = new SolidColorBrush(Colors.Transparent);
                return;
            }

            if (!string.IsNullOrEmpty(background.BackgroundImgPath))
            {
                var image = FileIconHelper.CreateThumbnail(background.BackgroundImgPath, 800);
                // If no thumbnail comes back, the previous brush stays, but the opacity below is
                // still applied.
                if (image != null)
                {
                    var brush = new ImageBrush(image);
                    brush.Stretch = Stretch.UniformToFill;

                    bdBackground.Background = brush;
                }

                bdBackgroundOpacity.Opacity = background.Opacity;
            }
            else if (!string.IsNullOrEmpty(background.Background))
            {
                // A colour string that ColorConverter cannot parse throws out of this method.
                bdBackground.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(background.Background));
                bdBackgroundOpacity.Opacity = background.Opacity;
            }
            else
            {
                bdBackground.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        /// <summary>
        /// FPS比上一个高，查找下次更大的值
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="datas"></param>
        private int FindNextLargestIndex(int startIndex, List<FPSRecord> datas)
        {
            // Walks forward from startIndex while each Fps is strictly greater than the last one
            // taken, and returns the peak's index, or the last index if the rise never stops.
            // Example: Fps 30, 40, 50, 45 from index 0 returns 2. Here -1 marks that nothing has
            // been taken yet, and the method returns -1 only when the run would end at index 0. A
            // null record stops the run through the lifted comparison.
            int largestValue = -1;
            for (int i = startIndex; i < datas.Count; i++)
            {
                if (largestValue < datas[i]?.Fps || largestValue == -1)
                {
                    largestValue = datas[i].Fps;
                }
                else
                {
                    if (i - 1 > 0)
                    {
                        return i - 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            return datas.Count - 1;
        }

        private void InsertInterval(List<int> intervals, int interval)
        {
            // Keeps intervals ascending and free of duplicates, which is what lets the thinning
            // loop try the smallest thresholds first. Example: inserting 7 into 0, 5, 12 gives 0,
            // 5, 7, 12, and inserting 5 again changes nothing.
            if (intervals.Contains(interval))
            {
                return;
            }

            if (intervals.Count == 0)
            {
                intervals.Add(interval);
            }
            else
            {
                for (int i = 0; i < intervals.Count; i++)
                {
                    if (intervals[i] >= interval)
                    {
                        intervals.Insert(i, interval);
                        return;
                    }
                }

                intervals.Add(interval);
            }
        }

        /// <summary>
        /// FPS比上一个低，查找下次更低的值
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="datas"></param>
        private int FindNextLeastIndex(int startIndex, List<FPSRecord> datas)
        {
            // Mirror of FindNextLargestIndex: follows a strictly falling run and returns its
            // trough. Example: Fps 60, 50, 45, 48 from index 0 returns 2.
            int leastValue = -1;
            for (int i = startIndex; i < datas.Count; i++)
            {
                if (leastValue > datas[i]?.Fps || leastValue == -1)
                {
                    leastValue = datas[i].Fps;
                }
                else
                {
                    if (i - 1 > 0)
                    {
                        return i - 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            return datas.Count - 1;
        }

        private int FindLastEqualIndex(int startIndex, List<FPSRecord> datas)
        {
            // Returns the last index of the run of records equal to datas[startIndex], or the
            // final index when the run reaches the end. Example: Fps 30, 30, 30, 40 from index 0
            // returns 2. It returns -1 only when startIndex is 0 and the next record differs; a
            // null record ends the run.
            int lastValue = datas[startIndex].Fps;
            for (int i = startIndex; i < datas.Count; i++)
            {
                if (lastValue == datas[i]?.Fps)
                {
                    lastValue = datas[i].Fps;
                }
                else
                {
                    if (i - 1 > 0)
                    {
                        return i - 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            return datas.Count - 1;
        }

        /// <summary>
        /// A record is kept only when its Fps differs from the last kept value by more than
        /// interval, compared as squares. Smaller moves are skipped without updating that
        /// reference, so slow drift is kept once it adds up past the threshold. The first record is
        /// always kept, and the loop never starts on the final one.
        /// </summary>
        private List<FPSRecord> FilterByInterval(List<FPSRecord> datas, int interval)
        {
            List<FPSRecord> result = new List<FPSRecord>();

            var lastFpsValue = datas[0].Fps;
            result.Add(datas[0]);

            for (int i = 1; i < datas.Count - 1; i++)
            {
                // Example with interval 10 and a last kept value of 60: 65 is skipped, while 72 is
                // kept and becomes the new reference.
                if ((lastFpsValue - datas[i].Fps) * (lastFpsValue - datas[i].Fps) > interval * interval)
                {
                    if (datas[i].Fps == 0)
                    {
                        // 添加0
                        result.Add(datas[i]);

                        // A zero run keeps its first record and, if it is longer than one, its
                        // last, so the chart shows the whole stretch at zero.
                        var lastEqualIndex = FindLastEqualIndex(i, datas);
                        if (lastEqualIndex == -1)
                        {
                            break;
                        }

                        if (lastEqualIndex != i)
                        {
                            // 添加终止0
                            result.Add(datas[lastEqualIndex]);
                        }
                        i = lastEqualIndex;
                    }
                    else
                    {
                        // For a nonzero jump, the end of its flat run is kept rather than the
                        // start.
                        var lastEqualIndex = FindLastEqualIndex(i, datas);
                        if (lastEqualIndex == -1)
                        {
                            break;
                        }
                        result.Add(datas[lastEqualIndex]);
                        i = lastEqualIndex;
                    }
                }
                else if (lastFpsValue - datas[i].Fps == 0)
                {
                    // 查找下一个不相等的点
                    i = FindLastEqualIndex(i, datas);
                    // Equal to the reference: i jumps to the end of the run, and only a zero run
                    // adds that end point; the reference value stays the same.
                    if (i == -1)
                    {
                        break;
                    }

                    //只有相连的0需要添加
                    if (datas[i].Fps == 0)
                    {
                        result.Add(datas[i]);
                    }
                }
                else
                {
                    // 查找下一个不相等的点
                    var sameFpsIndex = FindLastEqualIndex(i, datas);
                    if (sameFpsIndex == -1)
                    {
                        break;
                    }
                    // Change within the threshold: the whole flat run is skipped, and lastFpsValue
                    // stays on the last kept value so later drift still counts against it.
                    i = sameFpsIndex;
                    continue;
                }

                // Reached only after a record was kept or an equal run was passed.
                lastFpsValue = datas[i].Fps;
            }

            return result;
        }

        private void InitTimeRelatedInfo(TimeSpan totalTime)
        {
            // The X step starts as a sixth of the time range and is snapped down to a round value.
            // Sessions over 6 minutes are labelled in whole minutes and shorter ones in seconds,
            // with the unit labels switched to match.
            TotalTime = totalTime;

            // Tick arithmetic with long division, so sub-tick remainders are dropped.
            var xAxisUnitInterval = (MaxXValue - MinXValue) / 6;
            var xInterval = new TimeSpan(xAxisUnitInterval);
            if (TotalTime.TotalSeconds > 360)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UnitM.Visibility = Visibility.Visible;
                    UnitS.Visibility = Visibility.Collapsed;
                }));

                // Over 48 hours the step is a twentieth of the total minutes, e.g. 60 hours (3600
                // minutes) gives 180-minute steps; up to 48 hours the step is capped at 60
                // minutes. Example: a 40-minute session has a sixth of 6 m 40 s and gets 5-minute
                // steps.
                if (TotalTime.TotalHours > 48)
                {
                    int spanByMinute = (int)TotalTime.TotalMinutes / 20;
                    XInterval = new TimeSpan(0, spanByMinute, 0).Ticks;
                }
                else if (xInterval.TotalMinutes >= 60)
                {
                    XInterval = new TimeSpan(0, 60, 0).Ticks;
                }
                else if (xInterval.TotalMinutes >= 30)
                {
                    XInterval = new TimeSpan(0, 30, 0).Ticks;
                }
                else if (xInterval.TotalMinutes >= 15)
                {
                    XInterval = new TimeSpan(0, 15, 0).Ticks;
                }
                else if (xInterval.TotalMinutes >= 10)
                {
                    XInterval = new TimeSpan(0, 10, 0).Ticks;
                }
                else if (xInterval.TotalMinutes >= 5)
                {
                    XInterval = new TimeSpan(0, 5, 0).Ticks;
                }
                else
                {
                    // Reached only when the sixth is between 1 and 5 minutes, since the session
                    // exceeds 360 s; Minutes is then the whole minutes, e.g. a 7-minute session
                    // gives 70 s and a 1-minute step.
                    XInterval = new TimeSpan(0, xInterval.Minutes, 0).Ticks;
                }

                // Labels read the current MinXValue on each call and show whole minutes since the
                // first record, so 90 s after the start shows 1.
                DateTimeFormatter = (value) =>
                {
                    return ((int)new TimeSpan((long)value - MinXValue).TotalMinutes).ToString();
                };
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UnitM.Visibility = Visibility.Collapsed;
                    UnitS.Visibility = Visibility.Visible;
                }));

                // Example: a 3-minute session has a sixth of 30 s and gets 30-second steps.
                if (xInterval.TotalSeconds >= 60)
                {
                    XInterval = new TimeSpan(0, 0, 60).Ticks;
                }
                else if (xInterval.TotalSeconds >= 30)
                {
                    XInterval = new TimeSpan(0, 0, 30).Ticks;
                }
                else if (xInterval.TotalSeconds >= 15)
                {
                    XInterval = new TimeSpan(0, 0, 15).Ticks;
                }
                else if (xInterval.TotalSeconds >= 10)
                {
                    XInterval = new TimeSpan(0, 0, 10).Ticks;
                }
                else if (xInterval.TotalSeconds >= 5)
                {
                    XInterval = new TimeSpan(0, 0, 5).Ticks;
                }
                else if (xInterval.TotalSeconds >= 1)
                {
                    // Between 1 and 5 seconds the whole-second part is used: a 20-second session
                    // has a sixth of 3.33 s and gets 3-second steps.
                    XInterval = new TimeSpan(0, 0, xInterval.Seconds).Ticks;
                }
                else
                {
                    // Under a second the raw sixth is used, e.g. 0.5 s for a 3-second session; a
                    // single-record session yields 0.
                    XInterval = xAxisUnitInterval;
                }

                // Sessions over 6 seconds show whole seconds; shorter ones get one decimal, e.g.
                // 1.5.
                if (TotalTime.TotalSeconds > 6)
                {
                    DateTimeFormatter = (value) =>
                    {
                        return ((int)new TimeSpan((long)value - MinXValue).TotalSeconds).ToString();
                    };
                }
                else
                {
                    DateTimeFormatter = (value) =>
                    {
                        return new TimeSpan((long)value - MinXValue).TotalSeconds.ToString("0.0");
                    };
                }
            }

            // Visibility changes go through BeginInvoke, which queues them on the UI thread
            // without waiting.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UnitL.Visibility = Visibility.Visible;
                UnitR.Visibility = Visibility.Visible;
            }));
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers PropertyChanged is null, hence the check; the callers shown here
            // always pass an explicit name.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
