/*
 * Runs the tracking service three times against a loopback HTTP recorder. The first run writes its
 * page record. The second meets status 500, so its upload fails and one merged file is kept. The
 * third, with status 200, uploads that merged file and the folder empties. The uploaded Avro body
 * is then read back to check the two earlier pages and the user id.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Avro.File;
using Avro.Generic;
using Ixtelin.Common.Storage;
using MelraZo.Common.Common;
using MelraZo.Modules.DataTracking.S3Avro;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    /// <summary>
    /// xUnit runs tests of one collection one at a time, so the app name and settings changed here
    /// are not changed by another test meanwhile.
    /// </summary>
    [Collection("StorageService")]
    public class S3AvroCacheTests
    {
        /// <summary>
        /// Polls every 50 ms for up to 15 s, then asserts once more, so a timeout fails the test
        /// instead of hanging it.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(15))
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// Records one page change for user-7 and requires the Avro file to be written before the
        /// caller continues; the caller releases the service.
        /// </summary>
        private static S3AvroService StartRun(string firstPage, string secondPage)
        {
            var service = new S3AvroService();
            service.Initialize("user-7", "token-7");
            var module = service.GetDetectModule<INavigationBarDetectModule>();
            module.PageChanged(firstPage, secondPage);
            Assert.True(module.TrySerializeAvroDataToFileAync().Result);
            return service;
        }

        private static string[] MergedFiles()
        {
            string merged = Path.Combine(CommonPaths.S3AvroCacheFolderPath, "merged_user-7");
            try
            {
                return Directory.GetFiles(merged, "*.avro", SearchOption.AllDirectories);
            }
            catch (DirectoryNotFoundException)
            {
                // Not made yet, or deleted by the upload while it is read.
                return new string[0];
            }
        }

        [Fact]
        public void EarlierRunsAreMergedKeptWhenTheUploadFailsThenUploadedOnce()
        {
            Start.StartTestLogger.EnsureInitialized();
            StorageService.SetAppName("Ixtelin", "MelraZoTest_" + Guid.NewGuid().ToString("N"));
            using (var server = new LoopbackRecorder())
            {
                // The settings class is reached by reflection; setting S3AvroUploadHost sends
                // every upload request to the recorder's port.
                var settings = (SettingsBase)typeof(S3AvroService).Assembly.GetType("MelraZo.Modules.DataTracking.Properties.Settings").GetProperty("Default").GetValue(null);
                settings["S3AvroUploadHost"] = "http://127.0.0.1:" + server.Port + "/";
                server.Respond = request =>
                    request.StartsWith("POST /auth/token/") ? "{\"access_token\":\"granted\"}" :
                    request.StartsWith("GET /api/upload_uri/") ? "{\"upload_uri\":\"/store/NavigationBar.avro\"}" : "";

                StartRun("Games", "Games_MyGames").Release();

                server.StatusCode = 500;
                var second = StartRun("Booster", "Booster_Boost");
                WaitFor(() => server.Requests.Count == 1 && MergedFiles().Length == 1);
                // Leaves the failed upload time to finish before release, so the single-file check
                // also covers what happens after the failure.
                Thread.Sleep(200);
                second.Release();
                Assert.Single(MergedFiles());

                server.StatusCode = 200;
                var third = StartRun("Deals", "Deals_Featured");
                // The recorder adds under this lock while the upload is still sending.
                WaitFor(() =>
                {
                    lock (server.Requests)
                        if (!server.Requests.Any(r => r.StartsWith("PUT /store/NavigationBar.avro")))
                            return false;
                    return MergedFiles().Length == 0;
                });
                third.Release();

                // Request 0 is the failed attempt, so the third run's token, upload-uri and PUT
                // requests land at indexes 1, 2 and 3.
                Assert.Contains("client_id=", server.Requests[1]);
                Assert.StartsWith("GET /api/upload_uri/?file_name=NavigationBar.avro Bearer granted", server.Requests[2]);
                byte[] uploaded = server.Bodies[3];
                using (var reader = DataFileReader<GenericRecord>.OpenReader(new MemoryStream(uploaded)))
                {
                    var pages = new System.Collections.Generic.List<string>();
                    while (reader.HasNext())
                    {
                        var record = reader.Next();
                        pages.Add((string)record["FirstLevelPage"] + "/" + (string)record["SecondLevelPage"]);
                    }
                    // Sorting removes any dependence on merge order; the body holds only the two
                    // earlier runs' pages.
                    pages.Sort();
                    Assert.Equal(new[] { "Booster/Booster_Boost", "Games/Games_MyGames" }, pages);
                    Assert.Equal("user-7", reader.GetMetaString("ixtelin.uid"));
                }
            }
        }
    }
}
