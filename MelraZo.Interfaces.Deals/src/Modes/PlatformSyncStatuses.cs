namespace MelraZo.Interfaces.Deals.Modes
{
	/// <summary>
	/// Numbers run from 99 to 110 outside the order shown here, and callers compare them by value,
	/// so existing numbers must stay.
	/// </summary>
	public enum PlatformSyncStatuses
	{
		// Continuing.
		Syncing = 99,

		/// <summary>
		/// The sync result was cleared, which happens when the platform is disconnected or sync is
		/// turned off.
		/// </summary>
		SyncResultIsDeleted = 100,

		// Succeed for last syncing of Wishlist.
		Success = 101,

		// Permission error while Wishlist is set to private.
		PermissionError = 102,

		// Wishlist account is not exist.
		AccountNameNotExist = 106,

		// Some games cannot found on Deals.
		SomeGamesNotAvailableOnDeals = 110,

		// Internal errors.
		SpiderError = 103,
		SourceIsEmpty = 104,
		Failed = 105,
	}
}
