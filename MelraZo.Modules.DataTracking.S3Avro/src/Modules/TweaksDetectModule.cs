/*
 * Records tweak actions (optimizing, importing, exporting and reverting settings) as timestamped
 * records in one list and writes them to Tweaks.avro on serialization. Every public action method
 * funnels into AddModel with an action type, and Clear empties the list.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    /// <summary>
    ///     优化统计
    /// </summary>
    internal class TweaksDetectModule : BaseDetectModule, ITweaksDetectModule
    {
        private const string TweaksAvroFileName = "Tweaks.avro";

        private IList<Tweaks> tweaks = new List<Tweaks>();

        /// <summary>
        ///     序列化数据到本地磁盘
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            // An empty list skips the write and returns a completed task, so no file is created.
            if (this.tweaks.Count == 0)
            {
                return Task.FromResult<object>(null);
            }

            var path = Path.Combine(Directory, TweaksDetectModule.TweaksAvroFileName);
            return this.dcsService.SerializeAvroDataToFileAync(this.tweaks, S3AvroService.Metas, path);
        }

        /// <summary> 清空数据列表 </summary>
        public override void Clear()
        {
            this.tweaks.Clear();
        }

        public void Optimize(bool isCustom)
        {
            // isCustom picks the action: true records CustomOptimized, and false records
            // RecommendedOptimized.
            if (isCustom)
            {
                this.AddModel(TweaksActionTypes.CustomOptimized);
            }
            else
            {
                this.AddModel(TweaksActionTypes.RecommendedOptimized);
            }
        }

        public void ImportTweaks()
        {
            this.AddModel(TweaksActionTypes.Import);
        }

        public void ExportTweaks()
        {
            this.AddModel(TweaksActionTypes.Export);
        }

        /// <summary>
        /// The two revert methods differ only in which default is recorded; neither takes
        /// arguments.
        /// </summary>
        public void RevertToWindowsDefault()
        {
            this.AddModel(TweaksActionTypes.RevertToWindowsDefault);
        }

        public void RevertToIxtelinDefault()
        {
            this.AddModel(TweaksActionTypes.RevertToIxtelinDefault);
        }

        /// <summary>
        /// Only the action type and the current UTC time are stored, so two identical actions
        /// differ only by timestamp.
        /// </summary>
        private void AddModel(TweaksActionTypes tweaksActionTypes)
        {
            var model = new Tweaks
            {
                ActionType = tweaksActionTypes,
                Timestamp = S3AvroFormater.GetUtcNow()
            };

            this.tweaks.Add(model);
        }
    }
}
