// Plain stand-in for CefSharp.Wpf.ChromiumWebBrowser (the Chromium browser control): it has no
// engine, so it shows the address it was asked for and reports every load as failed.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CefSharp.Internals;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl, IWebBrowserInternal, IDisposable
    {
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser), new PropertyMetadata(null, OnAddressChanged));

        private readonly Dictionary<string, object> _jsObjects = new Dictionary<string, object>();
        private bool _isLoading;

        public ChromiumWebBrowser()
        {
            ReloadCommand = new SimpleCommand(() => Load(Address), () => !string.IsNullOrEmpty(Address));
            StopCommand = new SimpleCommand(() => SetIsLoading(false), () => _isLoading);
        }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
        }

        public ICommand ReloadCommand { get; private set; }

        public ICommand StopCommand { get; private set; }

        IBrowserAdapter IWebBrowserInternal.BrowserAdapter
        {
            // This gives null in the stub, unlike CefSharp, where the control hands out the
            // adapter to its native browser.
            get { return null; }
        }

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        /// <summary>
        /// There is no browser behind this stand-in.
        /// </summary>
        public IBrowser GetBrowser()
        {
            return null;
        }

        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            _jsObjects[name] = objectToBind;
        }

        public void RegisterAsyncJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
            _jsObjects[name] = objectToBind;
        }

        /// <summary>
        /// This only forgets the registered objects, whereas CefSharp's Dispose also closes the
        /// browser.
        /// </summary>
        public void Dispose()
        {
            _jsObjects.Clear();
        }

        protected virtual IntPtr SourceHook(IntPtr hWnd, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        private static void OnAddressChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((ChromiumWebBrowser)obj).Load((string)e.NewValue);
        }

        /// <summary>
        /// Every event is raised at once on the calling thread when Address changes, unlike
        /// CefSharp, which raises load events later on its own threads.
        /// </summary>
        private void Load(string address)
        {
            Content = address;
            if (string.IsNullOrEmpty(address)) return;

            SetIsLoading(true);
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(address));
            LoadError?.Invoke(this, new LoadErrorEventArgs(CefErrorCode.Failed, "No browser engine.", address));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs());
            SetIsLoading(false);
        }

        private void SetIsLoading(bool isLoading)
        {
            if (_isLoading == isLoading) return;

            _isLoading = isLoading;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(isLoading));
            CommandManager.InvalidateRequerySuggested();
        }

        private class SimpleCommand : ICommand
        {
            private readonly Action _execute;
            private readonly Func<bool> _canExecute;

            public SimpleCommand(Action execute, Func<bool> canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return _canExecute();
            }

            public void Execute(object parameter)
            {
                _execute();
            }
        }
    }
}
