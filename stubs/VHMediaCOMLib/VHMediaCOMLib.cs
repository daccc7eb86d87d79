// Stand-in for VHMediaCOMLib, the capture engine's media COM library (game-source enumerator, web-overlay
// channel, ping tester, HRESULT codes). The engine is a host program that is not shipped: the game-source
// classes are plain stand-ins that only let the code run. The ping tester measures for real: it times TCP
// connects to the host (and port; 1935 for rtmp) of the address it is given.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

namespace VHMediaCOMLib
{
    public enum HRESULT
    {
        S_OK = 0,
        E_SUCCESS = 0,
        S_FALSE = 1,
        E_FAIL = unchecked((int)0x80004005),
        E_INVALIDARG = unchecked((int)0x80070057),
        E_OUTOFMEMORY = unchecked((int)0x8007000E),
    }

    /// <summary>Enumerates the running games the engine can capture (no engine here: nothing found).</summary>
    public class XSplitGameSourceEnum
    {
        public string UniqueID { get; set; }

        public string EnumUpdate(uint pid = 0)
        {
            return string.Empty;
        }
    }

    /// <summary>The engine's in-game web-overlay channel (no engine here: connects to nothing).</summary>
    public class XSplitGameSourceWebOverlay
    {
        public void ChannelConnect(string name, uint pid, ulong handle, int mode, uint width, uint height, object callback, string uniqueId)
        {
        }
    }

    /// <summary>
    /// Pings addresses in the background, one test per id. Each ping is a TCP connect to the address's
    /// host; a ping that fails or takes longer than the timeout counts as an error and weighs in the
    /// average with the full timeout.
    /// </summary>
    public class XSplitPingTester
    {
        private class PingTest
        {
            public string Host;
            public int Port;
            public int Timeout;
            public int Interval;
            public volatile bool Stopped;
            public uint NumPings, NumTimedOut, NumError, NumResponses, TotalPingTime, Lowest = uint.MaxValue, Highest;
            public double SumWeighted;
            public readonly List<double> Samples = new List<double>();
        }

        private readonly Dictionary<string, PingTest> _tests = new Dictionary<string, PingTest>();

        public void Start(string id, string url, int timeout, int interval)
        {
            var test = new PingTest { Timeout = Math.Max(timeout, 1), Interval = interval > 0 ? interval : 100 };
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                test.Host = uri.Host;
                test.Port = uri.IsDefaultPort || uri.Port <= 0 ? (uri.Scheme.StartsWith("rtmp", StringComparison.OrdinalIgnoreCase) ? 1935 : 80) : uri.Port;
            }
            else
            {
                test.Host = url;
                test.Port = 1935;
            }
            lock (_tests)
            {
                Stop(id);
                _tests[id] = test;
            }
            new Thread(() => Run(test)) { IsBackground = true }.Start();
        }

        private static void Run(PingTest test)
        {
            while (!test.Stopped)
            {
                var watch = Stopwatch.StartNew();
                bool ok = false;
                bool timedOut = false;
                try
                {
                    using (var client = new TcpClient())
                    {
                        var connect = client.BeginConnect(test.Host, test.Port, null, null);
                        if (connect.AsyncWaitHandle.WaitOne(test.Timeout))
                        {
                            client.EndConnect(connect);
                            ok = true;
                        }
                        else
                        {
                            timedOut = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
                watch.Stop();
                var ms = (uint)watch.ElapsedMilliseconds;
                lock (test)
                {
                    if (test.Stopped)
                    {
                        return;
                    }
                    test.NumPings++;
                    if (ok)
                    {
                        test.NumResponses++;
                        test.TotalPingTime += ms;
                        test.Lowest = Math.Min(test.Lowest, ms);
                        test.Highest = Math.Max(test.Highest, ms);
                        test.Samples.Add(ms);
                        test.SumWeighted += ms;
                    }
                    else
                    {
                        if (timedOut) test.NumTimedOut++; else test.NumError++;
                        test.SumWeighted += test.Timeout;
                    }
                }
                Thread.Sleep(test.Interval);
            }
        }

        public void GetStats(string id, out uint numPings, out uint numTimedOut, out uint numError, out uint numResponses, out uint totalPingTime, out uint lowest, out uint highest, out float average, out float jitter)
        {
            PingTest test;
            lock (_tests)
            {
                _tests.TryGetValue(id, out test);
            }
            numPings = numTimedOut = numError = numResponses = totalPingTime = lowest = highest = 0;
            average = jitter = 0;
            if (test == null)
            {
                return;
            }
            lock (test)
            {
                numPings = test.NumPings;
                numTimedOut = test.NumTimedOut;
                numError = test.NumError;
                numResponses = test.NumResponses;
                totalPingTime = test.TotalPingTime;
                lowest = test.NumResponses > 0 ? test.Lowest : 0;
                highest = test.Highest;
                average = test.NumPings > 0 ? (float)(test.SumWeighted / test.NumPings) : test.Timeout;
                double diffs = 0;
                for (int i = 1; i < test.Samples.Count; i++)
                {
                    diffs += Math.Abs(test.Samples[i] - test.Samples[i - 1]);
                }
                jitter = test.Samples.Count > 1 ? (float)(diffs / (test.Samples.Count - 1)) : 0;
            }
        }

        public void Stop(string id)
        {
            lock (_tests)
            {
                PingTest test;
                if (_tests.TryGetValue(id, out test))
                {
                    test.Stopped = true;
                    _tests.Remove(id);
                }
            }
        }
    }
}
