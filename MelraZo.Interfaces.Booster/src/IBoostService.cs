using MelraZo.Interfaces.Booster.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelraZo.Interfaces.Booster
{
	/// <summary>
	/// Booster服务
	/// </summary>
	public interface IBoostService : IBoostServiceBase
	{
		/// <summary>
		/// 开始加速
		/// </summary>
		Task StartBoost(bool isLaunchGame = false, bool isHideWin = false);

		/// <summary>
		/// 恢复加速
		/// </summary>
		Task StartRestore();

		/// <summary>
		/// 获取目前进程
		/// </summary>
		Task<List<BoostProcess>> GetProcesses();

		/// <summary>
		/// 获取系统服务
		/// </summary>
		Task<List<BoostObject>> GetServices();

		/// <summary>
		/// 获取非微软系统服务
		/// </summary>
		Task<List<BoostObject>> GetNonWindowsServices();

		/// <summary>
		/// 获取不属于进程和服务其他加速项目
		/// </summary>
		Task<List<BoostOther>> GetOtherBoostItems();

		/// <summary>
		/// 设置进程的加速状态
		/// </summary>
		/// <param name="target">请求进程</param>
		/// <param name="boostNeeded">是否加速</param>
		Task SetProcessBoostState(BoostProcess target, bool boostNeeded);

		/// <summary>
		/// 设置微软服务的加速状态
		/// </summary>
		/// <param name="target">请求微软服务</param>
		/// <param name="boostNeeded">是否加速</param>
		Task SetServiceBoostState(BoostObject target, bool boostNeeded);

		/// <summary>
		/// 设置非微软服务的加速状态
		/// </summary>
		/// <param name="target">请求非微软服务</param>
		/// <param name="boostNeeded">是否加速</param>
		Task SetNonWindowsServiceBoostState(BoostObject target, bool boostNeeded);

		/// <summary>
		/// 设置其他加速项目的加速状态
		/// </summary>
		/// <param name="target">其他加速项目</param>
		/// <param name="boostNeeded">是否加速</param>
		Task SetOtherItemBoostState(BoostOther target, bool boostNeeded);

		/// <summary>
		/// 退出VisualDesk
		/// </summary>
		Task ExitGameVisualDesk();

		/// <summary>
		/// Takes the game's process id as a string, unlike the int Pid in BoostProcess. It is
		/// synchronous, unlike most members here.
		/// </summary>
		void SetVisualDeskGamePid(string pid);

		/// <summary>
		/// Turns CPU sleep mode on or off, and GetCpuSleepModeEnable reads it back. Await the
		/// returned Task before reading, so the new value has been applied.
		/// </summary>
		Task SetCpuSleepMode(bool isEnabled);

		/// <summary>
		/// 获取cpu休眠状态
		/// </summary>
		Task<bool> GetCpuSleepModeEnable();


		/// <summary>
		/// 获取VisualDesk是否被选中
		/// </summary>
		Task<bool> GetGameDesktopEnabled();

		/// <summary>
		/// 获取Explorer的选中
		/// </summary>
		Task<bool> GetExplorerEnabled();

		/// <summary>
		/// 修改配置文件
		/// </summary>
		/// <param name="isRecommended">是否启用推荐服务</param>
		Task ChangeConfigInfo(bool isRecommended);

		/// <summary>
		/// 获取加速配置
		/// </summary>
		Task<BoostConfig> GetBoostConfig();

		/// <summary>
		/// 设置自动加速开关
		/// </summary>
		/// <param name="enabled">控制开关</param>
		Task SetAutoBoostEnable(bool enabled);

		/// <summary>
		/// 强制启用推荐服务开关
		/// </summary>
		/// <param name="enabled">控制开关</param>
		Task SetRecommendedBoostEnable(bool enabled, Action fresh = null);

		/// <summary>
		/// 设置热键
		/// </summary>
		Task SetHotkey(BoostHotkeyTypes type, string key);


		/// <summary>
		/// 锁热键
		/// </summary>
		void SetHotkeyLock(bool isLock);


	}

}
