/*
 * Records navigation page changes as timestamped NavigationBar rows in a list. When serialized,
 * the module writes them to NavigationBar.avro in Directory, and Clear empties the list.
 */
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class NavigationBarDetectModule : BaseDetectModule, INavigationBarDetectModule
    {
        private const string NavigationBarAvroFileName = @"NavigationBar.avro";

        private IList<NavigationBar> _navigationBarDatas = new List<NavigationBar>();

        public NavigationBarDetectModule()
        {
        }

        public override Task SerializeAvroDataToFileAync()
        {
            // With no rows, an already completed task is returned and no file is written.
            if (_navigationBarDatas.Count <= 0)
            {
                return Task.FromResult<object>(null);
            }

            var navigatorBarAvroFileName = Path.Combine(Directory, NavigationBarAvroFileName);
            // The buffer list itself is handed to the serializer.
            return dcsService.SerializeAvroDataToFileAync(_navigationBarDatas, S3AvroService.Metas, navigatorBarAvroFileName);
        }

        public override void Clear()
        {
            _navigationBarDatas.Clear();
        }

        /// <summary>
        /// Page names are stored as given, nulls included, and Timestamp is taken when this method
        /// runs.
        /// </summary>
        public void PageChanged(string firstLevelPage, string secondLevelPage)
        {
            var data = new NavigationBar();
            data.Timestamp = S3AvroFormater.GetUtcNow();
            data.FirstLevelPage = firstLevelPage;
            data.SecondLevelPage = secondLevelPage;
            data.ActionType = NavigationBarActionTypes.CurrentPageChanged;

            _navigationBarDatas.Add(data);
        }
    }
}
