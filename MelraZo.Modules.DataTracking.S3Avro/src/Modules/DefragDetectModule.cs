/*
 * Queues a timestamped Defrag record each time a defrag is run or a custom folder is added, and
 * writes the queue as one Avro file. The two action methods differ only in the DefragType they
 * set. The queue stays after a write and is emptied by Clear.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class DefragDetectModule : BaseDetectModule, IDefragDetectModule
    {
        #region Constants

        const string DefragAvroFileName = "Defrag.avro";

        #endregion // Constants

        #region Fields

        IList<Defrag> _defrags = new List<Defrag>();

        #endregion // Fields

        #region Methods

        public override Task SerializeAvroDataToFileAync()
        {
            // If the queue is empty, an already completed task is returned and no file path is
            // built.
            if (_defrags.Count == 0)
            {
                return Task.FromResult(default(bool));
            }

            string avroPath = System.IO.Path.Combine(Directory, DefragAvroFileName);
            return dcsService.SerializeAvroDataToFileAync(_defrags, S3AvroService.Metas, avroPath);
        }

        public override void Clear()
        {
            _defrags.Clear();
        }

        /// <summary>
        /// Records only that the action happened and when; no result or folder detail is stored.
        /// </summary>
        public void PerformDefrag()
        {
            Defrag defrag = new Defrag();
            defrag.Timestamp = S3AvroFormater.GetUtcNow();
            defrag.DefragType = DefragActionTypes.PerformDefrag;

            _defrags.Add(defrag);
        }

        public void AddCustomFolder()
        {
            Defrag defrag = new Defrag();
            defrag.Timestamp = S3AvroFormater.GetUtcNow();
            defrag.DefragType = DefragActionTypes.AddedCustomFolder;

            _defrags.Add(defrag);
        }

        #endregion // Methods
    }
}
