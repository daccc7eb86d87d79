namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Online_Disconnected means logged in but without a network connection.
    /// </summary>
    public enum UserOnlineStates
    {
        Undefined,
        Offline,
        /// <summary>
        /// 网络连接正常
        /// </summary>
        Online_Connected,
        /// <summary>
        /// 没有网络，无法连接到服务器
        /// </summary>
        Online_Disconnected,
    }
}
