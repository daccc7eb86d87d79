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
using MelraZo.Common.Common;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Modules.DataTracking;
using MelraZo.Modules.DataTracking.S3Avro;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("StorageService")]
    public class DataTrackingModuleTests
    {
        [Fact]
        public void GameLaunchedFromTheSystrayIsRecordedAsASystrayLaunch()
        {
            Start.StartTestLogger.EnsureInitialized();
            StorageService.SetAppName("Ixtelin", "MelraZoTest_" + Guid.NewGuid().ToString("N"));
            var service = new S3AvroService();
            service.Initialize("user-8", "token-8");
            var module = (DataTrackingModule)FormatterServices.GetUninitializedObject(typeof(DataTrackingModule));
            typeof(DataTrackingModule).GetField("_s3AvroService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(module, service);

            typeof(DataTrackingModule).GetMethod("SendExitGameToS3Avro", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(module, new object[] { "Game", "entry-1", DateTime.Now.AddMinutes(-5), DateTime.Now, (TriggerSources?)TriggerSources.Systray });

            string mechanism = null;
            var watch = Stopwatch.StartNew();
            while (mechanism == null && watch.Elapsed < TimeSpan.FromSeconds(15))
            {
                Thread.Sleep(50);
                mechanism = ReadMechanism();
            }
            service.Release();
            Assert.Equal("SystrayMiniWindow", mechanism);
        }

        /// <summary>The launch mechanism in the run's LanchGame.avro, once the file is written.</summary>
        private static string ReadMechanism()
        {
            try
            {
                var file = Directory.GetFiles(CommonPaths.S3AvroCacheFolderPath, "LanchGame.avro", SearchOption.AllDirectories).Single();
                using (var reader = DataFileReader<GenericRecord>.OpenReader(file))
                {
                    return ((GenericEnum)reader.Next()["Mechanism"]).Value;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
