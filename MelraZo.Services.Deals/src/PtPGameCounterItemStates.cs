namespace MelraZo.Services.Deals
{
    /// <summary>
    /// 给Game Counter 任务用的枚举, 旨在表示对单个任务的执行所包含的不同阶段
    /// </summary>
    enum PtPGameCounterItemStates
    {
        /// <summary>
        /// 不被支持的任务: 这个任务已经过期, 已被领取奖励, 或者基于规则限制不能开始
        /// </summary>
        Unsupported = 0,
        /// <summary>
        /// 准备发送启动任务的配置
        /// </summary>
        ReadyToSendStart,
        /// <summary>
        /// 发送启动任务中
        /// </summary>
        SendingStart,
        /// <summary>
        /// 启动任务失败: 不是网络层面的失败, 而是启动的时候API返回说失败 (不包括已经成功的情况)
        /// </summary>
        SendStartFailed,
        /// <summary>
        /// 准备结束并守呼任务
        /// </summary>
        ReadyToSendEnd,
        /// <summary>
        /// 结束任务中
        /// </summary>
        SendingEnd,
        /// <summary>
        /// 结束任务失败: 不是网络层面的失败, 而是结束任务时API返回说失败 (不包括已经成功的情况)
        /// </summary>
        SendEndFailed,
        /// <summary>
        /// 准备领取任务奖励
        /// </summary>
        ReadyToClaim,
        /// <summary>
        /// 任务奖励领取中
        /// </summary>
        Claiming,
        /// <summary>
        /// 任务奖励领取失败
        /// </summary>
        ClaimFailed,
    }
}
