/*
 * Wraps a COM game-capture engine as a singleton. It creates the engine and its helper objects,
 * reads and writes engine settings through string property paths, and turns engine callbacks into
 * flags, events and in-game notifications. Every property read or write runs on a thread-pool task
 * under a one-slot semaphore, so those accesses are serialized. InitlizeAsync must run first:
 * until then, and after Cleanup, the property helpers return null or false. Recording and
 * streaming start by setting an output path and flipping an enable property, and the stream-event
 * handler tracks the state that follows. Snapshots, device lists and capture-card routing build on
 * the same helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using System.Windows;
using VHMediaCOMLib;
using XSplitGameCasterLib;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Native.NativeWrapper;
using System.Xml;
using DirectShowLib;
using System.Collections.Concurrent;
using System.Windows.Interop;
using System.Windows.Media;
using Ixtelin.GameCaster.Common;
using System.Windows.Media.Imaging;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Models.Native;
using System.Net.Http.Headers;
using Ixtelin.GameCaster.Models.InGame;
using XSplitServicesFrameworkLib;
using Ixtelin.GameCaster.Native;
using System.Threading;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.InputInterface;
using static Ixtelin.GameCaster.Native.NativeWrapper.Kernel32;
using System.Drawing;
using System.Windows.Media.Effects;
using Microsoft.Win32.SafeHandles;

namespace Ixtelin.GameCaster
{
    public class XSplitGameCasterEx : SingletonBase<XSplitGameCasterEx> 
    {
        #region Params

        /// <summary>
        /// Created with one slot and a maximum of one, so it acts as an async mutex. It is held
        /// around every engine property read and write, around object creation in
        /// InitXsplitGameCaster, and around the release of the COM objects in Cleanup.
        /// </summary>
        private SemaphoreSlim gameCasterSemaphoreSlim;     
        /// <summary>
        /// Created from a fixed CLSID and unlocked before the engine object is created. The
        /// reference is kept for the life of the instance.
        /// </summary>
        private IVHFilterUnlock mediaLibUnlock;
        /// <summary>
        /// The engine object. It is null before initialization and again after Cleanup. The
        /// property helpers copy it into a local first, so a call already under way keeps using the
        /// object it started with even if Cleanup sets the field to null.
        /// </summary>
        private XSplitGameCaster _gamecasterObj;       
        /// <summary>
        /// The frame-callback object for the current snapshot. CaptureImage replaces it with a new
        /// instance on every call.
        /// </summary>
        private XSplitGameSourceWebOverlayCustomObj xbocc;              
        /// <summary>
        /// The overlay channel CaptureImage uses to attach to a game window. It is created only by
        /// the full (non-simplified) initialization, so snapshots depend on that path.
        /// </summary>
        private XSplitGameSourceWebOverlay xboc;                  
        /// <summary>
        /// Receives bandwidth, stream and overlay events and is handed to the engine under the
        /// object name "callback". It stays null in simplified mode, and the start methods
        /// dereference it.
        /// </summary>
        private XSplitGameCasterCallbackObj callbackObj;               
        /// <summary>
        /// Game-source enumerator that CheckGameHandle refreshes for a pid before each game-list
        /// query. Like the overlay, it exists only after the full initialization.
        /// </summary>
        private XSplitGameSourceEnum xsplitGameSourceEnum;             
        private XSplitServicesMgr streamServiceMgr;               
        /// <summary>
        /// Streaming delay in milliseconds from the last SetStreamingDelayAsync call. When it is
        /// above zero, StopStreamingAsync writes the disable property a second time.
        /// </summary>
        private int _delay;
        /// <summary>
        /// Busy flag for CaptureImage. While it is set, a second capture returns Busy at once
        /// instead of waiting.
        /// </summary>
        private bool isCapturing = false;
        /// <summary>
        /// The last custom-id string written by GeneralCustomId. It is used only to log changes and
        /// is cleared when recording or streaming stops.
        /// </summary>
        private string _customId = null;
        const string constAutomatic = "automatic";
        //唯一Id
        const string uniqueId = "{3744D37F-8E3D-4371-99AE-A6C743D6DDDB}";
        /// <summary>
        /// Filled by callbackObj_OverlayEvent from "oncameraaspect" events. OpenWebcamAsync polls
        /// these until one of them is non-zero.
        /// </summary>
        int cameraWidth = 0;
        int cameraHeight = 0;
        /// <summary>
        /// Tick count taken just after the snapshot channel connects. The frame callback rejects
        /// any frame while this is 0 and any frame stamped earlier than it, so stale frames are
        /// never saved.
        /// </summary>
        private uint lastSnapshotRequestTick = 0;
        /// <summary>
        /// Server end of the pipe that receives the process's redirected standard error. It is kept
        /// so Cleanup can dispose it.
        /// </summary>
        AnonymousPipeServerStream xsplitLogStream = null;
        /// <summary>
        /// File writer behind PrintLog. While it is null, PrintLog drops messages silently.
        /// </summary>
        StreamWriter logWriter = null;
        /// <summary>
        /// Id of the most recent StartStreaming call. The delayed success check compares against
        /// it, so only the latest start is judged.
        /// </summary>
        Guid lastStreamId = Guid.Empty;
        /// <summary>
        /// The rtmp status code from the most recent rtmpcmd event. Each stream start clears it. If
        /// it is still empty two minutes later, CheckWhetherStreamSuccess treats the start as
        /// failed.
        /// </summary>
        string lastStreamCode = null;
        IGamecasterLogger _loger = null;
        /// <summary>
        /// Caches game names by pid: GetXsplitGame fills it on the first successful lookup and
        /// Cleanup clears it.
        /// </summary>
        private ConcurrentDictionary<int, string> cacheGameNames = new ConcurrentDictionary<int, string>();

        public bool IsStreaming { get; private set; }
        public bool IsRecording { get; private set; }
        /// <summary>
        /// True only while StartRecordingAsync is running. IsRecording, by contrast, becomes true
        /// only when the engine later reports recstarted.
        /// </summary>
        public bool IsStartingRecording { get; private set; }
        public bool IsStopingRecording { get; private set; }
        public VolumeStatus SpeakerStatus { get; private set; }
        public VolumeStatus MicStatus { get; private set; }
        /// <summary>
        /// Set by the strmstarting event and cleared by stop or failure events.
        /// CheckWhetherStreamSuccess and the recstrmstopped handling both depend on it.
        /// </summary>
        public bool IsStreamingStarting { get; private set; }

        /// <summary>
        /// When the target pid equals ConsoleViewPid, GetXsplitGame compares this against each
        /// entry's hwnd attribute to choose the window handle. ConsoleViewOutputWnd is the fallback
        /// match.
        /// </summary>
        public string ConsoleViewPortHandle { get; internal set; }

        public string ConsoleViewOutputWnd { get; internal set; }

        public int ConsoleViewPid { get; internal set; }

        /// <summary>
        /// Raised with the output file path when the engine reports filerecording with a non-empty
        /// code.
        /// </summary>
        public event EventHandler<string> RecordingStart;

        private void RaiseRecordingStart(string filePath)
        {
            RecordingStart?.Invoke(this, filePath);
        }

        /// <summary>
        /// Raised for every engine stream event after the handler has processed it. Listeners may
        /// receive substituted arguments, such as a synthetic rtmpError.
        /// </summary>
        public event EventHandler<StreamEventArgs> StreamEvent;
        private void RaiseStreamEvent(StreamEventArgs e)
        {
            StreamEvent?.Invoke(this, e);
        }

        #endregion

        #region Constructors

        public XSplitGameCasterEx()
        {
            // Both volume status objects exist from construction, so the audio setters can update
            // them without null checks.
            SpeakerStatus = new VolumeStatus();
            MicStatus = new VolumeStatus();
            gameCasterSemaphoreSlim = new SemaphoreSlim(1, 1);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// 初始化
        /// </summary>
        public async Task InitlizeAsync(IGamecasterLogger logger, bool simplify = false)
        {
            // The four property writes below run after the COM objects exist but before
            // _gamecasterObj.Init(). A write attempted before InitXsplitGameCaster would only
            // return false, because the engine would still be null.
            _loger = logger;
            await InitXsplitGameCaster(simplify);

            await SetGamecasterProperty("hotkey\\overlay-enable", "0");
            await SetGamecasterProperty("hotkey\\others-enable", "0");
            await SetGamecasterProperty("custom\\tracking-enable", "0");
            await SetGamecasterProperty("custom\\capture-enable", "0");

            // Simplified mode disables the engine's own casting and skips the callback,
            // enumerator, overlay and services manager. Recording, streaming, game polling and
            // snapshots therefore need the full path.
            if (simplify)
            {
                await SetGamecasterProperty("game\\unique-id", uniqueId);
                await SetGamecasterProperty("custom\\gamecaster-enable", "0");
                _loger?.PrintLog("gamecasterObj.Init 0");
                await Task.Run(() => 
                {
                    // Init runs on a thread-pool thread so the caller is not blocked. It runs
                    // outside the semaphore because only the helper calls take it.
                    _gamecasterObj.Init();
                });
                _loger?.PrintLog("gamecasterObj.Init 1");
            }
            else
            {
                await SetGamecasterProperty("game\\unique-id", uniqueId);
                await SetGamecasterProperty("custom\\watermark-enable", "0");
               
                // In the full path the custom hook is enabled and the camera turned off before
                // Init. HTML, preview-fps and preview camera id are written after Init.
                XSplitGameSource32Wrapper.XSplitGameSource_EnableCustomHook(true);
                await SetGamecasterProperty("camera\\enable", "0");
                
                _loger?.PrintLog("gamecasterObj.Init 0");
                await Task.Run(() =>
                {
                    _gamecasterObj.Init();
                });
                _loger?.PrintLog("gamecasterObj.Init 1");

                await SetGamecasterProperty("custom\\html-enable", "0");
                await SetGamecasterProperty("camera\\preview-fps", "30");
                await SetGamecasterProperty("camera\\preview-vcamid", "razercam");

                // The services manager is created from a fixed CLSID only in full mode and takes
                // its configuration from FPSService.
                streamServiceMgr = (XSplitServicesMgr)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("47EBEBBA-6783-4A6E-80D7-B6E6C84BD5F0")));
                streamServiceMgr.Configuration = FPSService.Instance.XConfiguration;
                
                _loger?.PrintLog("Initlize XsplitGameCasterEx");
            }
        }

        private Task InitlizeXsplitLogAsync(string logName)
        {
            // Deletes any existing log file, opens a new auto-flushing writer, and then sets up
            // the stderr redirect. If opening the file fails, the error goes to the injected
            // logger and the pipe is still created, but PrintLog drops lines because the writer
            // stays null.
            return Task.Run(() => 
            {
                try
                {
                    if (File.Exists(logName))
                    {
                        File.Delete(logName);
                    }
                    logWriter = new StreamWriter(logName);
                    logWriter.AutoFlush = true;
                }
                catch (Exception ex)
                {
                    _loger?.PrintLog($"Casterlog Error {ex}");
                }
                xsplitLogStream = InitlizeXsplitLog();
            });           
        }

        /// <summary>
        /// 初始化XsplitGameCaster
        /// </summary>
        private async Task InitXsplitGameCaster(bool simplify)
        {
            // Creation happens under the semaphore so no property call can run against a
            // half-built set of objects.
            await gameCasterSemaphoreSlim.WaitAsync();
            try
            {
                await Task.Run(() =>
                {
                    // Every COM object here is created from a fixed CLSID through Activator. The
                    // unlock call comes before the engine object is created.
                    mediaLibUnlock = (IVHFilterUnlock)Activator.CreateInstance(
                        Marshal.GetTypeFromCLSID(new Guid("B5B48E4D-5B30-44AB-939C-2981D92907D8")));
                    mediaLibUnlock.special_unlock("ixtelin", "UNLOCK-KEY-PLACEHOLDER");                       
                    _gamecasterObj = (XSplitGameCasterLib.XSplitGameCaster)Activator.CreateInstance(
                        Marshal.GetTypeFromCLSID(new Guid("7736A553-1299-4981-98A3-7D8FFF3676B1")));

                    if (!simplify)
                    {
                        xsplitGameSourceEnum = (XSplitGameSourceEnum)Activator.CreateInstance(Marshal.GetTypeFromCLSID(
                        new Guid("EE3CE4DC-3122-4B46-A1E9-91EF05F3B832")));
                        xboc = (XSplitGameSourceWebOverlay)Activator.CreateInstance(Marshal.GetTypeFromCLSID(
                            new Guid("5247CFAE-966E-4D7B-A795-C3094033BABD")));

                        // The handlers are attached before the callback object is handed to the
                        // engine, so no event arrives at an unsubscribed object.
                        callbackObj = new XSplitGameCasterCallbackObj();
                        callbackObj.StreamBandwidthUsage += callbackObj_StreamBandwidthUsageCallback;
                        callbackObj.StreamEvent += callbackObj_StreamEvent;
                        callbackObj.OverlayEvent += callbackObj_OverlayEvent;
                        _gamecasterObj.set_Object("callback", callbackObj);
                    }                                           
                });               
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown to InitlizeAsync. The finally block still
                // releases the semaphore.
                _loger?.PrintLog($"InitXsplitGameCaster EX:{ex}");
                throw ex;
            }
            finally 
            {
                gameCasterSemaphoreSlim.Release();
            }           
        }

        private AnonymousPipeServerStream InitlizeXsplitLog()
        {
            // Creates an outbound, inheritable anonymous pipe and installs its write handle as the
            // process's standard error. Anything written to stderr then arrives at the client end,
            // which a background thread copies into the log. Any failure disposes the pipe and
            // returns null.
            var writeHandle = new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.Inheritable);
            try
            {
                var safeAnonymousPipeHandle = writeHandle.SafePipeHandle;
                // SetStdHandle changes standard error for the whole process. The raw handle is
                // passed without adding a reference, so the returned server stream must stay alive
                // while stderr is in use; Cleanup disposes it.
                var setStdHandleSuccessfully = Kernel32.SetStdHandle(Kernel32.StandardDevice.Error, safeAnonymousPipeHandle.DangerousGetHandle());
                if (!setStdHandleSuccessfully)
                {
                    PrintLog($"stderr redirect failed");
                    writeHandle.Dispose();
                    return null;
                }
                PrintLog($"stderr redirect OK");
                // The thread is a background thread, so the read loop never keeps the process
                // alive on exit. The client handle is passed as the thread start argument.
                var stdErrReaderThread = new Thread(clientSafePipeHandle => RunRedirectPipeToTraceOutputLoop((SafePipeHandle)clientSafePipeHandle))
                {
                    IsBackground = true,
                    Name = "StdErrToTraceRedirectLoop",
                };
                PrintLog($"stderr reader thread starting");
                stdErrReaderThread.Start(writeHandle.ClientSafePipeHandle);
                return writeHandle;
            }
            catch (Exception)
            {
                writeHandle.Dispose();
                return null;
            }
        }

        private void RunRedirectPipeToTraceOutputLoop(SafePipeHandle clientSafePipeHandle)
        {
            PrintLog($"stderr reader thread started");
            try
            {
                using (clientSafePipeHandle)
                using (var reader = new StreamReader(new AnonymousPipeClientStream(PipeDirection.In, clientSafePipeHandle)))
                {
                    PrintLog($"stderr read loop started");
                    string line;
                    while (!clientSafePipeHandle.IsClosed && !clientSafePipeHandle.IsInvalid && (line = reader.ReadLine()) != null)
                    {
                        PrintLog($"stderr: {line}");
                    }
                    PrintLog($"stderr read loop ended");
                }
            }
            finally
            {
                PrintLog($"stderr reader thread ending");
            }
        }

        private void PrintLog(string log)
        {
            // Appends the message with a local timestamp to the redirect log file. Empty messages
            // are dropped, and so is everything logged before the writer exists.
            if(string.IsNullOrEmpty(log))
            {
                return;
            }
            
            // The field is copied to a local first, so a concurrent Cleanup setting it to null
            // cannot cause a null dereference mid-call. Write failures go to the injected logger
            // instead.
            var currLogWriter = logWriter;
            if (currLogWriter == null)
            {
                return;
            }

            try
            {
                currLogWriter.WriteLine($"{log}  {DateTime.Now}"); 
            }
            catch (Exception ex)
            {
                _loger?.PrintLog($"xPrintLog {log} {ex}");
            }
        }

        private async void callbackObj_OverlayEvent(object sender, OverlayEventArgs e)
        {
            var currEvent = e.Event;
            if (currEvent == "oncameraaspect")
            {
                await FPSManagerWrapper.NotifyInGameAsync("OverlayEvent", e);
                var data = e.Code.Split(new char[] { ',' });
                if (data == null || data.Length < 2)
                {
                    return;
                }
                CultureInfo culture = CultureInfo.GetCultureInfo("en");
                cameraWidth = (int)Double.Parse(data[0], culture.NumberFormat);
                cameraHeight = (int)Double.Parse(data[1], culture.NumberFormat);
            }
        }

        #endregion

        #region Common Methods
        public async Task Cleanup() //销毁XsplitGameCaster
        {
            // Runs in a fixed order: clear the name cache, end any CheckGameHandle loop, close
            // both webcam previews while the engine still exists, release the COM objects under
            // the semaphore, and finally dispose the stderr pipe and log writer. Afterward the
            // engine is null, so later property calls return null or false.
            try
            {
                _loger?.PrintLog("Caster Cleanup0");
                cacheGameNames.Clear();
                StopCheckGameList();
                await CloseWebcam();
                await CloseWebcamInGame();
                _loger?.PrintLog("Caster Cleanup0.1");
                // The semaphore is held while the overlay and engine are released, so an in-flight
                // property call never runs against an object being freed.
                await gameCasterSemaphoreSlim.WaitAsync();
                await Task.Run(() =>
                {
                    if (xboc != null)
                    {
                        Marshal.ReleaseComObject(xboc);
                        xboc = null;
                    }
                    _loger?.PrintLog("Caster Cleanup0.2");
                    if (_gamecasterObj != null)
                    {
                        Marshal.ReleaseComObject(_gamecasterObj);
                        _gamecasterObj = null;
                    }
                    _loger?.PrintLog("Caster Cleanup0.3");
                });

                gameCasterSemaphoreSlim.Release();
                _loger?.PrintLog("Caster Cleanup0.4");
                await Task.Run(() =>
                {
                    if (xsplitLogStream != null)
                    {
                        GC.KeepAlive(xsplitLogStream);
                        xsplitLogStream.Dispose();
                        xsplitLogStream = null;
                    }
                    if (logWriter != null)
                    {
                        logWriter.Flush();
                        logWriter.Dispose();
                        logWriter = null;
                    }
                });
                _loger?.PrintLog("Caster Cleanup1");
            }
            catch (Exception ex)
            {
                // A count of zero means the semaphore is still taken, so it is released here.
                // Later calls then do not block forever after a failed cleanup.
                if (gameCasterSemaphoreSlim.CurrentCount == 0)
                {
                    gameCasterSemaphoreSlim.Release();
                }
                FPSService.Instance.PrintLog("XsplitGameCasterEx Clieanup Ex" + ex);
            }
        }

        /// <summary>
        /// 获取唯一标识的游戏
        /// </summary>
        public async Task<XsplitGame> GetXsplitGame(int pid)
        {
            // Picks one capture entry for the pid: the newest by lastframets that has a window
            // name, or else the newest overall. The name falls back to the process name, passes
            // through the two rename helpers, is fixed for the console-view pid, and is finally
            // replaced by a cached or looked-up name. Returns null for a negative pid or when no
            // entries match.
            if (pid < 0)
            {
                return null;
            }

            var result = await SingletonBase<XSplitGameCasterEx>.Instance.GetXsplitGames(pid);
            if (result != null && result.Count > 0)
            {
                // Example: entries with lastframets 5 (no name) and 3 (named "Game") sort as [5,
                // 3]. The first entry with a name is the one at 3, so that entry is returned.
                var listGame = result.OrderByDescending(m => m.lastframets).ToList();
                XsplitGame temp = listGame.FirstOrDefault(m => { return !string.IsNullOrEmpty(m.wndname); });
                if (temp == null)
                {
                    temp = listGame[0];
                }
                string gameName;
                if (string.IsNullOrEmpty(temp.wndname))
                {
                    // This is reached only when no entry has a window name. GetProcessById throws
                    // if the process has exited, and that exception reaches the caller.
                    var currProccess = Process.GetProcessById(int.Parse(temp.pid));
                    if (currProccess != null)
                    {
                        temp.wndname = currProccess.ProcessName;
                    }
                }                               
                // LolSpecialHandle runs first and records its result in lastGameName on every
                // call. SpecialGameHandle then trims the title.
                temp.wndname = LolSpecialHandle(temp.wndname);
                temp.wndname = SpecialGameHandle(temp.wndname);
                // For the console-view process, the handle comes from the entry whose hwnd matches
                // the viewport handle, or else the output window. The name is replaced by a fixed
                // title either way.
                if (pid == ConsoleViewPid)
                {
                    var console = listGame.FirstOrDefault(m => m.hwnd == ConsoleViewPortHandle);
                    if (console != null)
                    {
                        temp.handle = console.handle;
                    }
                    else
                    {
                        console = listGame.FirstOrDefault(m => m.hwnd == ConsoleViewOutputWnd);
                        if (console != null)
                        {
                            temp.handle = console.handle;
                        }
                    }
                    temp.wndname = "Ixtelin Cortex Gamecaster";
                }
                // A cached name overrides everything above. Otherwise FPSService is asked, and
                // only a non-empty answer is cached, so an empty answer is retried on the next
                // call.
                if (cacheGameNames.TryGetValue(pid, out gameName))
                {
                    temp.wndname = gameName;
                }
                else
                {
                    gameName = await FPSService.Instance.GetGameNameFromCortex(pid);
                    if (!string.IsNullOrEmpty(gameName))
                    {
                        temp.wndname = gameName;
                        cacheGameNames.TryAdd(pid, gameName);
                    }
                }                              
                
                return temp;
            }
            return null;
        }

        private string SpecialGameHandle(string wndname)
        {
            // Titles that start with a fixed six-character prefix, compared case-insensitively,
            // are cut down to that prefix so any suffix is dropped. Null passes through unchanged.
            if (wndname == null)
            {
                return null;
            }
            if(wndname.ToLower().StartsWith("arma 3"))
            {
                return wndname.Substring(0, 6);
            }
            return wndname;
        }

        /// <summary>
        /// Holds the value LolSpecialHandle returned on its previous call. Its rename decision
        /// reads it.
        /// </summary>
        string lastGameName = null;
        private string LolSpecialHandle(string gameName)
        {
            // Renames titles through a fixed three-entry table. If the incoming title is the fixed
            // client title and the previous result was one of the table's target names, that
            // previous name is kept. Otherwise a title equal to a source name becomes its target.
            // Whatever is returned is stored for the next call.
            var list = new List<Tuple<string, string>>();
            list.Add(new Tuple<string, string>("PVP.net Client", "League of Legends"));
            list.Add(new Tuple<string, string>("Garena-LOL", "Garena-League of Legends"));
            list.Add(new Tuple<string, string>("PVP.net 客户端", "英雄联盟"));
            if (gameName == "League of Legends (TM) Client" && lastGameName!=null)
            {
                var tempName = list.FirstOrDefault(m => m.Item2 == lastGameName);
                if (tempName != null)
                {
                    gameName = lastGameName;
                }
            }
            else
            {
                var tempName = list.FirstOrDefault(m => m.Item1==gameName);
                if (tempName != null)
                {
                    gameName = tempName.Item2;
                }
            }
            lastGameName = gameName;
            return gameName;
        }

        /// <summary>
        /// 获取游戏
        /// </summary>
        public async Task<List<XsplitGame>> GetXsplitGames(int pid)
        {
            // Reads the engine's "game\list" XML and returns a new object for each child of the
            // root's first child whose pid attribute parses to the requested pid. Returns null
            // when the property is empty or the root has no child, and an empty list when nothing
            // matches.
            var returnData = new List<XsplitGame>();
            var propertyResult = await GetGameCasterProperty("game\\list"); 
            if (string.IsNullOrEmpty(propertyResult))
            {
                return null;
            }
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading never fetches external DTDs or entities referenced by the
            // XML.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(propertyResult);
            _loger?.PrintLog($"gamelist:---------------{propertyResult}");
            XmlElement propertyitems = (XmlElement)xmlDoc.FirstChild.FirstChild;
            if (propertyitems== null)
            {
                return null;
            }
            XmlElement temp = propertyitems;
            while(temp!= null)
            {
                // The next sibling is captured before the current node is processed. The loop then
                // advances by assigning it and stops after the last sibling, where the captured
                // value is null.
                temp = (XmlElement)(propertyitems.NextSibling);
                int tempPid;
                if (int.TryParse(propertyitems.GetAttribute("pid"), out tempPid) && tempPid== pid)
                {
                    var currItem = new XsplitGame();
                    currItem.flags = propertyitems.GetAttribute("flags");
                    // Numeric attributes go through ConvertToDouble, so missing or malformed
                    // values become 0. An entry without lastframets therefore sorts last in
                    // GetXsplitGame.
                    currItem.fpsCapture = ConvertToDouble(propertyitems.GetAttribute("fpsCapture"));
                    currItem.fpsRender = ConvertToDouble(propertyitems.GetAttribute("fpsRender"));
                    currItem.GapiType = propertyitems.GetAttribute("GapiType");
                    currItem.handle = propertyitems.GetAttribute("handle");
                    currItem.height = propertyitems.GetAttribute("height");
                    currItem.hwnd = propertyitems.GetAttribute("hwnd");
                    currItem.lastframets = ConvertToDouble(propertyitems.GetAttribute("lastframets"));
                    currItem.pid = propertyitems.GetAttribute("pid");
                    currItem.width = propertyitems.GetAttribute("width");
                    currItem.wndname = propertyitems.GetAttribute("wndname");
                    returnData.Add(currItem);
                }
                propertyitems = temp;
            }
            
            return returnData;
        }

        private double ConvertToDouble(string str)
        {
            double result;
            if (Double.TryParse(str, out result))
            {
                return result;
            }
            return 0d;
        }

        private string _waterMarkImagePath;

        public async Task SetWatermarkAsync(string waterMarkImagePath,WatermarkPosition waterPosition)
        {
            // Builds a single-item <ingame> XML for the image and writes it to game\ingame. The
            // path is kept in _waterMarkImagePath.
            _waterMarkImagePath = waterMarkImagePath;
            var template = @"<ingame>
   <item file=""{0}"" config="""" pos=""{1}"" visible=""1"" keep-aspect=""1"" />
</ingame>";
            // The default position gives StartX, StartY, EndX and EndY in the same order as the
            // formatted values below.
            string temp = "0.64,0.79,1,1";
            if (waterPosition != null)
            {
                // Invariant culture keeps the decimal separator a dot. A comma decimal separator
                // would otherwise add extra comma-separated fields to pos.
                temp = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", waterPosition.StartX, waterPosition.StartY, waterPosition.EndX, waterPosition.EndY);
            }

            var xml = string.Format(template, waterMarkImagePath, temp);
            await SetGamecasterProperty("game\\ingame", xml);
        }

        public async Task SetBRBAsync(string imagePath)
        {
            // The no-game image covers the whole frame (0,0,1,1) and keeps its aspect ratio.
            // Whether it shows is controlled separately by game\nogame-enable.
            var template = @"<nogame>
   <item file=""{0}"" config="""" pos=""0,0,1,1"" visible=""1"" keep-aspect=""1""  />
</nogame>";
            var xml = string.Format(template, imagePath);
            await SetGamecasterProperty("game\\nogame", xml);
        }

        bool isBRBShowed = false;
        int currentPid;

        public async Task ShowHideBRB(bool isShow)
        {
            // Does nothing when the requested state matches the last one set here. When hiding the
            // image during a recording or stream, it waits one second before writing.
            if (isBRBShowed == isShow)
            {
                return;
            }
            if (!isShow)
            {
                if (IsRecording || IsStreaming)
                {
                    await Task.Delay(1000);
                }
            }
            await SetGamecasterProperty("game\\nogame-enable", isShow ? "1" : "0");
            isBRBShowed = isShow;
            _loger?.PrintLog("ShowHideBRB");
        }

        public async void GeneralCustomId(XsplitGame xsplitGame)
        {
            // Runs as async void, so all failures are caught and logged here, including int.Parse
            // on a non-numeric pid. Setting currentPid also ends a CheckGameHandle loop running
            // for a different pid.
            try
            {
                currentPid = int.Parse(xsplitGame.pid);
                // Example: pid "1234" and handle "5678" produce pid="1234" handle="5678".
                var customId = $"pid=\"{xsplitGame.pid}\" handle=\"{xsplitGame.handle}\"";
                if (_customId != customId)
                {
                    _loger?.PrintLog($"CustomId Changed:{customId}");
                }
                await SetGamecasterProperty("game\\custom-id", customId);
                _customId = customId;
            }
            catch (Exception ex)
            {
                _loger?.PrintLog($"GeneralCustomId Ex:{ex}");
            }
        }

        #endregion

        #region Capturing

        public async Task SetRecordingAutomodeConfig(List<Encoder> encoderList)
        {           
            // The x264 flag is 1 only for a pro activation, and, when a list is given, only if it
            // contains x264. The openh264 flag is 1 unless the given list lacks openh264. Example:
            // a non-pro activation with the list [openh264] gives x264="0" openh264="1".
            var actInfo = await FPSService.Instance.GetActivationInfo();
            bool isPro = actInfo != null && actInfo.IsPro;
            bool isBasic = true;
            if (encoderList!=null)
            {
                isPro = isPro && encoderList.Exists(m => m == Encoder.x264);
                isBasic = isBasic && encoderList.Exists(m => m == Encoder.openh264);
            }
            
            var xmlData = string.Format(@"<configuration><pingtest enable=""1"" maxcount=""4"" maxerrors=""10"" maxduration=""2500"" threshold720=""100"" repeat=""1"" /><bwtest enable=""0"" duration=""5000"" params="""" /><cputest duration=""5000"" /><codec x264=""{0}"" quicksync=""1"" nvenc=""1"" vce=""1"" openh264=""{1}"" /></configuration>",
                isPro ? "1" : "0",isBasic ? "1" : "0");

            await SetGamecasterProperty("recording\\automode-config", xmlData);
        }

        private List<string> cacheEncoderList = new List<string>();

        public async Task<List<string>> GetEncoderListAsync()
        {
            try
            {
                _loger?.PrintLog("GetEncoderList:--1");
                // The engine returns one comma-separated string. The raw names are cached for
                // EncoderNameToInternal, and the caller gets the public names with duplicates
                // removed. Any failure is logged and returns null.
                var xml = await GetGameCasterProperty("encoder-name-list-avail");
                _loger?.PrintLog("GetEncoderList:--2" + xml);
                if (string.IsNullOrEmpty(xml))
                {
                    return null;
                }
                var data = xml.Split(new char[] { ',' });
                if (data == null)
                {
                    return null;
                }
                cacheEncoderList = data.ToList();
                return EncoderListToPublich(cacheEncoderList);
            }catch (Exception ex)
            {
                _loger?.PrintLog("GetEncoderList Error:"+ex);
                return null;
            }
        }

        public async Task<string> GetGameCasterProperty(string parameter, bool printLog = true)
        {           
           // Returns null when there is no engine. Otherwise the engine's indexer is read on a
           // thread-pool task while holding the semaphore. Exceptions are logged and rethrown, and
           // the semaphore is always released. printLog suppresses only the first and last log
           // lines.
           var gamecasterObj = _gamecasterObj;
            if (gamecasterObj == null)
            {
                return null;
            }
            string result = null;
            if (printLog)
            {
                _loger?.PrintLog($"GetGameCasterProperty0---[Parameter:{parameter}]");
            }
            await gameCasterSemaphoreSlim.WaitAsync();
            _loger?.PrintLog($"GetGameCasterProperty0.5---[Parameter:{parameter}]]");
            try
            {
                await Task.Run(() => { result = gamecasterObj[parameter]; });
            }
            catch (Exception ex)
            {
                _loger?.PrintLog($"GetGameCasterProperty Ex ：{ex}");
                throw ex;
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }
            if (printLog)
            {
                _loger?.PrintLog($"GetGameCasterProperty1---[Parameter:{parameter}]---[Result:{result}]");
            }
            return result;
        }

        public async Task<object> GetGameCasterObject(string objName)
        {
            // Same pattern as GetGameCasterProperty, but for a named COM object. Returns null when
            // no engine exists and rethrows failures after logging them.
            var temp = _gamecasterObj;
            if (temp == null)
            {
                return null;
            }
                   
            object result = null;
            _loger?.PrintLog($"GetGameCasterObject0---[ObjName:{objName}]");
            await gameCasterSemaphoreSlim.WaitAsync();
            _loger?.PrintLog($"GetGameCasterObject0.5---[ObjName:{objName}]");
            try
            {
                await Task.Run(() => { result = temp.get_Object(objName); });
            }
            catch (Exception ex)
            {
                _loger?.PrintLog($"GetGameCasterObject Ex ：{ex}");
                throw ex;
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }
            _loger?.PrintLog($"GetGameCasterObject1---[ObjName:{objName}]---[Result:{result}]");
            return result;
        }

        public async Task<bool> SetGamecasterProperty(string parameterName, string value)
        {
            // Returns false only when no engine exists, and true after the write succeeds. A
            // failing write is logged and rethrown. The volume and speaker setters use this result
            // to decide whether to update their cached status.
            var temp = _gamecasterObj;
            if (temp == null)
            {
                return false;
            }
            try
            {
                _loger?.PrintLog($"SetGamecasterProperty0---[Parameter:{parameterName}]---[Value:{value}]");
                await gameCasterSemaphoreSlim.WaitAsync();
                _loger?.PrintLog($"SetGamecasterProperty0.5---[Parameter:{parameterName}]---[Value:{value}]");
                await Task.Run(() => { temp[parameterName] = value; });
            }
            catch (Exception ex)
            {
                _loger?.PrintLog($"SetGamecasterProperty Ex ：{ex}");
                throw ex;
            }
            finally
            {
                gameCasterSemaphoreSlim.Release();
            }
            _loger?.PrintLog($"SetGamecasterProperty1---[Parameter:{parameterName}]---[Value:{value}]");
            return true;
        }

        public async Task SetRecordingFPSAsync(int fps)
        {
            // Clamps to the range 5 to 60 frames per second. For example, 0 becomes 5 and 120
            // becomes 60.
            if (fps < 5)
            {
                fps = 5;
            }
            if (fps > 60)
            {
                fps = 60;
            }
            await SetGamecasterProperty("recording\\fps", fps.ToString());
        }

        public async Task<int> GetRecordingFPS()
        {
            var xml = await GetGameCasterProperty("recording\\fps");
            double result;
            // A value that cannot be parsed leaves 0, and a fractional value is truncated: "29.97"
            // returns 29.
            double.TryParse(xml, out result);
            return (int)result;
        }

        public async Task SetRecordingResolutionAsync(Resolution resolution)
        {
            // The enum name is lower-cased and "resolution" is removed, so Resolution1080p becomes
            // "1080p". Three values are replaced below with explicit strings.
            var result = resolution.ToString().ToLower().Replace("resolution", "");
            if (resolution == Resolution.Resolution1440p)
            {
                result = "2560,1440";
            }
            else if (resolution == Resolution.Resolution2160p)
            {
                result = "3840,2160";
            }
            else if (resolution == Resolution.Original)
            {
                result = "original";
            }
            await SetGamecasterProperty("recording\\resolution", result);
        }

        public async Task SetRecordingAutoModeAsync()
        {
            await SetGamecasterProperty("recording\\resolution", XSplitGameCasterEx.constAutomatic);
        }

        public async Task SetRecordingQualityAsync(Quality quality)
        {
            var result = quality.ToString().ToLower();
            // The engine expects camel case for the two-word levels, so plain lower-casing would
            // give "ultrahigh".
            if (quality == Quality.UltraHigh)
            {
                result = "ultraHigh";
            }
            if (quality == Quality.VeryHigh)
            { 
                result = "veryHigh";
            }
            await SetGamecasterProperty("recording\\encoder-settings", result);
        }

        internal async Task SetRecordingEncoder(Encoder encoder)
        {
            // The enum name is mapped to the engine's variant through the cached encoder list. An
            // empty result skips the write.
            var encoderName = EncoderNameToInternal(encoder.ToString());
            if (string.IsNullOrEmpty(encoderName))
            {
                return;
            }
            _loger?.PrintLog($"SetRecordingEncoder: {encoderName}");
            await SetGamecasterProperty("recording\\encoder-name", encoderName);
        }

        internal async Task<bool> StartRecordingAsync(XsplitGame xsplitGame, string videoSaveDirectory)
        {
            // Returns false for a null game or for a name that is empty after invalid characters
            // are removed. Returns true without doing anything when a start, a recording or a
            // stream is already under way. IsRecording is not set here; the recstarted event sets
            // it.
            if (xsplitGame == null)
            {
                return false;
            }
            if (IsStartingRecording || IsRecording || IsStreaming)
            {
                _loger?.PrintLog($"StartRecord Failed IsRecording:{IsStartingRecording},{IsRecording},{IsStreaming}");
                return true;
            }
            IsStartingRecording = true;
            try
            {
                var gameName = xsplitGame.wndname;
                gameName = FPSService.Instance.RemoveInvalidChars(gameName);
                if (string.IsNullOrEmpty(gameName))
                {
                    return false;
                }
                // Example: "D:\Videos" and "My Game" give "D:\Videos\My Game\". The folder is
                // created if needed and passed to the engine with the trailing backslash.
                var recordDirectory = Path.Combine(videoSaveDirectory, gameName) + "\\";
                if (!Directory.Exists(recordDirectory))
                {
                    Directory.CreateDirectory(recordDirectory);
                }
                // When the BRB image is not showing, the no-game image is explicitly disabled
                // before recording starts.
                if (!isBRBShowed)
                {
                    await SetGamecasterProperty("game\\nogame-enable", "0");                        
                }
                await SetGamecasterProperty("recording\\path", recordDirectory);             
                // Removing before adding leaves exactly one subscription, including after
                // StopRecordingAsync(true) has removed it.
                callbackObj.StreamEvent -= callbackObj_StreamEvent;
                callbackObj.StreamEvent += callbackObj_StreamEvent;                               
                await SetGamecasterProperty("recording\\enable", "1");
                _loger?.PrintLog("StartRecord Complete");
                return true;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("StartRecordAsync Error:" + ex.Message);
                return false;
            }
            finally
            {
                IsStartingRecording = false;
            }
        }

        internal async Task<XsplitGame> CheckGameHandle(string pid)
        {
            // Polls every 100 ms: it refreshes the enumerator for the pid and queries the game
            // list until a game is found. The loop also stops when currentPid changes, through
            // another call or StopCheckGameList, or when a check every 5 seconds finds the process
            // gone. A pid of zero or less returns null immediately.
            XsplitGame result = null;
            int tempPid = int.Parse(pid);
            currentPid = tempPid;
            int temp = 0;
            while (tempPid > 0 && currentPid == tempPid)
            {
                xsplitGameSourceEnum.UniqueID = uniqueId;
                xsplitGameSourceEnum.EnumUpdate((uint)tempPid);
                _loger?.PrintLog($"CheckGame  pid:{tempPid}");
                result = await GetXsplitGame(tempPid);
                if (result != null)
                {
                    break;
                }
                await Task.Delay(100);
                temp = temp + 100;
                // The counter grows by 100 per pass, so it reaches exactly 5000 after 50 passes
                // (about 5 seconds) and is then reset. If GetProcessById throws, the process no
                // longer exists and the loop ends with null.
                if (temp == 5000)
                {
                    temp = 0;
                    try
                    {
                        Process.GetProcessById(int.Parse(pid));
                    }
                    catch (Exception ex)
                    {                
                        break;
                    }
                }
            }
            _loger?.PrintLog($"CheckGame End  pid:{tempPid}");
            return result;           
        }

        internal void StopCheckGameList()
        {
            // Setting -1 makes every running CheckGameHandle loop see a pid mismatch and exit
            // after its current pass.
            currentPid = -1;
        }

        internal async Task StopRecordingAsync(bool removeCallBack = false)
        {
            // With removeCallBack set, the handler is unsubscribed even when nothing is recording.
            // The method returns quietly when a stop is already in progress or nothing is
            // recording. IsRecording is cleared in finally even if the disable write fails.
            if (removeCallBack && callbackObj!=null)
            {
                callbackObj.StreamEvent -= callbackObj_StreamEvent;
            }
            if (IsStopingRecording || !IsRecording)
            {
                return;
            }
            IsStopingRecording = true;            
            try
            {
                await SetGamecasterProperty("recording\\enable", "0");
                _customId = null;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("StopRecordingAsync Error:" + ex.Message);
            }
            finally
            {
                IsStopingRecording = false;
                IsRecording = false;
            }
        }

        internal async Task<StreamingStatistics> GetStreamingStatistics()
        {         
            // Dropped frames come from the gopdrop attribute of the first
            // /stat/channel/rtmpstat/stream node. Coded frames come from the frmcoded attribute of
            // the first /stat/channel/stat node. A missing node, missing attribute or parse
            // failure returns null.
            var result = new StreamingStatistics();       
            try
            {
                var callbackparameter = await GetGameCasterProperty("statistics");
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(callbackparameter);                                
                result.Frmdropped = int.Parse(xmlDoc.SelectNodes("/stat/channel/rtmpstat/stream")[0].Attributes["gopdrop"].Value);
                result.Frmcoded = int.Parse(xmlDoc.SelectNodes("/stat/channel/stat")[0].Attributes["frmcoded"].Value);
                return result;
            }
            catch (Exception ex)
            {
                _loger?.PrintLog($"GetStreamingStatistics Ex:{ex}");
                return null;
            }
        }

        internal async Task OverrideStreamingResolutionAsync(Resolution? resolution)
        {
            try
            {
                // Rebuilds the streaming automode configuration from the activation state and the
                // live encoder list, matching encoders by prefix. Errors are logged and swallowed,
                // so StartStreaming continues even if this step fails.
                var activInfo = await FPSService.Instance.GetActivationInfo();
                // For a value such as Resolution720p this gives "720p". For null it gives an empty
                // string, which is used only when a value is present.
                var videoResolution = resolution.ToString().ToLower().Replace("resolution", "");
                var encoderList = await GetEncoderListAsync();
                bool isPro = activInfo != null && activInfo.IsPro;
                bool isBasic = true;
                if (encoderList != null)
                {
                    isPro = isPro && encoderList.FirstOrDefault(m => m.StartsWith("x264")) != null;
                    isBasic = isBasic && encoderList.FirstOrDefault(m => m.StartsWith("openh264")) != null;
                }
                var xmlData = string.Format(@"<configuration><pingtest enable=""1"" maxcount=""4"" maxerrors=""10"" maxduration=""2500"" threshold720=""100"" repeat=""1"" /><bwtest enable=""0"" duration=""5000"" params="""" /><cputest duration=""5000"" /><codec x264=""{0}"" quicksync=""1"" nvenc=""1"" vce=""1"" openh264=""{1}"" /></configuration>",
                isPro ? "1" : "0",isBasic ? "1" : "0");
                // Only a supplied resolution adds the <params resolution> element. Without it the
                // configuration matches the recording one.
                if (resolution.HasValue)
                {
                    xmlData = string.Format(@"<configuration><pingtest enable=""1"" maxcount=""4"" maxerrors=""10"" maxduration=""2500"" threshold720=""100"" repeat=""1"" /><bwtest enable=""0"" duration=""5000"" params="""" /><cputest duration=""5000"" /><params resolution=""{0}"" /><codec x264=""{1}"" quicksync=""1"" nvenc=""1"" vce=""1"" openh264=""{2}"" /></configuration>",
                    videoResolution, isPro ? "1" : "0", isBasic ? "1" : "0");
                }
                await SetGamecasterProperty("streaming\\automode-config", xmlData);                
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("OverrideStreamingResolutionAsync:" + ex);
            }           
        }

        internal async Task SetStreamingEncoder(Encoder encoder)
        {
            var encoderName = EncoderNameToInternal(encoder.ToString());
            if (string.IsNullOrEmpty(encoderName))
            {
                return;
            }
            await SetGamecasterProperty("streaming\\encoder-name", encoderName);
        }       

        public async Task SetStreamingResolutionAsync(Resolution resolution)
        {
            // Uses the same name transformation as recording but has no special cases, so
            // Resolution1440p is sent as "1440p".
            var temp = resolution.ToString().ToLower().Replace("resolution", "");
            await SetGamecasterProperty("streaming\\resolution", temp);
        }

        public async Task SetStreamingAutoModeAsync()
        {
            await SetGamecasterProperty("streaming\\resolution", XSplitGameCasterEx.constAutomatic);
        }

        internal async Task SetStreamingQualityAsync(Quality quality)
        {
            // Two-word levels are camel-cased the same way as in SetRecordingQualityAsync. Every
            // other level is plain lower case, for example "high".
            var temp = quality.ToString().ToLower();
            if (quality== Quality.UltraHigh)
            {
                temp = "ultraHigh";
            }
            if (quality== Quality.VeryHigh)
            {              
                temp = "veryHigh";
            }
            await SetGamecasterProperty("streaming\\encoder-settings", temp);
        }

        public async Task SetStreamingFPS(int fps)
        {
            // Clamps to the range 5 to 60 frames per second, the same as the recording setter.
            if (fps < 5)
            {
                fps = 5;
            }
            if (fps > 60)
            {
                fps = 60;
            }
            await SetGamecasterProperty("streaming\\fps", fps.ToString());
        }

        public async Task SetStreamingCopyToLocalAsync(bool copy)
        {
            await SetGamecasterProperty("streaming\\recording-enable", copy ? "1" : "0");
            _loger?.PrintLog("SetStreamingCopyToLocalAsync:"+copy);
        }

        internal async Task<bool> StartStreaming(XsplitGame xsplitGame, string videoSaveDirectory, Resolution? resolution = null)
        {
            try
            {
                // Returns false when anything is already running or the game has no name. Unlike
                // StartRecordingAsync, this method sets IsStreaming as soon as the enable write
                // succeeds. Any exception resets IsStreaming and returns false.
                if (IsStreaming || IsRecording || IsStartingRecording)
                {
                    _loger?.PrintLog("StartStreaming False IsStreaming || IsRecording || IsStartingRecording");
                    return false;
                }

                if (xsplitGame == null || string.IsNullOrEmpty(xsplitGame.wndname))
                {
                    _loger?.PrintLog("StartStreaming False GameName Null");
                    return false;
                }
                var gameName = FPSService.Instance.RemoveInvalidChars(xsplitGame.wndname);
                var recordDirectory = Path.Combine(videoSaveDirectory, gameName) + "\\";
                if (!Directory.Exists(recordDirectory))
                {
                    Directory.CreateDirectory(recordDirectory);
                }
                if (!isBRBShowed)
                {
                    await SetGamecasterProperty("game\\nogame-enable", "0");                   
                }
                // The automode configuration is rewritten on every start. A null resolution drops
                // any earlier resolution override.
                await OverrideStreamingResolutionAsync(resolution);
                await SetGamecasterProperty("recording\\path", recordDirectory);
                _loger?.PrintLog("StartedStreaming1");
                callbackObj.StreamEvent -= callbackObj_StreamEvent;
                callbackObj.StreamEvent += callbackObj_StreamEvent;
                // The new id is assigned before streaming is enabled. A delayed check from an
                // earlier start then sees a mismatch and exits.
                lastStreamId = Guid.NewGuid();
                lastStreamCode = null;
                await SetGamecasterProperty("streaming\\enable", "1");
                _loger?.PrintLog("StartedStreaming2");
                IsStreaming = true;
                // This call is not awaited: the check runs as async void and resumes on its own
                // two minutes later.
                CheckWhetherStreamSuccess(lastStreamId);
                return true;
            }
            catch (Exception ex)
            {
                IsStreaming = false;
                FPSService.Instance.PrintLog("StartStreamingAsync Error" + ex.Message);
                return false;
            }
        }

        private async void CheckWhetherStreamSuccess(Guid streamID)
        {
            // After 120 seconds, if this is still the latest stream, it is streaming, strmstarting
            // was seen, and no rtmp status code has arrived, the stream is stopped and rtmpError
            // is sent in-game. StreamEvent is not raised on this path.
            await Task.Delay(120 * 1000);
            if (streamID != lastStreamId)
            {
                return;
            }

            if (IsStreaming && IsStreamingStarting && string.IsNullOrEmpty(lastStreamCode))
            {
                await StopStreamingAsync();
                var tempEventArgs = new StreamEventArgs("rtmpError", "rtmpError", "rtmpError");
                await FPSManagerWrapper.NotifyInGameAsync("StreamingStatusChanged", tempEventArgs);
            }
        }

        /// <summary>
        /// Re-entrancy guard for StopStreamingAsync, so concurrent stops run the disable sequence
        /// only once.
        /// </summary>
        bool isStreamStoping = false;

        internal async Task<bool> StopStreamingAsync(bool removeCallBack = false)
        {
            // The handler is unsubscribed whenever removeCallBack is set, even when the method
            // then returns false. It returns false when a stop is already in progress or nothing
            // is streaming, and true after the disable writes.
            if(removeCallBack&&callbackObj!=null)
            {
                callbackObj.StreamEvent -= callbackObj_StreamEvent;
            }
            if (isStreamStoping)
            {
                return false;
            }
            if (!IsStreaming)
            {
                return false;
            }
            isStreamStoping = true;
            await SetGamecasterProperty("streaming\\enable", "0");
            _loger?.PrintLog($"StopStreamingAsync");
            if (_delay > 0)
            {
                await SetGamecasterProperty("streaming\\enable", "0");
                _loger?.PrintLog($"StopStreamingAsync1");
            }
            IsStreaming = false;
            isStreamStoping = false;
            _customId = null;
            return true;
        }

        internal async Task SetStreamingDelayAsync(int milliSeconds)
        {
            try
            {
                // The value is stored before the write, so StopStreamingAsync sees it even if the
                // write fails. The failure is only logged.
                _delay = milliSeconds;
                await SetGamecasterProperty("streaming\\delay", milliSeconds.ToString());
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("SetStreamingDelayAsync Ex:"+ex);
            }
        }

        #endregion

        #region Cameral and Image
        
        public async Task<CaptureResult> CaptureImageAsync(string savePath, XsplitGame xsplitGame, ImageType imageType, Action call = null)
        {
            // When a logger exists, eight engine properties and the configuration are read and
            // logged for diagnostics, each read taking the semaphore in turn. The blocking
            // CaptureImage then runs on a thread-pool task.
            var temp = _loger;
            if (temp != null)
            {
                var tempStr = await GetGameCasterProperty("renderstat");
                var callbackparameter = $"renderstat：{tempStr}";
                temp.PrintLog(callbackparameter);
            }
            var temp2 = _loger;
            if (temp2 != null)
            {
                var tempStr2 = await GetGameCasterProperty("recording\\enable");
                var callbackparameter = $"recording\\enable：{tempStr2}";
                temp2.PrintLog(callbackparameter);
            }
            var temp3 = _loger;
            if (temp3 != null)
            {
                var tempStr3 = await GetGameCasterProperty("hotkey\\overlay-enable");
                var callbackparameter = $"hotkey\\overlay-enable：{tempStr3}";
                temp3.PrintLog(callbackparameter);
            }
            var temp4 = _loger;
            if (temp4 != null)
            {
                var tempStr4 = await GetGameCasterProperty("hotkey\\others-enable");
                var callbackparameter = $"hotkey\\others-enable：{tempStr4}";
                temp4.PrintLog(callbackparameter);
            }
            var temp5 = _loger;
            if (temp5 != null)
            {
                var tempStr5 = await GetGameCasterProperty("custom\\tracking-enable");
                var callbackparameter = $"custom\\tracking-enable：{tempStr5}";
                temp5.PrintLog(callbackparameter);
            }
            var temp6 = _loger;
            if (temp6 != null)
            {
                var tempStr6 = await GetGameCasterProperty("custom\\capture-enable");
                var callbackparameter = $"custom\\capture-enable：{tempStr6}";
                temp6.PrintLog(callbackparameter);
            }
            var temp7 = _loger;
            if (temp7 != null)
            {
                var tempStr7 = await GetGameCasterProperty("game\\list");
                var callbackparameter = $"game\\list：{tempStr7}";
                temp7.PrintLog(callbackparameter);
            }
            var temp8 = _loger;
            if (temp8 != null)
            {
                var tempStr8 = await GetGameCasterProperty("recording\\fps");
                var callbackparameter = $"recording\\fps：{tempStr8}";
                temp8.PrintLog(callbackparameter);
            }
            var currGamecasterObj = _gamecasterObj;
            _loger?.PrintLog(currGamecasterObj == null ? "" : $"{currGamecasterObj.Configuration}");
            return await Task.Run(() =>
            {
                return CaptureImage(savePath, xsplitGame, imageType, call);
            });
        }

        public CaptureResult CaptureImage(string savePath, XsplitGame xsplitGame, ImageType imageType, Action call = null)
        {
            // Connects the overlay channel to the game's pid and window and saves the first
            // acceptable frame, then waits up to 10 seconds. It then unsubscribes, starts the
            // disconnect without awaiting it, clears the tick, invokes the callback and clears the
            // busy flag. It returns Busy while another capture runs, and Failure for a null game,
            // a timeout or an exception.
            if (xsplitGame == null)
            {
                _loger?.PrintLog($"CaptureImage Error handle==null");
                return CaptureResult.Failure;
            }
            if (isCapturing)
            {
                _loger?.PrintLog($"CaptureImage isCapturing");
                return CaptureResult.Busy;
            }
            isCapturing = true;
            try
            {
                if (mreSnapshot == null)
                {
                    // The wait handle is created once and reused by later captures.
                    mreSnapshot = new ManualResetEvent(false);
                }
                var picDirectory = Path.GetDirectoryName(savePath);
                if (!Directory.Exists(picDirectory))
                {
                    Directory.CreateDirectory(picDirectory);
                }
                EventHandler<IXSplitGameSourceWebOverlayFrame> cbHandle = null;
                xbocc = new XSplitGameSourceWebOverlayCustomObj();
                cbHandle = (sender, frame) =>
                {
                    try
                    {
                        uint width = 0, height = 0;
                        _loger?.PrintLog("GetSize1");
                        frame.GetSize(out width, out height);
                        _loger?.PrintLog("GetSize2");
                        uint widthGame, heightGame;                      
                        if (!uint.TryParse(xsplitGame.width, out widthGame))
                        {
                            return;
                        }
                        if (!uint.TryParse(xsplitGame.height, out heightGame))
                        {
                            return;
                        }
                        _loger?.PrintLog("GetSize3");
                        uint timeStamp = frame.GetTimestamp();
                        // Example: for a 1920x1080 game, a 1280x720 frame is skipped but a
                        // 1920x1080 frame stamped at or after the tick is saved. The size test is
                        // skipped for the console-view pid, and frames arriving while the tick is
                        // 0 are always skipped.
                        if ((currentPid != ConsoleViewPid && (width < widthGame || height < heightGame)) || (lastSnapshotRequestTick == 0 || timeStamp < lastSnapshotRequestTick))
                        {
                            return;
                        }

                        // The handler unsubscribes itself before saving, so later frames cannot
                        // write the file again.
                        xbocc.FrameCB -= cbHandle;
                        DoCaptureImage(frame, savePath, imageType);
                        mreSnapshot.Set();
                    }
                    catch (Exception ex)
                    {
                        FPSService.Instance.PrintLog("CaptureImage FrameCB Exception" + ex.Message);
                    }

                };
                xbocc.FrameCB += cbHandle;

                //Connect
                _loger?.PrintLog($"ChannelConnect pid:{xsplitGame.pid} | handle:{xsplitGame.handle}");
                // The pid and handle strings are parsed as decimal integers. A non-numeric value
                // throws and produces Failure.
                xboc.ChannelConnect("", UInt32.Parse(xsplitGame.pid), UInt64.Parse(xsplitGame.handle), 2, (UInt32)0, (UInt32)0, xbocc, XSplitGameCasterEx.uniqueId);
                lastSnapshotRequestTick = Kernel32.GetTickCount();
                // The tick is 0 until just above, so no frame can set the event before this Reset.
                // The Reset also clears a signal left by an earlier capture.
                mreSnapshot.Reset();
                // Waits at most 10 seconds. A timeout is reported as Failure, since no file was
                // written.
                var frameSaved = mreSnapshot.WaitOne(10 * 1000);
                xbocc.FrameCB -= cbHandle;
                DisconnectSnapshotAsync();
                lastSnapshotRequestTick = 0;
                if (call!=null)
                {
                    call.Invoke();
                }
                isCapturing = false;
                return frameSaved ? CaptureResult.Success : CaptureResult.Failure;
            }
            catch (Exception ex)
            {
                isCapturing = false;
                FPSService.Instance.PrintLog("CaptureImage Exception" + ex.Message);
                return CaptureResult.Failure;
            }
        }

        public async void CaptureVideoImage(string savePath, ImageType imageType)
        {           
            // Runs as async void. It fetches the "currentframe" object, wraps its pixels in a
            // Pbgra32 bitmap, flips it, and saves it. A failure to fetch the frame is logged, and
            // a null frame simply returns.
            var picDirectory = Path.GetDirectoryName(savePath);
            if (!Directory.Exists(picDirectory))
            {
                Directory.CreateDirectory(picDirectory);
            }

            IXSplitGameCasterCamera frame;
            try
            {
                var currFrame = await GetGameCasterObject("currentframe");
                frame = currFrame as IXSplitGameCasterCamera;

            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog($"get_Object currentframe ex:{ex}");
                return;
            }
            if (frame == null)
            {
                return;
            }            
            BitmapSource bitmapSource = null;
            int width = 0;
            int height = 0;
            int widthInBytes;
            int heightInBytes = 0;

            frame.get_PictureSize(out widthInBytes, out heightInBytes);
            // The first output of get_PictureData is used as the pixel pointer and the second as
            // the buffer size, passed in that order to BitmapSource.Create below.
            frame.get_PictureData(out width, out height);

            PixelFormat pixelFormat = PixelFormats.Pbgra32;
            // Pbgra32 uses 4 bytes per pixel, so a widthInBytes of 640 gives a stride of 2560.
            int stride = (pixelFormat.BitsPerPixel + 7) / 8 * widthInBytes;

            bitmapSource = BitmapSource.Create(widthInBytes, heightInBytes, 96, 96, pixelFormat, null, (IntPtr)width, height, stride);

            // A 180-degree rotation followed by a horizontal mirror amounts to a top-to-bottom
            // flip of the captured picture.
            bitmapSource = new TransformedBitmap(bitmapSource, new RotateTransform(180));
            bitmapSource = new TransformedBitmap(bitmapSource, new ScaleTransform(-1, 1));
            Marshal.ReleaseComObject(frame);
            SavePicture(bitmapSource, savePath, imageType);
        }

        internal async Task SetSpeakerEnableAsync(bool enable)
        {
            // The cached open state changes only when the write reached an engine, that is, when
            // it returned true.
            var result = await SetGamecasterProperty("speaker\\enable", enable ? "1" : "0");
            if (!result)
            {
                return;
            }
            SpeakerStatus.IsOpen = enable;
        }

        #region Audio

        internal async Task SetMicrophoneVolumeAsync(int volume)
        {
            // Clamps to the range 0 to 100, so -5 becomes 0 and 150 becomes 100. MicStatus changes
            // only when the write returns true.
            if (volume < 0)
            {
                volume = 0;
            }
            if (volume > 100)
            {
                volume = 100;
            }
            var result = await SetGamecasterProperty("microphone\\volume", volume.ToString());
            if (!result)
            {
                return;
            }
            MicStatus.Volume = volume;
        }

        internal async Task SetSpeakerVolumeAsync(int volume)
        {
            // Clamps to the range 0 to 100, the same as the microphone setter.
            // SpeakerStatus.Volume changes only when the write returns true.
            if (volume < 0)
            {
                volume = 0;
            }
            if (volume > 100)
            {
                volume = 100;
            }
            var result =await SetGamecasterProperty("speaker\\volume", volume.ToString());
            if (!result)
            {
                return;
            }
            SpeakerStatus.Volume = volume;
        }

        internal async Task SetSpeakerAsync(string speakerId)
        {
            // A null id is ignored. Any other string, including "none", is written as the speaker
            // device.
            if (speakerId == null)
            {
                return;
            }
            await SetGamecasterProperty("speaker\\device", speakerId);            
        }

        public async Task<List<Speaker>> GetSpeakerListAsync()
        {
            // Parses the children of the speaker\list root and skips devices whose State is not
            // "active" (case-insensitive). A device is marked selected when its id equals
            // speaker\device, or when that setting is "default" and the device carries all three
            // Default attributes. A "None" entry is prepended. Empty XML or any error returns
            // null.
            var returnData = new List<Speaker>();
            bool hasSelected = false;          
                try
                {
                    var xml = await GetGameCasterProperty("speaker\\list");
                    if (string.IsNullOrEmpty(xml))
                    {
                        return null;
                    }
                    var selectedDevice = await GetGameCasterProperty("speaker\\device");
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xml);
                    var items = xmlDoc.FirstChild.ChildNodes;
                    if (items != null)
                    {
                        foreach (XmlNode item in items)
                        {
                            var tempData = new Speaker();
                            tempData.Name = GetAttributeValue(item, "name");
                            tempData.Adapter = GetAttributeValue(item, "adapter");
                            tempData.Adapterdev = GetAttributeValue(item, "adapterdev");
                            tempData.Id = GetAttributeValue(item, "id");
                            tempData.DataFlow = GetAttributeValue(item, "DataFlow");
                            tempData.State = GetAttributeValue(item, "State");
                            tempData.DSoundGuid = GetAttributeValue(item, "DSoundGuid");
                            tempData.WaveId = GetAttributeValue(item, "WaveId");
                            tempData.DefaultConsole = GetAttributeValue(item, "DefaultConsole");
                            tempData.DefaultMultimedia = GetAttributeValue(item, "DefaultMultimedia");
                            tempData.DefaultCommunication = GetAttributeValue(item, "DefaultCommunication");
                            if (string.IsNullOrEmpty(tempData.State) || tempData.State.ToLower() != "active")
                            {
                                continue;
                            }     
                            // The three Default attributes are checked only for presence, since
                            // GetAttributeValue returns null when one is absent. Their values are
                            // never compared.
                            if (tempData.DefaultConsole != null && tempData.DefaultMultimedia != null && tempData.DefaultCommunication != null && selectedDevice == "default")
                            {
                                hasSelected = true;
                                tempData.IsSelected = true;
                            }                                                
                            if (tempData.Id == selectedDevice)
                            {
                                hasSelected = true;   
                                tempData.IsSelected = true;
                            }
                            returnData.Add(tempData);
                        }
                    }               
                    // The "None" entry is inserted after the loop so it always sits at index 0.
                    // The fallback below selects it when no device matched.
                    returnData.Insert(0, new Speaker() { Id = "none", Name = "None" });
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("GetSpeakerListAsync Error" + ex.Message);
                    return null;                   
                }
            if (!hasSelected && returnData.Count > 0)
            {
                returnData[0].IsSelected = true;
            }
            return returnData;
        }

        internal async Task SetMicrophoneAsync(string microphoneId)
        {
            if (microphoneId == null)
            {
                return;
            }
            await SetGamecasterProperty("microphone\\device", microphoneId);
        }

        internal async Task<List<Microphone>> GetMicrophoneListAsync()
        {
            // Same parsing and selection rules as GetSpeakerListAsync, applied to microphone\list
            // and microphone\device. On failure the raw XML is included in the log message.
            var returnData = new List<Microphone>();
            string xml = null;
            bool hasSelected = false;
               
                try
                {
                    xml = await GetGameCasterProperty("microphone\\list");
                    if (string.IsNullOrEmpty(xml))
                    {
                        return null;
                    }
                    var selectedDevice = await GetGameCasterProperty("microphone\\device");
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xml);
                    var items = xmlDoc.FirstChild.ChildNodes;
                    if (items != null)
                    {
                        foreach (XmlNode item in items)
                        {
                            var tempData = new Microphone();
                            tempData.Name = GetAttributeValue(item, "name");
                            tempData.Adapter = GetAttributeValue(item, "adapter");
                            tempData.Adapterdev = GetAttributeValue(item, "adapterdev");
                            tempData.Id = GetAttributeValue(item, "id");
                            tempData.DataFlow = GetAttributeValue(item, "DataFlow");
                            tempData.State = GetAttributeValue(item, "State");
                            tempData.DSoundGuid = GetAttributeValue(item, "DSoundGuid");
                            tempData.WaveId = GetAttributeValue(item, "WaveId");
                            tempData.DefaultConsole = GetAttributeValue(item, "DefaultConsole");
                            tempData.DefaultMultimedia = GetAttributeValue(item, "DefaultMultimedia");
                            tempData.DefaultCommunication = GetAttributeValue(item, "DefaultCommunication");
                            if (string.IsNullOrEmpty(tempData.State) || tempData.State.ToLower() != "active")
                            {
                                continue;
                            }
                            if (tempData.DefaultConsole != null && tempData.DefaultMultimedia != null && tempData.DefaultCommunication != null && selectedDevice == "default")
                            {
                                tempData.IsSelected = true;
                                hasSelected = true;
                            }
                            if (tempData.Id == selectedDevice)
                            {
                                tempData.IsSelected = true;
                                hasSelected = true;
                            }
                            returnData.Add(tempData);
                        }
                    }
                    returnData.Insert(0, new Microphone() { Id = "none", Name = "None" });
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog($"GetMicrophoneListAsync Error:{ex.Message},xml:{xml}");
                    return null;                   
                }
            if (!hasSelected && returnData.Count > 0)
            {
                returnData[0].IsSelected = true;
            }
            return returnData;
        }

        internal async Task SetMicrophoneEnableAsync(bool enable)
        {
            // MicStatus.IsOpen is updated whatever the write returns, whereas
            // SetSpeakerEnableAsync updates only on success.
            await SetGamecasterProperty("microphone\\enable", enable ? "1" : "0");
            MicStatus.IsOpen = enable;
        }

        #endregion

        #region Camera
        public bool IsOpenWebcamOutGame { get; private set; }
        public bool IsOpenWebcamInGame { get; private set; }
        public async Task<DeviceSizeData> OpenWebcamAsync(string windowhandler)
        {          
            // If the out-of-game preview is already open, returns the last known camera size.
            // Otherwise it sets preview-fps, returning null when no engine exists, points the
            // preview at the given window handle, and polls every 100 ms. The poll ends when the
            // aspect event reports a size or CloseWebcam clears the flag.
            if(IsOpenWebcamOutGame)
            {
                return new DeviceSizeData(cameraWidth, cameraHeight);
            }

            var  result = await SetGamecasterProperty("camera\\preview-fps", "30");
            if (!result)
            {
                return null;
            }
            await SetGamecasterProperty("camera\\preview-wnd", windowhandler);
            IsOpenWebcamOutGame = true;
            // The loop ends as soon as either dimension is non-zero. A close during the wait ends
            // it too and returns the current values, possibly 0 by 0.
            while (cameraWidth == 0 && cameraHeight == 0 && IsOpenWebcamOutGame)
            {
                await Task.Delay(100);
            }
            _loger?.PrintLog($"OpenWebcam1");
            return new DeviceSizeData(cameraWidth, cameraHeight);
        }

        internal async Task CloseWebcam()
        {
            try
            {
                if (!IsOpenWebcamOutGame)
                {
                    return;
                }
                // Writing "0" as the preview window detaches the preview. Exceptions are
                // swallowed, in which case the flag stays true.
                await SetGamecasterProperty("camera\\preview-wnd", "0");               
                IsOpenWebcamOutGame = false;
                _loger?.PrintLog($"CloseWebcam1");
            }
            catch (Exception ex)
            {
                return;
            }
        }

        internal async Task OpenWebcamAsyncEx()
        {
            try
            {
                if (IsOpenWebcamInGame)
                {
                    return;
                }
                // Controls the in-game camera preview, tracked apart from the out-of-game window
                // preview. The flag is set only after the write succeeds.
                await SetGamecasterProperty("camera\\preview", "1");
                _loger?.PrintLog($"OpenWebcam2");
                IsOpenWebcamInGame = true;
            }
            catch (Exception ex)
            {
                return;
            }
        }

        internal async Task CloseWebcamInGame()
        {
            try
            {
                // On failure the flag is still cleared, so a later OpenWebcamAsyncEx tries again.
                if (!IsOpenWebcamInGame)
                {
                    return;
                }
                await SetGamecasterProperty("camera\\preview", "0");
                _loger?.PrintLog($"CloseWebcam2");
                IsOpenWebcamInGame = false;
            }
            catch (Exception ex)
            {
                IsOpenWebcamInGame = false;
                return;
            }
        }

        public async Task<List<Webcam>> GetWebcamsAsync()
        {
            // Drops entries whose key contains the fixed hardware-id string, compared upper-cased,
            // and prepends a "None" entry. Null from the camera list passes through as null.
            var temp = await GetCameraListAsync();
            if (temp == null)
            {
                return null;
            }
            var result = temp.Where(m => !(m.Key.ToUpperInvariant().Contains("VID_1532&PID_0D00"))).ToList();            
            result.Insert(0,new Webcam() { Key = "none", Value = "None" });
            return result;          
        }

        public async Task<List<Webcam>> GetVideoCards()
        {
            // Each remaining entry gets the same list of input-type names from the DirectShow
            // crossbar. That list is null when no matching device or crossbar is found.
            var temp = await GetCameraListAsync();
            if (temp == null)
            {
                return null;
            }
            var result = temp.Where(m => (m.Key.ToUpperInvariant().Contains("VID_1532&PID_0D00"))).ToList();
            // The final list is filtered by the display name containing "ixtelin". This replaces
            // the result of the hardware-id filter on the line above.
            result = temp.Where(m => m.Value != null && m.Value.ToLower().Contains("ixtelin")).ToList();

            //获取视频采集卡支持的输入线路类型
            if (result.Count > 0)
            {
                var inputTypes = await Task.Run(() =>
                {
                    return ListVideoCardInputTypes();
                });
                List<string> tempTypes = null;
                if (!(inputTypes is null))
                {
                    tempTypes = inputTypes.Select(m => m.ToString()).ToList();
                }
                result.ForEach(m => m.InputTypes = tempTypes);
            }

            return result;
        }

        #region RealSenseMode

        internal async Task<List<Webcam>> GetCameraListAsync()
        {
            // Reads camera\list, whose items carry key and value attributes. Devices matching
            // fixed key or name prefixes are skipped. The rest are flagged IsRealSense when the
            // key contains a fixed vendor string or the value contains a fixed word. A missing key
            // or value attribute throws, and the method then returns null.
            var returnData = new List<Webcam>();
            try
            {
                var xml = await GetGameCasterProperty("camera\\list");
                if (string.IsNullOrEmpty(xml))
                {
                    return null;
                }
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xml);
                var items = xmlDoc.FirstChild.ChildNodes;
                if (items != null)
                {
                    foreach (XmlNode item in items)
                    {
                        var temp = new Webcam();
                        temp.Key = item.Attributes["key"].Value;                
                        temp.Value = item.Attributes["value"].Value;
                        if (temp.Key.StartsWith(@"@DEVICE:PNP:\\?\USB#VID_8086&PID_0A66&MI_02#", StringComparison.InvariantCultureIgnoreCase) || temp.Key.StartsWith(@"@DEVICE:PNP:\\?\USB#VID_8086&PID_0AA5&MI_02#", StringComparison.InvariantCultureIgnoreCase)
                            || temp.Value.StartsWith("Intel(R) RealSense(TM) 3D Camera Virtual Driver", StringComparison.InvariantCultureIgnoreCase)
                            || temp.Value.StartsWith("Intel(R) RealSense(TM) Camera SR300 Virtual Driver", StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }
                        if((temp.Key != null && temp.Key.ToLower().Contains("ven_8086")) || (temp.Value != null && temp.Value.ToString().ToLower().Contains("realsense")))
                        {
                            temp.IsRealSense = true;
                        }                       
                        returnData.Add(temp);
                    }
                }
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("GetWebcamsAsync Error" + ex.Message);
                return null;
            }
            return returnData;           
        }

        internal async Task<bool> GetWebcamRealSenseAvailable()
        {
            // Returns true only when the property is exactly "1". Any other value returns false.
            var result = (await SingletonBase<XSplitGameCasterEx>.Instance.GetGameCasterProperty("camera\\checkrealsenseavailable"));
            return result.Equals("1");
        }

        public async Task SetWebcamAsync(string device)
        {
            // The device string is written as given, and the returned bool is not used.
            var result = await SetGamecasterProperty("camera\\device", device);
            _loger?.PrintLog($"SetWebcam:{device}");
        }
        #endregion

        internal async Task SetWebcamChromakeyEnableAsync(bool enable)
        {
            await SetGamecasterProperty("camera\\chromakey-enable", enable ? "1" : "0");
            _loger?.PrintLog($"SetWebcamChromakeyEnable");
        }

        //カメラの背景を透過するリアル合成
        internal async Task SetWebcamRealsensemodeAsync(bool enable)
        {
            try
            {
                // Enabling writes "2" to the same chromakey property that
                // SetWebcamChromakeyEnableAsync sets to "1". Disabling writes "0". Failures are
                // logged and swallowed.
                await SetGamecasterProperty("camera\\chromakey-enable", enable ? "2" : "0");
                _loger?.PrintLog($"SetWebcamChromakeyEnable");
            }
            catch
            {
                _loger?.PrintLog($"SetWebcamChromakeyEnable failed");
            }
        }

        internal async Task SetWebcamChromaThresholdAsync(int chromaThreshold)
        {
            // Clamps to the range 0 to 255: -1 becomes 0 and 300 becomes 255.
            if (chromaThreshold < 0)
            {
                chromaThreshold = 0;
            }
            if (chromaThreshold > 255)
            {
                chromaThreshold = 255;
            }
            await SetGamecasterProperty("camera\\chromakey-threshold", chromaThreshold.ToString());
            _loger?.PrintLog($"SetWebcamChromaThreshold");
        }

        internal async Task SetWebcamChromakeyPrimaryColorAsync(PrimaryColor color)
        {
            // Sends the enum's integer value as a decimal string.
            await SetGamecasterProperty("camera\\chromakey-primary-color", ((int)color).ToString());
            _loger?.PrintLog($"SetWebcamChromakeyPrimaryColor");
        }

        #endregion

        #region CaptureCard

        public List<PhysicalConnectorType> ListVideoCardInputTypes()
        {
            // Reads the physical type of every crossbar input pin and keeps those strictly between
            // 0 and Audio_Tuner. DirectShow numbers video connector types below the audio types,
            // which begin at Audio_Tuner, so only video inputs are kept. No device or any error
            // returns null.
            try
            {
                var result = new List<PhysicalConnectorType>();
                int inputPinCount;
                int outputPinCount;
                var crossbar = InitDS(out inputPinCount, out outputPinCount);
                if (crossbar is null)
                {
                    return null;
                }
                int pRelatedPinIndex = -1;
                for (int i = 0; i < inputPinCount; i++)
                {
                    // The initial value is overwritten by the call that follows. It only satisfies
                    // definite assignment.
                    PhysicalConnectorType pPhysicalType = PhysicalConnectorType.Audio_Tuner;
                    crossbar.get_CrossbarPinInfo(true, i, out pRelatedPinIndex, out pPhysicalType);
                    if (pPhysicalType > 0 && pPhysicalType < PhysicalConnectorType.Audio_Tuner)
                    {
                        result.Add(pPhysicalType);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog($"ListVideoCardInputTypes ex:{ex}");
                return null;
            }
        }

        public IAMCrossbar InitDS(out int inputPinCount,out int outputPinCount)
        {
            // Builds a DirectShow filter graph around the first video input device whose path
            // contains the fixed hardware-id string. It binds the device moniker to an
            // IBaseFilter, adds it to the graph, and asks CaptureGraphBuilder2 for an IAMCrossbar
            // upstream of it. Returns null when no device matches.
            outputPinCount = 0;
            inputPinCount = 0;
            IGraphBuilder _pGraph = (new FilterGraph() as IGraphBuilder);
            DsDevice _videoCaptureDevice = null;
            var devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
            foreach (var currDevice in devices)
            {
                //正式版
                if (currDevice.DevicePath.ToUpperInvariant().Contains("VID_1532&PID_0D00"))
                {
                    _videoCaptureDevice = currDevice;
                    break;
                }                
            }
            if (_videoCaptureDevice == null)
            {
                return null;
            }

            var deviceId = typeof(IBaseFilter).GUID;
            _videoCaptureDevice.Mon.BindToObject(null, null, ref deviceId, out object comObj);
            //添加输入设备source
            var baseFilter = comObj as IBaseFilter;
            _pGraph.AddFilter(baseFilter, "Source");

            var _pBuilder = (new CaptureGraphBuilder2() as ICaptureGraphBuilder2);
            _pBuilder.SetFiltergraph(_pGraph);
            // With UpstreamOnly and no pin category, the search starts at the source filter and
            // moves upstream, where a crossbar feeding the capture filter sits.
            _pBuilder.FindInterface(FindDirection.UpstreamOnly, null, baseFilter, typeof(IAMCrossbar).GUID, out var comObj2);
            var crossbar = comObj2 as IAMCrossbar;
            // get_PinCounts reports output pins first and then input pins, so the out parameters
            // are passed in that order.
            crossbar.get_PinCounts(out outputPinCount, out inputPinCount);

            return crossbar;
        }

        public void SelectVideoCardInputType(string inputType)
        {
            // Routes the first video output pin to the input whose physical-type name equals
            // inputType, and then routes the related pins the same way. Results are logged only.
            // An empty inputType or a missing crossbar returns without routing.
            _loger?.PrintLog($"SelectVideoCardInputType:{inputType}");
            if (string.IsNullOrEmpty(inputType))
            {
                return;
            }

            int inputPinCount;
            int outputPinCount;
            var crossbar = InitDS(out inputPinCount, out outputPinCount);
            if (crossbar == null)
            {
                _loger?.PrintLog($"SelectVideoCardInputType:{inputType} returned,crossbar==null");
                return;
            }

            int pInIndex = -1;
            int pInIndexRelated = -1;
            int pOutIndex = -1;
            int pOutIndexRelated = -1;
            int outIsRouted = -1;
            for (int i = 0; i < outputPinCount; i++)
            {
                PhysicalConnectorType pPhysicalType = PhysicalConnectorType.Audio_Tuner;
                // For the output pins, the related index (the paired pin, such as the audio pin
                // for a video pin) is kept from the chosen output.
                crossbar.get_CrossbarPinInfo(false, i, out pOutIndexRelated, out pPhysicalType);
                if (pPhysicalType > 0 && pPhysicalType < PhysicalConnectorType.Audio_Tuner)
                {
                    pOutIndex = i;
                    break;
                }
            }
            //Get the input pin that is routed to the output pin.
            crossbar.get_IsRoutedTo(pOutIndex, out outIsRouted);

            for (int i = 0; i < inputPinCount; i++)
            {
                PhysicalConnectorType temp = PhysicalConnectorType.Audio_Tuner;
                crossbar.get_CrossbarPinInfo(true, i, out pInIndexRelated, out temp);
                if (temp > 0 && temp < PhysicalConnectorType.Audio_Tuner)
                {
                    pInIndex = i;
                    // Example: with video inputs [Video_Composite, Video_SVideo],
                    // "Video_Composite" stops at index 0. A name that matches nothing leaves
                    // pInIndex at the last video input, 1.
                    if (temp.ToString() == inputType)
                    {
                        break;
                    }
                }
            }

            _loger?.PrintLog($"pOutIndex:{pOutIndex},pInIndex:{pInIndex},pOutIndexRelated:{pOutIndexRelated},pInIndexRelated:{pInIndexRelated}");
           
            _loger?.PrintLog($"crossbar.Route0  pOutIndex:{pOutIndex},pInIndex:{pInIndex}");
            // CanRoute returns an HRESULT, and 0 is S_OK. Routing is attempted only when the
            // crossbar accepts the pair.
            if (crossbar.CanRoute(pOutIndex, pInIndex) == 0)
            {
                int result = crossbar.Route(pOutIndex, pInIndex);
                _loger?.PrintLog($"crossbar.Route1 result:{result}");
            }
            int pInputPinIndex = -1;
            var isRouted = crossbar.get_IsRoutedTo(pOutIndex, out pInputPinIndex);
            _loger?.PrintLog($"crossbar.Route2 isRouted:{isRouted},pOutIndex:{pOutIndex},out_InputPinIndex:{pInputPinIndex}");

            _loger?.PrintLog($"crossbar.Route3 pOutIndexRelated:{pOutIndexRelated},pInIndexRelated:{pInIndexRelated}");
            // pInIndexRelated comes from the last input pin inspected, which is the chosen input
            // pin, because the loop either breaks there or ends there.
            if (crossbar.CanRoute(pOutIndexRelated, pInIndexRelated) == 0)
            {
                int result2 = crossbar.Route(pOutIndexRelated, pInIndexRelated);
                _loger?.PrintLog($"crossbar.Route4 result:{result2}");
            }
            isRouted = crossbar.get_IsRoutedTo(pOutIndexRelated, out pInputPinIndex);
            _loger?.PrintLog($"crossbar.Route5 isRouted:{isRouted},pOutIndexRelated:{pOutIndexRelated},out_InputPinIndex:{pInputPinIndex}");
        }

        public async Task<DeviceSizeData> GetCaptureDeviceResolution()
        {
            try
            {
                // Example: the value "YUY2 2560,1440 60.000" splits at the comma into "YUY2 2560"
                // and "1440 60.000". The last token of the first part is 2560 and goes to
                // tempHeight. The first token of the second part is 1440 and goes to tempWidth.
                // The result is DeviceSizeData(2560, 1440).
                var data = (await SingletonBase<XSplitGameCasterEx>.Instance.GetGameCasterProperty("console\\device-resolution")).Split(new char[] { ',' });
                //YUY2 2560,1440 60.000
                if (data == null || data.Length < 2)
                {
                    return null;
                }
                CultureInfo culture = CultureInfo.GetCultureInfo("en");
                var tempHeight = (int)Double.Parse(data[0].Trim().Split(' ').Last(), culture.NumberFormat);
                var tempWidth = (int)Double.Parse(data[1].Trim().Split(' ').First(), culture.NumberFormat);
                return new DeviceSizeData(tempHeight, tempWidth);
            }
            catch(Exception ex)
            {
                _loger?.PrintLog("GetCaptureDeviceResolution Error:"+ex);
                return null;
            }
        }

        #endregion


        #region Stream-Only Audio

        public async Task SendAudioToStreamOnlyMainAsync(bool isEnable)
        {
            // Enabling also sets the stream-only device to "custom" and the volume to 100.
            // Disabling only clears the enable flag.
            await SetGamecasterProperty("stream-only\\enable", isEnable ? "1" : "0");
            if (isEnable)
            {
                await SetGamecasterProperty("stream-only\\device", "custom");
                await SetGamecasterProperty("stream-only\\volume", "100");
            }
        }

        public async Task SendAudioToStreamOnlyConsoleAsync(bool isEnable)
        {
            // Console stream-only audio is controlled by a single flag, with no device or volume
            // settings.
            await SetGamecasterProperty("console\\stream-only-enable", isEnable ? "1" : "0");
        }

        #endregion

        #endregion

        #region CallBack

        private async void callbackObj_StreamEvent(object sender, StreamEventArgs e)
        {
            // Handles engine stream events as async void. It updates the flags, stops recording or
            // streaming where needed, and sometimes substitutes synthetic arguments. Events marked
            // returnSuccess go in-game. Every event, marked or not, is then raised through
            // StreamEvent.
            bool returnSuccess = false;
            switch (e.EventType)
            {
                case StreamingEventType.rtmpcmd:
                    {
                        // The rtmpcmd code is the XML of an rtmp invoke message. The first value
                        // named "code" inside a type-3 value becomes lastStreamCode, which also
                        // shows the two-minute check that the server answered. A BadName code
                        // stops the stream and is reported as rtmpError.
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(e.Code);
                        var node = xmlDoc.SelectNodes("/invoke/value[@type='3']/value[@name='code']");
                        if (node != null && node.Count > 0)
                        {
                            lastStreamCode = GetAttributeValue(node[0], "value");
                            if (lastStreamCode == "NetStream.Publish.BadName")
                            {
                                await StopStreamingAsync();
                                e = new StreamEventArgs("rtmpError", "rtmpError", "rtmpError");
                                returnSuccess = true;
                            }
                        }
                    }
                    break;
                case StreamingEventType.recstarted:
                    returnSuccess = true;
                    // This is the only place IsRecording becomes true.
                    IsRecording = true;
                    break;
                case StreamingEventType.filerecording:
                    if (!string.IsNullOrEmpty(e.Code))
                    {
                        var path = e.Code;
                        RaiseRecordingStart(path);
                    }
                    break;
                case StreamingEventType.diskwritefailure_rec:
                case StreamingEventType.diskwritefailure_strm:
                    // Both disk-write failures stop only the recording, with the callback removed.
                    // An active stream is left running.
                    if (IsRecording)
                    {
                        await StopRecordingAsync(true);
                    }
                    returnSuccess = true;
                    break;
                case StreamingEventType.recstrmstopped:
                    // The stream is stopped only if strmstarting was seen earlier. The recording
                    // is stopped independently if one is running.
                    if (IsStreamingStarting)
                    {
                        IsStreamingStarting = false;
                        await StopStreamingAsync(true);
                        returnSuccess = true;
                    }
                    if (IsRecording)
                    {
                        await StopRecordingAsync(true);
                        returnSuccess = true;
                    }
                    break;
                case StreamingEventType.unsupported_video_codec: //Error ,com object false  must call
                case StreamingEventType.recfailed:
                    {
                        // The arguments are replaced with recstrmstopped, so listeners see these
                        // failures the same way as a normal stop.
                        e = new StreamEventArgs("recstrmstopped", "recstrmstopped", "");
                        if (IsStreamingStarting)
                        {
                            IsStreamingStarting = false;
                            await StopStreamingAsync(true);
                            returnSuccess = true;
                        }
                        if (IsRecording)
                        {
                            await (StopRecordingAsync(true));
                            returnSuccess = true;
                        }
                    }
                    break;
                case StreamingEventType.strmstarting:
                    IsStreamingStarting = true;
                    returnSuccess = true;
                    break;
                case StreamingEventType.strmstarted:
                    returnSuccess = true;
                    break;
                case StreamingEventType.strmfailed:
                    IsStreamingStarting = false;
                    await StopStreamingAsync(true);
                    returnSuccess = true;
                    break;
                case StreamingEventType.init_exception:
                    // The engine's init exception is re-labelled with a fixed text in all three
                    // argument fields.
                    e = new StreamEventArgs("rtmp:init exception:strm:0", "rtmp:init exception:strm:0", "rtmp:init exception:strm:0");
                    returnSuccess = true;
                    break;
                case StreamingEventType.strmconnected:
                    returnSuccess = true;
                    break;
                case StreamingEventType.strmpublished:
                    returnSuccess = true;
                    break;
                case StreamingEventType.strmrestarting:
                    returnSuccess = true;
                    break;
            }
            if(returnSuccess)
            {
                await FPSManagerWrapper.NotifyInGameAsync("StreamingStatusChanged", e);
            }
            // Raised whether or not the event was forwarded in-game.
            RaiseStreamEvent(e);
        }

        private void callbackObj_StreamBandwidthUsageCallback(object sender, string e)
        {
            _loger?.PrintLog($"callbackObj_StreamBandwidthUsageCallback:{e}");
        }

        #endregion

        #region Helper

        private List<string> EncoderListToPublich(List<string> sourceList)
        {
            // Strips the engine suffixes and removes duplicates, so ["nvenc", "nvenc_64",
            // "x264_mem"] becomes ["nvenc", "x264"].
            return sourceList.Select(m => m = EncoderNameToPublic(m)).Distinct().ToList();
        }

        private string EncoderNameToInternal(string name)
        {
            // When no encoder list has been cached, because GetEncoderListAsync never ran or
            // failed, the name is returned unchanged.
            if (cacheEncoderList == null || cacheEncoderList.Count == 0)
            {
                return name;
            }
            // The "_64" variant is used when listed. For names not starting with "nvenc", a listed
            // "_mem" variant of the original name then takes precedence. Example: with [x264_64,
            // x264_mem], "x264" gives "x264_mem". With [nvenc_64, nvenc_mem], "nvenc" gives
            // "nvenc_64".
            var tempName = $"{name}_64";
            var tempName2 = $"{ name}_mem";
            if (cacheEncoderList.Contains(tempName))
            {
                name = tempName;
            }
            if (name != null && !name.StartsWith("nvenc") && cacheEncoderList.Contains(tempName2))
            {
                name = tempName2;
            }
            return name;
        }

        private string EncoderNameToPublic(string name)
        {
            // Removes both suffixes anywhere in the name, undoing EncoderNameToInternal for names
            // that came from the engine list.
            return name.Replace("_64", "").Replace("_mem", "");
        }

        private string GetAttributeValue(XmlNode item, string propertyName)
        {
            // Returns null when the attribute is absent. The device-list selection logic relies on
            // this to test for presence.
            var temp = item.Attributes[propertyName];
            if (temp == null)
            {
                return null;
            }
            return temp.Value;
        }

        private void DoCaptureImage(IXSplitGameSourceWebOverlayFrame frame, string savePath, ImageType imageType,uint? targetWidth=null, uint? targetHeight = null)
        {         
            // Wraps the frame's raw buffer as a 24-bit RGB GDI bitmap, flips it, converts it to a
            // WPF BitmapSource through a temporary HBITMAP, and saves it. Without a target size,
            // the frame's own size is used, which is how CaptureImage calls it.
            BitmapSource bitmapSource = null;
            uint width = 0, height = 0;
            if (targetWidth == null && targetHeight == null)
            {
                frame.GetSize(out width, out height);
            }
            else
            {
                width= targetWidth.Value;
                height = targetHeight.Value;
            }
            IntPtr ptr;
            _loger?.PrintLog($"frame.GetSize width:{width} | height:{height}");
            ptr = frame.GetData();          
            // Each row is padded to a multiple of 4 bytes. For a width of 1366 that is 4098 bytes,
            // and (4098 + 3) & ~3 gives 4100.
            Int32 stride = (Int32)(((width * 3) + 3) & ~3); // Round Stride To Nearest 4 Bytes
            using (System.Drawing.Bitmap cBitmap = new Bitmap((int)width, (int)height, (Int32)stride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, ptr))
            {               
                // Rotating 180 degrees and flipping on X amounts to a top-to-bottom flip, the same
                // net effect as the transforms in CaptureVideoImage.
                cBitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                var hBitmap = cBitmap.GetHbitmap();
                try
                {                   
                    bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog($"DoCaptureImage"+ex);
                }
                finally
                {
                    // GetHbitmap creates a GDI object the caller owns. Deleting it in finally
                    // releases it even when the conversion fails.
                    GDI32.DeleteObject(hBitmap);
                }
            }
            SavePicture(bitmapSource, savePath, imageType);           
        }

        private ManualResetEvent mreSnapshot;

        private BitmapSource GetResizedImage(ImageSource source,int width,int height,int margin)
        {
            // Draws the source with high-quality scaling into a width-by-height 96-DPI target,
            // inset by margin on every side. Example: 200x100 with a margin of 10 places the image
            // in a 180x80 rectangle at (10, 10).
            var rect = new System.Windows.Rect(margin, margin, width - margin * 2, height - margin * 2);
            var group = new DrawingGroup();
            RenderOptions.SetBitmapScalingMode(group, BitmapScalingMode.HighQuality);
            group.Children.Add(new ImageDrawing(source, rect));
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
                drawingContext.DrawDrawing(group);
            var resizedImage = new RenderTargetBitmap(
                                width, height,         // Resized dimensions
                                96, 96,                // Default DPI values
                                PixelFormats.Default); // Default pixel format
            resizedImage.Render(drawingVisual);
            return resizedImage;
        }

        private void SavePicture(BitmapSource imageSource, string savePath, ImageType imageType)
        {
            // Chooses BMP, JPEG or PNG from imageType and writes a single frame. An existing file
            // is overwritten, and other readers may open it during the write. File errors are
            // logged rather than thrown.
            BitmapEncoder bitmapEncoder = null;
            switch (imageType)
            {
                case ImageType.BMP: bitmapEncoder = new BmpBitmapEncoder(); break;
                case ImageType.JPEG: bitmapEncoder = new JpegBitmapEncoder(); break;
                case ImageType.PNG: bitmapEncoder = new PngBitmapEncoder(); break;
            }
            var frame = BitmapFrame.Create(imageSource);
            bitmapEncoder.Frames.Add(frame);
            try
            {
                using (var fileStream = new FileStream(savePath, System.IO.FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    bitmapEncoder.Save(fileStream);
                }
            }
            catch (Exception ex)
            {
                _loger?.PrintLog($"GameCaster SavePicture Ex:{ex}");
            }
        }

        private Task DisconnectSnapshotAsync()
        {
            // Disconnects the overlay channel by calling ChannelConnect again with null and zero
            // arguments on a thread-pool task. Errors are logged. CaptureImage does not await
            // this.
            return Task.Run(() =>
            {
                try
                {
                    xboc.ChannelConnect(null, 0, 0, 2, (UInt32)0, (UInt32)0, null, null);
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("DisconnectSnapshot Exception" + ex.Message);
                }
            });
        }
        #endregion
    }
}
