/*
 * Serializable boost settings: a recommended-services flag that defaults to true, an auto-boost
 * flag, three hotkey strings, and toggles for the game desktop and Explorer.
 */
using System;

namespace MelraZo.Interfaces.Booster.Model
{
	[Serializable]
	public class BoostConfig
	{
		public	bool	IsRecommended			{ get; set; } = true;
		public	bool	IsAutoBoost				{ get; set; }
		public	string	StartBoostHotkey		{ get; set; }
		public	string	StartResoteHotkey		{get; set;}
		public	string	ExitVisualDesktopHotkey { get; set; }
		public	bool	IsGameDesktopEnabled	{ get; set; }
		public	bool	IsExplorerEnabled		{ get; set; }
	}
}
