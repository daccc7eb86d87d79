/*
 * Numeric codes for genres, store platforms, promotion types and wishlist privacy; explicit values
 * tie each name to a fixed number.
 */
using System;

namespace MelraZo.Interfaces.Deals.Modes
{
	// this enum should be use same with our SQL settings
	public enum GameGenres
	{
		/// <summary>
		/// No member is zero, so default(GameGenres) matches no named genre.
		/// </summary>
		Action = 1,
		Adventure = 2,
		Strategy = 3,
		RPG = 4,
		Puzzle = 5,
		Racing = 6,
		FPS = 7,
		Simulations = 8,
		Sports = 9,
		MOBA = 10,
		VR = 11,
	}

	public enum GamePlatforms
	{
		Unknown = 0,
		Steam = 1,
		GOG = 2,
		Origin = 3,
		GreenManGaming = 4,
		Amazon = 5,
		GamersGate = 6,
		GameStop = 7,
		UPlay = 11,
		BattleNet = 12,
		HumbleBundleStore = 13,
		Paradox = 14,
		IndieGala = 15,
		BundleStars = 16,
		Nuuvem = 17,
		GamesRepublic = 18,
		Chronogg = 19,
		DorneRa = 20,
		IxtelinGameStore = 21,
		Standard = 100,
	}

	public enum GamePromotionTypes
	{
		None = 0,

		Promotion1 = 1,  // Normal
		Promotion2 = 2,  // Highlighted
	}

	public enum WishlistPrivacies
	{
		/// <summary>
		/// None is -1, so an uninitialised field defaults to Public, not None.
		/// </summary>
		None = -1,
		Public = 0,
		Private = 1,
	}
}
