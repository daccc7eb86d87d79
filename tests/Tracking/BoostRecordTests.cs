using System;
using System.IO;
using System.Linq;
using Avro.File;
using Avro.Generic;
using Ixtelin.Common.Storage;
using MelraZo.Common.Common;
using MelraZo.Modules.DataTracking.S3Avro;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using Xunit;

namespace MelraZo.Tests.Tracking
{
    [Collection("StorageService")]
    public class BoostRecordTests
    {
        [Fact]
        public void ACompletedBoostsCountsGoIntoTheRecordItsStartAdded()
        {
            Start.StartTestLogger.EnsureInitialized();
            StorageService.SetAppName("Ixtelin", "MelraZoTest_" + Guid.NewGuid().ToString("N"));
            var service = new S3AvroService();
            service.Initialize("user-9", "token-9");
            var module = service.GetDetectModule<IBoostDetectModule>();
            module.BeginBoost("Game", "entry-1", BoostTypes.AutoViaMainUI);
            module.RecordBoost(4, 512);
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
    }
}
