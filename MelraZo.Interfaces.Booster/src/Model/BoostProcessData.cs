/*
 * Progress snapshot that cannot be changed from outside: the counts are fixed in the constructor,
 * which also derives the two progress percentages from them. Only TotalOptimizedProcessesCount and
 * TaskState remain publicly settable.
 */
namespace MelraZo.Interfaces.Booster.Model
{
	public class BoostProcessData
	{
		public int MainProgress { get; private set; }
		public int FreedRAM { get; private set; }
		public int	CurrentOptimizedProcessesCount	{ get; private set; }
		public int	TotalOptimizedProcessesCount	{ get; set; }
		public int FreeRAMProgress { get; private set; }

		public int SuspendedProcessesCount { get; private set; }
		public int TotalSuspendedProcessesCount { get; private set; }
		public int SuspendProcessesProgress { get; private set; }

		public TaskStates TaskState { get; set; }

		public BoostProcessData(int mainProgress,
								int currentFreedRAM, 
								int currentOptimizedProcessesCount, 
								int totalOptimizedProcessesCount,
								int currentSuspendedProcessesCount,
								int totalSuspendedProcessesCount)
		{
			MainProgress							= mainProgress;
			FreedRAM								= currentFreedRAM;
			CurrentOptimizedProcessesCount			= currentOptimizedProcessesCount;
			TotalOptimizedProcessesCount			= totalOptimizedProcessesCount;
			SuspendedProcessesCount					= currentSuspendedProcessesCount;
			TotalSuspendedProcessesCount			= totalSuspendedProcessesCount;
			// Percentages truncate toward zero, and a zero total counts as 100. For example, 1 of
			// 3 suspended gives 33, and 0 of 0 gives 100.
			SuspendProcessesProgress				= totalSuspendedProcessesCount == 0 ? 100 : (int)((double)currentSuspendedProcessesCount / (double)totalSuspendedProcessesCount * 100.0);
			// FreeRAMProgress is derived from the optimized-process counts, not from freed RAM. It
			// is not recomputed if TotalOptimizedProcessesCount is set later.
			FreeRAMProgress							= totalOptimizedProcessesCount == 0 ? 100 : (int)((double)currentOptimizedProcessesCount / (double)totalOptimizedProcessesCount * 100.0);

		}
	}
}
