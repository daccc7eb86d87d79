namespace MelraZo.Interfaces.Booster.Model
{
	/// <summary>
	/// Shared by boost, defrag, diagnose and tweak. Ready is the default value, 0.
	/// </summary>
	public enum TaskStates
	{
		Ready,
		Processing,
		Completed,

		/// <summary>
		/// 还原模式
		/// </summary>
		Restoring
	}

	/// <summary>
	/// 动作触发者
	/// </summary>
	public enum BoostActionTriggerSources
	{
		/// <summary>
		/// 快捷键
		/// </summary>
		Hotkey,

		/// <summary>
		/// 自动
		/// </summary>
		Auto,

		/// <summary>
		/// 安全优化中心，游戏加速
		/// </summary>
		MainUI,

		/// <summary>
		/// 消息栏
		/// </summary>
		SystemTray,

	}

	public enum BoostHotkeyTypes
	{
		Start,

		Restore,

		ExitVisualDesktop
	}
}
