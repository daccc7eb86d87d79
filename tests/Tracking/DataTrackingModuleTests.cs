/*
 * Checks what the data tracking code writes to its Avro cache files in three cases: a launch from
 * the system tray, a finished boost, and a recording made during a stream. Each test starts a
 * tracking service for a fresh user over a newly named storage area and feeds it events. It then
 * waits for the write or forces it, and opens the single matching .avro file in the cache folder
 * with the Avro generic reader.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Avro.File;
using Avro.Generic;
using Ixtelin.Common.Storage;
using Ixtelin.GameCaster.Common.Stream;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Modules.DataTracking;
using MelraZo.Modules.DataTracking.S3Avro;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    /// <summary>
    /// The tests change StorageService's static app name, so the collection keeps them from running
    /// at once.
    /// </summary>
    [Collection("StorageService")]
    public class DataTrackingModuleTests
    {
        [Fact]
        public void GameLaunchedFromTheSystrayIsRecordedAsASystrayLaunch()
        {
            var service = StartService("user-8");
            // The module is made without running any constructor, and only its service field is
            // filled in by reflection, so the private exit handler runs with every other field at
            // its default.
            var module = (DataTrackingModule)FormatterServices.GetUninitializedObject(typeof(DataTrackingModule));
            typeof(DataTrackingModule).GetField("_s3AvroService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(module, service);

            // The arguments are the game name, the entry id, a start five minutes ago, an end of
            // now, and the Systray trigger source.
            typeof(DataTrackingModule).GetMethod("SendExitGameToS3Avro", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(module, new object[] { "Game", "entry-1", DateTime.Now.AddMinutes(-5), DateTime.Now, (TriggerSources?)TriggerSources.Systray });

            string mechanism = null;
            var watch = Stopwatch.StartNew();
            // The write is not awaited here, so the file is polled every 50 ms for up to 15
            // seconds. If it never appears, null reaches the assertion below.
            while (mechanism == null && watch.Elapsed < TimeSpan.FromSeconds(15))
            {
                Thread.Sleep(50);
                mechanism = ReadMechanism();
            }
            // The service is released whether or not a value was read.
            service.Release();
            // A Systray trigger is recorded as the SystrayMiniWindow mechanism.
            Assert.Equal("SystrayMiniWindow", mechanism);
        }

        [Fact]
        public void ACompletedBoostsCountsGoIntoTheRecordItsStartAdded()
        {
            var service = StartService("user-9");
            var module = service.GetDetectModule<IBoostDetectModule>();
            module.BeginBoost("Game", "entry-1", BoostTypes.AutoViaMainUI);
            // The counts 4 and 512 go into the record that BeginBoost started for this game and
            // entry.
            module.RecordBoost(4, 512);
            // Forces the write to Boost.avro, which the read below needs.
            Assert.True(module.TrySerializeAvroDataToFileAync().Result);
            service.Release();

            var file = Directory.GetFiles(CommonPaths.S3AvroCacheFolderPath, "Boost.avro", SearchOption.AllDirectories).Single();
            using (var reader = DataFileReader<GenericRecord>.OpenReader(file))
            {
                var record = reader.NextEntries.Single();
                Assert.Equal("Game", record["GameName"]);
                Assert.Equal(4, record["SuspendedProcessCount"]);
                Assert.Equal(512, record["FreedRAM"]);
            }
        }

        [Fact]
        public void RecordingStartedDuringAStreamKeepsBothSessionsApart()
        {
            var service = StartService("user-11");
            var module = service.GetDetectModule<IGameCasterDetectModule>();
            module.StartStreaming("Game", "entry-1", StreamingPlatform.Twitch, "", false);
            module.StartRecording("Game", "entry-1", "");
            module.StopRecording("Game", "entry-1");
            module.StopStreaming("Game", "entry-1");
            Assert.True(module.TrySerializeAvroDataToFileAync().Result);
            service.Release();

            var file = Directory.GetFiles(CommonPaths.S3AvroCacheFolderPath, "GameCaster.avro", SearchOption.AllDirectories).Single();
            using (var reader = DataFileReader<GenericRecord>.OpenReader(file))
            {
                // Start streaming, start recording, stop recording, stop streaming.
                var ids = reader.NextEntries.Select(r => (string)r["SessionID"]).ToArray();
                Assert.Equal(4, ids.Length);
                // Stream start and stop share one session id, recording start and stop share
                // another, and the two ids differ.
                Assert.Equal(ids[0], ids[3]);
                Assert.Equal(ids[1], ids[2]);
                Assert.NotEqual(ids[0], ids[1]);
            }
        }

        /// <summary>A tracking service for the user, over a storage folder of its own.</summary>
        private static S3AvroService StartService(string uid)
        {
            Start.StartTestLogger.EnsureInitialized();
            StorageService.SetAppName("Ixtelin", "MelraZoTest_" + Guid.NewGuid().ToString("N"));
            var service = new S3AvroService();
            service.Initialize(uid, "token-" + uid);
            return service;
        }

        /// <summary>The launch mechanism in the run's LanchGame.avro, once the file is written.</summary>
        private static string ReadMechanism()
        {
            try
            {
                var file = Directory.GetFiles(CommonPaths.S3AvroCacheFolderPath, "LanchGame.avro", SearchOption.AllDirectories).Single();
                using (var reader = DataFileReader<GenericRecord>.OpenReader(file))
                {
                    // The mechanism is an Avro enum field, and Value is its symbol name.
                    return ((GenericEnum)reader.Next()["Mechanism"]).Value;
                }
            }
            catch (Exception)
            {
                // A missing, unreadable or duplicated file counts as not yet written.
                return null;
            }
        }
    }
}
