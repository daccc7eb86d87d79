/*
 * Collects usage data from a fixed set of detect modules and ships it as Avro files through a
 * DataCaptureService. Initialize builds the service and modules, then gives every module a folder
 * under a fresh l_{guid} directory in the cache root. Each timer cycle first switches the modules
 * to a new l_ folder. It then moves files from older l_ folders into merged_{uid} folders grouped
 * by module and file name, and combines each group into one file. Finally it uploads every file
 * outside the current folder and deletes what was sent. Boolean flags stop merge, upload and
 * serialize passes from starting twice, and Release stops them between files.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ixtelin.DCS;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Modules;

namespace MelraZo.Modules.DataTracking.S3Avro
{
    public class S3AvroService
    {
        /// <summary>
        /// Metadata written into every module's Avro file: entry assembly version, schema version
        /// and, when it can be built, a device fingerprint.
        /// </summary>
        private static readonly Dictionary<string, string> metas;
        private Timer timer;
        /// <summary>
        /// Delay between the end of one timer cycle and the start of the next, taken from the
        /// S3AvroUploadInterval setting in seconds.
        /// </summary>
        private TimeSpan uploadIntervalTime;
        private DataCaptureService dcs;
        private List<IDetectModule> detectModules = new List<IDetectModule>();
        private bool isSerializing;
        private bool isMerging;
        private bool isUploading;
        /// <summary>
        /// GUID of the l_ folder the modules currently write to; it is excluded from moving and
        /// uploading, and the upload loop compares against it to notice a newer cycle.
        /// </summary>
        private Guid currentDirectoryID;
        private bool isRunning;
        private bool isDisposed;
        private bool _isInitialized;

        public static Dictionary<string, string> Metas
        {
            get { return metas; }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        static S3AvroService()
        {
            metas = new Dictionary<string, string>();
            metas.Add("melrazo.version", Assembly.GetEntryAssembly().GetName().Version.ToString());
            metas.Add("schema.version", "1"); // avro schema version
            try
            {
                string deviceFingerPrint = GetDeviceFingerPrint();
                metas.Add("ixtelin.devicefingerprint", deviceFingerPrint);
            }
            catch (Exception e)
            {
                // If the fingerprint cannot be built the key is left out and the other metadata
                // stays in place.
                LogService.Error($"Bigdata set header userdevicefingerprint failed.\r\n{e}");
            }
        }

        /// <summary>
        /// Runs on a one-shot timer and rearms it only at the end, so cycles never overlap and the
        /// interval counts from the end of the previous cycle.
        /// </summary>
        private async void timer_Elapsed(object state)
        {
            if (isDisposed) return;

            try
            {
                // Switching folders first turns the folder used until now into an older l_ folder,
                // so the Merge that follows moves its files instead of excluding them.
                SetDirectoryID(Guid.NewGuid()); // 生成新的目录用于保存碎片数据，以便处理文件合并，无冲突
                ClearMemoryCache(); // 清除在内存中的数据
                await Merge(); // 合并碎片化文件
                // Checked again after the await because Release may have run while the merge was
                // pending.
                if (isDisposed) return;
                await UploadOtherFileAsync(currentDirectoryID); // 重传碎片数据
            }
            catch (Exception e)
            {
                LogService.Error($"UploadDCSFile Exception {e.Message}");
            }

            if (isDisposed) return;

            if (timer != null)
            {
                // A period of -1 ms disables repeats; e.g. an interval setting of 300 schedules
                // the next cycle five minutes after this one ends.
                timer.Change(uploadIntervalTime, TimeSpan.FromMilliseconds(-1));
            }
        }

        /// <summary>
        /// Arguments are checked before the initialized test, so empty values throw even on a
        /// repeat call, while a valid repeat call does nothing.
        /// </summary>
        public void Initialize(string uid, string token)
        {
            if (string.IsNullOrEmpty(uid))
                throw new ArgumentException("uid can not be empty or null");
            if (string.IsNullOrEmpty(token))
                throw new ArgumentException("token can not be empty or null");
            if (_isInitialized) return;
            if (!Directory.Exists(CommonPaths.S3AvroCacheFolderPath))
            {
                Directory.CreateDirectory(CommonPaths.S3AvroCacheFolderPath);
            }

            Ixtelin.DCS.AppConfig cfg = new Ixtelin.DCS.AppConfig
            {
                Host = Properties.Settings.Default.S3AvroUploadHost
                ,
                S3ApiUrl = "/api/upload_uri/",
                ClientSerect = "<CLIENT_SECRET>",
                ClientId = "<CLIENT_ID>",
                OAuthUrl = "/auth/token/",
                Port = ""
            };
            // The capture service must exist before the modules get their folders, because
            // SetDirectoryID hands it to each module.
            dcs = new DataCaptureService(cfg, uid, token);

            // This order is the order GetDetectModule searches and the serialize pass walks.
            detectModules.Clear();
            detectModules.Add(new BasicDataDetectModule());
            detectModules.Add(new DefragDetectModule());
            detectModules.Add(new DiagnoseDetectModule());
            detectModules.Add(new GameDetectModule());
            detectModules.Add(new ShareDetectModule());
            detectModules.Add(new TweaksDetectModule());
            detectModules.Add(new DealsDetectModule());
            detectModules.Add(new BoostDetectModule());
            detectModules.Add(new ProfileDetectModule());
            detectModules.Add(new WindowDetectModule());
            detectModules.Add(new ApplicationLifecycleDetectModule());
            detectModules.Add(new GameCasterDetectModule());
            detectModules.Add(new NavigationBarDetectModule());
            detectModules.Add(new OnboardingDetectModule());

            SetDirectoryID(Guid.NewGuid()); // 设置认证后的目录用于保存数据

            _isInitialized = true;
            isRunning = true;

            // A positive interval starts the timer at once (due time zero, no period); zero or
            // less runs a single merge and upload pass and schedules nothing more.
            long uploadInterval = Properties.Settings.Default.S3AvroUploadInterval;
            if (uploadInterval > 0)
            {
                uploadIntervalTime = TimeSpan.FromSeconds(uploadInterval);
                timer = new Timer(timer_Elapsed, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(-1));
            }
            else
            {
                DoUploadOtherFileAsync();
            }
        }

        /// <summary>
        /// Does nothing before Initialize or on a second call. Clearing isRunning makes the
        /// serialize and upload loops stop at their next item, and isDisposed stops the timer
        /// callback at its next check; files on disk are kept.
        /// </summary>
        public void Release()
        {
            if (!_isInitialized || isDisposed) return;
            isDisposed = true;
            if (timer != null)
            {
                timer.Dispose();
            }
            isUploading = false;
            isRunning = false;
        }

        /// <summary>
        /// Returns the first module assignable to T, or default(T) when none matches, which
        /// includes any call made before Initialize fills the list.
        /// </summary>
        public T GetDetectModule<T>() where T : IDetectModule
        {
            foreach (var item in detectModules)
            {
                if (item is T)
                {
                    return (T) item;
                }
            }

            return default(T);
        }

        // 清除在内存中的数据
        private void ClearMemoryCache()
        {
            foreach (var item in detectModules)
            {
                item.Clear();
            }
        }

        // 设置ID，同时将新的目录赋值给各个模块
        private void SetDirectoryID(Guid id)
        {
            // The ID is set before the loop because GetModuleSaveDirectory reads it to build each
            // module's path.
            currentDirectoryID = id;
            foreach (var item in detectModules)
            {
                string directrory = GetModuleSaveDirectory(item);
                item.Initlize(dcs, directrory);
            }
        }

        // 获取新的模块保存路径
        private string GetModuleSaveDirectory(IDetectModule item)
        {
            // Builds cacheRoot/l_{guid}/m_{module Id}, e.g. m_ApplicationLifecycle under the
            // current l_ folder, and creates it at once, so the folder exists before the module
            // saves anything.
            string directory = Path.Combine("l_" + currentDirectoryID.ToString(), "m_" + item.Id);
            directory = Path.Combine(CommonPaths.S3AvroCacheFolderPath, directory);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }
        // 假如目录不存在则创建新的
        private string GetMergeSaveDirectory(string uid, bool checkIOExist = true)
        {
            // One merged folder per uid, so data from several l_ folders of the same user ends up
            // together; passing false only builds the path.
            string directory = $"merged_{uid}";
            directory = Path.Combine(CommonPaths.S3AvroCacheFolderPath, directory);
            if (checkIOExist && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }

        // 将模块数据序列化到本地文件
        private async Task SerializeAvroDataToFilesAsync()
        {
            // The flag makes an overlapping call return at once; a stop through Release ends the
            // pass before the next module and resets the flag.
            if (isSerializing)
                return;
            isSerializing = true;

            string saveDirectory = null;
            foreach (var item in detectModules)
            {
                if (!isRunning)
                {
                    isSerializing = false;
                    return;
                }
                try
                {
                    await item.SerializeAvroDataToFileAync();
                    LogService.Error($"SerializeAvroDataToFileAync Success {item.Directory} ");
                }
                catch (Exception e)
                {
                    LogService.Error($"SerializeAvroDataToFileAync Failed, saveDirectory:{saveDirectory}\r\n{e}");
                }
            }
            isSerializing = false;
        }

        /// <summary>
        /// Used when no timer interval is set: one pass of merge then upload. It is async void, so
        /// exceptions are logged here and never reach the caller.
        /// </summary>
        private async void DoUploadOtherFileAsync()
        {
            try
            {
                await Merge();
                await UploadOtherFileAsync(currentDirectoryID);
            }
            catch (Exception e)
            {
                LogService.Error($"UploadDCSFile Failed {e.Message}  ");
            }
        }

        // 合并碎片化文件
        private async Task Merge()
        {
            // A pass already running makes this call return without waiting. Errors while moving
            // or merging are logged and the flag is reset, so the next cycle can try again.
            if (isMerging)
                return;
            isMerging = true;

            try
            {
                await MoveAvros(currentDirectoryID); // 转移数据到合并目录
                await MergeToSignleFile(); // 合并avro文件
            }
            catch (Exception e)
            {
                LogService.Error($"MergeAvros Failed {e.Message}  ");
            }

            isMerging = false;
        }

        private async Task UploadOtherFileAsync(Guid excludeGuid)
        {
            string[] allLoginDirectories = Directory.GetDirectories(CommonPaths.S3AvroCacheFolderPath);
            if (allLoginDirectories == null) return;
            if (isUploading) return;
            isUploading = true;

            // Skips only the current l_ folder; merged_{uid} folders and any l_ folders left
            // unmoved are walked two levels deep, to module folders and then their files.
            allLoginDirectories = allLoginDirectories.Where(m => !m.EndsWith($"l_{excludeGuid}")).ToArray();

            foreach (var loginItem in allLoginDirectories)
            {
                if (Directory.Exists(loginItem))
                {
                    string[] moduleDirectoris = Directory.GetDirectories(loginItem);
                    if (moduleDirectoris == null) { Directory.Delete(loginItem, true); continue; }

                    foreach (var modulesItem in moduleDirectoris)
                    {
                        if (!Directory.Exists(modulesItem)) continue;

                        string[] aviroFiles = Directory.GetFiles(modulesItem);
                        if (aviroFiles == null) { Directory.Delete(modulesItem, true); continue; }

                        foreach (var fileItem in aviroFiles)
                        {
                            // Stops when Release has run or when a newer cycle has changed
                            // currentDirectoryID, leaving the remaining files for a later pass.
                            if (!isRunning || excludeGuid != currentDirectoryID)
                            {
                                isUploading = false;
                                return;
                            }
                            try
                            {
                                await dcs.UploadAvroDataAsync(fileItem);
                                // A file is deleted only after its upload succeeds; a failed
                                // upload leaves it in place to be tried again on a later cycle.
                                File.Delete(fileItem);
                                LogService.Error($"UploadAvro Success  {fileItem}  ");
                            }
                            catch (Exception e)
                            {
                                LogService.Error($"UploadAvro Failed  {e}  {fileItem}");
                            }
                        }

                        // Folders are removed only once emptied, so a folder still holding a
                        // failed file stays.
                        DeleteDirectoryIf(modulesItem);
                    }
                    DeleteDirectoryIf(loginItem);
                }
            }
            if (!isRunning || excludeGuid != currentDirectoryID)
            {
                isUploading = false;
                return;
            }
            isUploading = false;
        }

        /// <summary>
        /// 将除@excludeGuid以为其他已经保存的数据转移至 merged_xxx 目录
        /// </summary>
        private async Task MoveAvros(Guid excludeGuid)
        {
            string[] allLoginDirectories = Directory.GetDirectories(CommonPaths.S3AvroCacheFolderPath);
            if (allLoginDirectories == null) return;
            // Skips merged_ folders and the folder modules are writing to, so only l_ folders from
            // earlier cycles or earlier runs are moved.
            allLoginDirectories = allLoginDirectories.Where(m => !m.Contains("merged_") && !m.EndsWith($"l_{excludeGuid}")).ToArray();
            foreach (var direcotryItem in allLoginDirectories)
            {
                string[] subDirectories = Directory.GetDirectories(direcotryItem);
                if (subDirectories == null || subDirectories.Length == 0)
                {
                    DeleteDirectoryIf(direcotryItem);
                    continue;
                }

                // An l_ folder with no readable uid is not moved; it is removed only if already
                // empty, otherwise its files stay where the upload pass finds them.
                string uid = await GetUidFromDirectory(subDirectories);
                if (string.IsNullOrEmpty(uid))
                {
                    DeleteDirectoryIf(direcotryItem);
                    continue;
                }

                string mergeSaveDirectory = GetMergeSaveDirectory(uid); // 保存路径/merged_xxx文件夹

                CutData(subDirectories, mergeSaveDirectory);

                // Removed only if CutData emptied every module folder inside it.
                DeleteDirectoryIf(direcotryItem);
            }
        }

        // 将 uid 目录下的数据移动至 merged_xxx 目录
        private void CutData(string[] subDirectories, string mergeSaveDirectory)
        {
            foreach (var classDirectoryPath in subDirectories) // 遍历数据Class目录
            {
                DirectoryInfo classDirectory = new DirectoryInfo(classDirectoryPath);
                // The uid lookup deletes module folders that hold no file.
                if (!classDirectory.Exists) continue;
                // Keeps the module folder name, so files land in merged_{uid}/m_{module}/.
                string mergedClassDirectory = Path.Combine(mergeSaveDirectory, classDirectory.Name);
                if (!Directory.Exists(mergedClassDirectory)) Directory.CreateDirectory(mergedClassDirectory);

                FileInfo[] files = classDirectory.GetFiles();
                if (files == null || files.Length == 0) continue;

                foreach (var fileInfo in files) // 遍历数据文件
                {
                    string fileName = fileInfo.Name;
                    // Replace drops every occurrence of the extension, e.g.
                    // ApplicationLifecycle.avro gives the folder name ApplicationLifecycle.
                    string fileNameWithoutExtension = fileName.Replace(fileInfo.Extension, ""); // 去掉文件名的后缀名，目的是用不带后缀的文件名作为文件夹名

                    string mergedClassNameDirectory = Path.Combine(mergedClassDirectory, fileNameWithoutExtension);
                    if (!Directory.Exists(mergedClassNameDirectory))
                        Directory.CreateDirectory(mergedClassNameDirectory);

                    string mergedAvroSavePath = Path.Combine(mergedClassNameDirectory, fileName); // 文件移动到指定目录后的路径
                    bool mergedAvroFileExist = File.Exists(mergedAvroSavePath); // 合并后的文件是否存在

                    int appendCount = 0;
                    // On a name clash a counter is appended to the full name, e.g.
                    // ApplicationLifecycle.avro, then ApplicationLifecycle.avro1, then
                    // ApplicationLifecycle.avro2, until a free name is found; all copies share one
                    // folder and are combined later.
                    while (mergedAvroFileExist)
                    {
                        appendCount++;
                        fileName = string.Format("{0}{1}", fileInfo.Name, appendCount);
                        mergedAvroSavePath = Path.Combine(mergedClassNameDirectory, fileName);
                        mergedAvroFileExist = File.Exists(mergedAvroSavePath);
                    }

                    File.Move(fileInfo.FullName, mergedAvroSavePath);
                }

                // The source module folder is removed only if all its files were moved.
                DeleteDirectoryIf(classDirectoryPath);
            }
        }

        // 对文件合并
        private async Task MergeToSignleFile()
        {
            string[] mergedDirectories = Directory.GetDirectories(CommonPaths.S3AvroCacheFolderPath);
            if (mergedDirectories == null) return;

            mergedDirectories = mergedDirectories.Where(m => m.Contains("merged_")).ToArray();
            if (mergedDirectories == null || mergedDirectories.Length == 0) return;

            foreach (var mergedDirectory in mergedDirectories)
            {
                await MergeToSignleFile(mergedDirectory);
            }
        }

        /// <summary>
        /// Expects merged_{uid}/m_{module}/{file name}/ folders of fragment files. Each group is
        /// read, combined and written once into its module folder, where the upload pass picks it
        /// up; empty folders met on the way are removed.
        /// </summary>
        private async Task MergeToSignleFile(string mergeSaveDirectory)
        {
            DirectoryInfo mergeSaveDirectoryInfo = new DirectoryInfo(mergeSaveDirectory);

            DirectoryInfo[] classDirectorys = mergeSaveDirectoryInfo.GetDirectories(); // 数据class目录
            if (classDirectorys == null || classDirectorys.Length == 0) { DeleteDirectoryIf(mergeSaveDirectory); return; }

            foreach (var item in classDirectorys)
            {
                DirectoryInfo[] fileDirectories = item.GetDirectories(); // 按数据类型分表，数据与数据的表
                if (fileDirectories == null || fileDirectories.Length == 0) { DeleteDirectoryIf(item.FullName); continue; }

                foreach (var classDirectoryItem in fileDirectories)
                {
                    FileInfo[] files = classDirectoryItem.GetFiles();
                    if (files == null || files.Length == 0) { DeleteDirectoryIf(classDirectoryItem.FullName); continue; }

                    List<Avro.Generic.GenericRecord> newData = new List<Avro.Generic.GenericRecord>();

                    // The metadata for the combined file is read from the last file in the
                    // listing.
                    FileInfo oldestFile = files[files.Length - 1];
                    Dictionary<string, string> meta = await dcs.GetMetas(oldestFile.FullName);

                    foreach (var fileItem in files)
                    {
                        var datas = await dcs.DeserializeAvroDataFromFile(fileItem.FullName);
                        if (datas != null)
                        {
                            newData.AddRange(datas);
                            // A fragment is deleted only when it deserialized; one that returns
                            // null stays, which also keeps its group folder from being removed
                            // below.
                            fileItem.Delete();
                        }
                    }

                    // Written to the module folder under the first listed fragment's name, e.g.
                    // m_ApplicationLifecycle/ApplicationLifecycle.avro.
                    string savePath = Path.Combine(files[0].Directory.Parent.FullName, files[0].Name);
                    // A combined file left by an earlier cycle, such as one whose upload failed,
                    // is read back and its records put ahead of the new ones, so they are kept in
                    // the rewritten file.
                    if (File.Exists(savePath))
                    {
                        var datas = await dcs.DeserializeAvroDataFromFile(savePath);
                        List<Avro.Generic.GenericRecord> existingData = datas?.ToList() ?? new List<Avro.Generic.GenericRecord>();
                        existingData.AddRange(newData);
                        newData = existingData;
                    }

                    await dcs.SerializeAvroDataToFileAync(newData, meta, savePath);

                    DeleteDirectoryIf(classDirectoryItem.FullName);
                }
            }
        }

        // 从一个guid目录下获得 uid
        private async Task<string> GetUidFromDirectory(string[] subDirectories)
        {
            // Returns the first non-empty ixtelin.uid value found in any file's metadata, or null.
            // Module folders without files are deleted on the way, and a file whose metadata
            // cannot be read is deleted too.
            string uid = null;
            foreach (var moduleItem in subDirectories) // 遍历module目录
            {
                string[] fileArray = Directory.GetFiles(moduleItem);
                if (fileArray == null || fileArray.Length == 0)
                {
                    DeleteDirectoryIf(moduleItem);
                    continue;
                }

                foreach (var fileItem in fileArray) // 遍历数据文件 获取uid
                {
                    Dictionary<string, string> metas = null;
                    try
                    {
                        metas = await dcs.GetMetas(fileItem);
                    }
                    catch (Exception e)
                    {
                        LogService.Error($"GetMetas Failed  {e.Message}  {fileItem}");
                        if (File.Exists(fileItem)) File.Delete(fileItem);
                    }

                    if (metas != null && metas.ContainsKey("ixtelin.uid"))
                    {
                        uid = metas["ixtelin.uid"];
                    }

                    if (!string.IsNullOrEmpty(uid)) return uid; // 获取到uid
                }
            }
            return null;
        }

        /// <summary>
        /// Lists the m_{moudleId} folder under each given folder, keeping only those that exist.
        /// </summary>
        private List<string> GetModuleSaveDirectories(string[] saveDirectories, string moudleId)
        {
            List<string> directories = new List<string>();
            foreach (var item in saveDirectories)
            {
                string ds = Path.Combine(item, "m_" + moudleId);
                if (!Directory.Exists(ds))
                    continue;
                directories.Add(ds);
            }
            return directories;
        }

        /// <summary>
        /// Deletes the folder only when it has neither files nor subfolders. The delete is not
        /// recursive, and failures are logged rather than thrown, so callers carry on.
        /// </summary>
        private void DeleteDirectoryIf(string directoryPath)
        {
            try
            {
                if (!Directory.Exists(directoryPath)) return;
                string[] childDirectorys = Directory.GetDirectories(directoryPath);
                string[] childFiles = Directory.GetFiles(directoryPath);
                if (childFiles == null || childFiles.Length == 0)
                    if (childDirectorys == null || childDirectorys.Length == 0)
                        Directory.Delete(directoryPath);
            }
            catch (Exception e)
            {
                LogService.Error($"删除失败:{directoryPath}, {e.Message}");
            }
        }

        /// <summary>
        /// Joins MAC address, volume serial and OS ID with underscores and Base64-encodes the UTF-8
        /// bytes; the values are encoded, not hashed.
        /// </summary>
        private static string GetDeviceFingerPrint()
        {
            string macAddress = PCInfoHelper.GetMacAddress();
            string diskNumber = PCInfoHelper.GetVolumeSerialNumber();
            string osID = PCInfoHelper.GetOsID();
            string content = string.Format("{0}_{1}_{2}", macAddress, diskNumber, osID);
            var bytes = System.Text.Encoding.UTF8.GetBytes(content);
            return Convert.ToBase64String(bytes);
        }
    }
}
