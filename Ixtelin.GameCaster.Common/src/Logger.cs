/*
 * Writes timestamped log lines to a rotating file and forwards each line to OnLog subscribers.
 * InitializeLog must run first to open the file; until then PrintLog only raises the event.
 * Dispose closes the writer, after which InitializeLog can reopen it.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Ixtelin.GameCaster.Common
{
    public class Logger : IGamecasterLogger
    {
        public TextWriter _streamWriter { get; private set; }

        public event EventHandler<string> OnLog;

        private void RaiseOnLog(string log)
        {
            EventHandler<string> handler = OnLog;
            if (handler != null)
            {
                handler(this, log);
            }
        }

        public Logger()
        {
        }

        /// <summary>
        /// Returns false if any step throws; log files live under dir relative to the assembly's
        /// folder. Example with logName "app" and fileCount 10: twelve existing files, sorted
        /// newest first, become app1.log to app10.log. The two oldest are deleted, and a fresh
        /// app.log is opened.
        /// </summary>
        public bool InitializeLog(string logName, string extension = ".log", int fileCount = 10, string dir = @"Log\Gamecaster\")
        {
            try
            {
                if (_streamWriter != null)
                {
                    _streamWriter.Dispose();
                    _streamWriter = null;
                }
                string logPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), dir);
                if (!Directory.Exists(logPath))
                {
                    Directory.CreateDirectory(logPath);
                }
                // The two ? wildcards match the base file and names with up to two characters
                // before the extension, such as app.log or app10.log.
                string[] files = Directory.GetFiles(logPath, string.Format("{0}??{1}", logName, extension), SearchOption.TopDirectoryOnly);
                if (files != null)
                {

                    List<FileInfo> files_Infos = files.Select(m => new FileInfo(m)).OrderByDescending(m => m.CreationTime).ToList();

                    // Every match is first renamed with a .tmp suffix, so the numbered targets
                    // below are free and no rename lands on a file that is still waiting to move.
                    files_Infos.ForEach(m => m.MoveTo(m.FullName + ".tmp"));

                    for (int i = files_Infos.Count; i > 0; i--)
                    {
                        FileInfo fileInfo = files_Infos[i - 1];
                        if (i <= fileCount)
                        {
                            string targetFile = string.Format("{0}{1}{2}", logName, i, extension);
                            targetFile = Path.Combine(logPath, targetFile);
                            if (File.Exists(targetFile))
                            {
                                File.Delete(targetFile);
                            }
                            fileInfo.MoveTo(targetFile);
                        }
                        else
                        {
                            fileInfo.Delete();
                        }
                    }
                }

                var filepath = Path.Combine(logPath, string.Format("{0}{1}", logName, extension));
                // Synchronized, so concurrent callers write whole lines, and AutoFlush pushes each
                // line out after it is written.
                _streamWriter = TextWriter.Synchronized(new StreamWriter(filepath) { AutoFlush = true });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public void Dispose()
        {
            if (_streamWriter != null)
            {
                _streamWriter.Flush();
                _streamWriter.Close();
                _streamWriter.Dispose();
                _streamWriter = null;
            }
        }

        public void PrintLog(string log)
        {
            try
            {
                // The timestamp is added before both the file write and the event, so subscribers
                // see the same text.
                log = string.Format("[{0}]{1}", DateTime.Now, log);
                if (_streamWriter != null)
                {
                    _streamWriter.WriteLine(log);
                }
                RaiseOnLog(log);
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown by an OnLog handler, is shown in a message box
                // instead of propagating.
                MessageBox.Show(string.Format("Log ex:{0}", ex));
            }
        }
    }


}
