/*
 * Runs a viewer window that another process starts, and reports to that process over a named pipe.
 * The static properties are set before the window is built, because the constructor reads Config.
 * On load, the window connects to the pipe, starts its own engine instance, and sends its process
 * id and window handles. Lines coming back on the pipe are only logged, and notices arrive
 * separately as window messages through WindowMessageHelper. On close, the window writes its size
 * and state into Config, sends that config and a close notice, cleans the engine up, and shuts the
 * application down.
 */
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Windows;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Ixtelin.GameCaster.GamecasterViewer
{
    /// <summary>
    /// The console viewer: a window showing the capture device through its own (simplified) engine.
    /// It reports its windows and its config to the engine that started it over the engine's
    /// in-game link (FPSManagerWrapper), and takes the engine's notices ("Close", "ChangeTitle",
    /// "ChangeLanguage") as WM_COPYDATA messages on this window.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Only logged when the window loads.
        /// </summary>
        public static string ParentProcessName { get; set; }

        /// <summary>
        /// When nonzero, this handle becomes the owner of this window on load.
        /// </summary>
        public static IntPtr ParentProcessIntptr { get; set; }

        /// <summary>
        /// The constructor replaces a null value with a default config. It is also the binding
        /// source, and the closing sequence writes the window's size and state back into it.
        /// </summary>
        public static ConsoleViewerConfig Config { get; set; }

        /// <summary>
        /// Goes to Trace with a fixed prefix, so the output reaches whatever trace listeners are
        /// attached.
        /// </summary>
        public static void PrintLog(string log)
        {
            Trace.WriteLine($"[GamecasterViewer] {log}");
        }

        /// <summary>
        /// Lets the engine's log lines go through the same prefixed trace output as the window's
        /// own lines.
        /// </summary>
        private class ViewerLogger : IGamecasterLogger
        {
            public void PrintLog(string content)
            {
                MainWindow.PrintLog(content);
            }
        }

        /// <summary>
        /// Created on load and cleaned up on close. Notices from the engine come in through it.
        /// </summary>
        private WindowMessageHelper helper;
        /// <summary>
        /// Both the pipe and the writer stay null when connecting fails, and SendAsync then sends
        /// nothing.
        /// </summary>
        private NamedPipeClientStream pipe;
        private StreamWriter writer;
        /// <summary>
        /// Set once the closing sequence starts. It stops a second pass through MainWindow_Closing
        /// and keeps ReadLoop from calling Close again.
        /// </summary>
        private bool isClosing;

        public MainWindow()
        {
            InitializeComponent();
            if (Config == null)
            {
                Config = new ConsoleViewerConfig();
            }
            // A zero or negative width or height, as in a fresh default config, keeps the size the
            // XAML gives.
            if (Config.WindowWidth > 0 && Config.WindowHeight > 0)
            {
                Width = Config.WindowWidth;
                Height = Config.WindowHeight;
            }
            // Config stores the state as an int, which is cast straight to the WindowState enum.
            WindowState = (WindowState)Config.WindowState;
            DataContext = Config;
            // Engine work waits for Loaded, when the window has the handle that the owner setting,
            // the message hook and the fallback viewport handle use.
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PrintLog($"Started by {ParentProcessName}");
            var interop = new WindowInteropHelper(this);
            if (ParentProcessIntptr != IntPtr.Zero)
            {
                interop.Owner = ParentProcessIntptr;
            }
            helper = new WindowMessageHelper();
            helper.MessageReceived += Helper_MessageReceived;
            helper.SetHandle(this);

            // The connection is made before the engine starts so that SendAsync has a writer. If
            // the connection fails, the handle report below is silently dropped.
            await ConnectAsync();
            try
            {
                var engine = XSplitGameCasterEx.Instance;
                await engine.InitlizeAsync(new ViewerLogger(), true);
                var viewPortWnd = await engine.GetGameCasterProperty("console\\viewport-wnd");
                var outputWnd = await engine.GetGameCasterProperty("console\\output-wnd");
                // When the engine reports no viewport window, this window's own handle is sent
                // instead. The output window falls back to the viewport value.
                if (string.IsNullOrEmpty(viewPortWnd))
                {
                    viewPortWnd = interop.Handle.ToString();
                }
                await SendAsync("SetConsoleViewerHandle", new { Pid = Process.GetCurrentProcess().Id, ViewPortWnd = viewPortWnd, OutputWnd = outputWnd ?? viewPortWnd });
            }
            catch (Exception ex)
            {
                PrintLog($"MainWindow_Loaded Ex:{ex}");
            }
        }

        #region Link to the engine

        /// <summary>
        /// Connect blocks for up to 5000 ms, so it runs on the thread pool to keep the UI thread
        /// free.
        /// </summary>
        private async Task ConnectAsync()
        {
            try
            {
                pipe = new NamedPipeClientStream(".", FPSManagerWrapper.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                await Task.Run(() => pipe.Connect(5000));
                // UTF8Encoding(false) writes no byte-order mark, so the first line starts with
                // JSON text. AutoFlush sends each line at once.
                writer = new StreamWriter(pipe, new UTF8Encoding(false)) { AutoFlush = true };
                // The read loop is not awaited. It runs for as long as the pipe stays open.
                var _ = Task.Run(ReadLoop);
            }
            catch (Exception ex)
            {
                PrintLog($"Connect Ex:{ex.Message}");
                pipe?.Dispose();
                pipe = null;
                writer = null;
            }
        }

        /// <summary>
        /// The engine's answers and notices to its in-game clients are read and logged; when the
        /// engine goes away the viewer closes.
        /// </summary>
        private async Task ReadLoop()
        {
            try
            {
                // Disposing the reader also disposes the pipe underneath it.
                using (var reader = new StreamReader(pipe, Encoding.UTF8))
                {
                    string line;
                    // ReadLineAsync returns null when the engine closes its end, which ends the
                    // loop normally.
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        PrintLog($"Engine: {line}");
                    }
                }
            }
            catch (Exception ex)
            {
                PrintLog($"ReadLoop Ex:{ex.Message}");
            }
            // Close has to run on the UI thread. isClosing is checked there, so a pipe that ends
            // during the closing sequence doesn't start that sequence again.
            await Dispatcher.InvokeAsync(() =>
            {
                if (!isClosing)
                {
                    Close();
                }
            });
        }

        /// <summary>
        /// Each message is one JSON line that wraps the type and data with this process's id. Write
        /// errors are logged and not thrown, so the async void callers keep going.
        /// </summary>
        private async Task SendAsync(string type, object data)
        {
            if (writer == null)
            {
                return;
            }
            var message = new FPSManagerWrapper.InGameMessage { Pid = Process.GetCurrentProcess().Id, Type = type, Data = data };
            try
            {
                await writer.WriteLineAsync(JsonHelper.JsonSerialize(message));
            }
            catch (Exception ex)
            {
                PrintLog($"Send {type} Ex:{ex.Message}");
            }
        }

        /// <summary>
        /// Close and ChangeTitle are posted to the dispatcher, and any other type is only logged.
        /// ChangeTitle's data is a JSON string, which is deserialized before it is used.
        /// </summary>
        private void Helper_MessageReceived(object sender, PipeData e)
        {
            PrintLog($"Message {e.Type} {e.DataInfo}");
            switch (e.Type)
            {
                case "Close":
                    Dispatcher.InvokeAsync(Close);
                    break;
                case "ChangeTitle":
                    var title = JsonHelper.JsonDeserialize<string>(e.DataInfo);
                    Dispatcher.InvokeAsync(() => Title = title);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Sends the flag's value as it stands in Config when the click is handled.
        /// </summary>
        private async void chkSendAudioToStreamOnly_Click(object sender, RoutedEventArgs e)
        {
            await SendAsync("SendAudioToStreamOnly", Config.SendAudioToStreamOnly);
        }

        /// <summary>
        /// The window's size and state go back into the config, which is handed to the engine before
        /// the viewer tells it that it closes.
        /// </summary>
        private async void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The first Closing is cancelled so that the awaited steps below can run. Any later
            // Closing, such as the one raised during shutdown, returns here at once.
            if (isClosing)
            {
                return;
            }
            isClosing = true;
            e.Cancel = true;
            Config.WindowState = (int)WindowState;
            // The size is saved only in the Normal state, so a maximized or minimized window keeps
            // the last restored size.
            if (WindowState == WindowState.Normal)
            {
                Config.WindowWidth = ActualWidth;
                Config.WindowHeight = ActualHeight;
            }
            // The config is sent before the close notice, so the engine already has it when it
            // handles the close.
            await SendAsync("SetConsoleViewerConfig", Config);
            await SendAsync("CloseConsoleViewer", null);
            try
            {
                // A failed cleanup is only logged, so the hook and the pipe are still released and
                // the application still shuts down.
                await XSplitGameCasterEx.Instance.Cleanup();
            }
            catch (Exception ex)
            {
                PrintLog($"Cleanup Ex:{ex.Message}");
            }
            helper?.Cleanup();
            pipe?.Dispose();
            Application.Current.Shutdown();
        }
    }
}
