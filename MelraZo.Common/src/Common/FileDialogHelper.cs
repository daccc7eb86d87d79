using System;
using System.IO;
using Microsoft.Win32;

namespace MelraZo.Common.Common
{
    /// <summary>
    /// What the user chose in a file dialog. Stream is the chosen file, opened for reading after an
    /// open dialog and for writing (created anew) after a save dialog that asked for it; the caller
    /// disposes it.
    /// </summary>
    public class FileDialogResult
    {
        private Stream _stream;
        private readonly Func<Stream> _openStream;

        public FileDialogResult()
        {
        }

        internal FileDialogResult(string fileName, Func<Stream> openStream)
        {
            IsValid = true;
            FileName = fileName;
            _openStream = openStream;
        }

        /// <summary>
        /// False when the user cancelled the dialog.
        /// </summary>
        public bool IsValid { get; private set; }

        public string FileName { get; private set; }

        /// <summary>
        /// The chosen file's stream, opened on first use; null when cancelled or not asked for.
        /// </summary>
        public Stream Stream
        {
            get
            {
                if (_stream == null && _openStream != null)
                {
                    _stream = _openStream();
                }
                return _stream;
            }
        }
    }

    public static class FileDialogHelper
    {
        public static FileDialogResult ShowOpenFileDialog(string filter, string defaultExt, string initialDirectory)
        {
            var dialog = new OpenFileDialog
            {
                Filter = filter,
                DefaultExt = defaultExt,
                InitialDirectory = initialDirectory,
                CheckFileExists = true
            };
            if (dialog.ShowDialog() != true)
            {
                return new FileDialogResult();
            }

            string fileName = dialog.FileName;
            return new FileDialogResult(fileName, () => new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        /// <summary>
        /// With isOpenStream the result's Stream creates the chosen file for writing.
        /// </summary>
        public static FileDialogResult ShowSaveFileDialog(string fileName, string filter, string defaultExt, string initialDirectory, bool isOpenStream)
        {
            var dialog = new SaveFileDialog
            {
                FileName = fileName,
                Filter = filter,
                DefaultExt = defaultExt,
                InitialDirectory = initialDirectory,
                OverwritePrompt = true
            };
            if (dialog.ShowDialog() != true)
            {
                return new FileDialogResult();
            }

            string chosen = dialog.FileName;
            Func<Stream> openStream = null;
            if (isOpenStream)
            {
                openStream = () => new FileStream(chosen, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            return new FileDialogResult(chosen, openStream);
        }
    }
}
