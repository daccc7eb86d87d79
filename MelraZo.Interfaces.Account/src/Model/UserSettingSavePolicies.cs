namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Only Server reports a failure through a false result.
    /// </summary>
    public enum UserSettingSavePolicies
    {
        /// <summary>
        /// save in local, then try server
        /// </summary>
        Local,

        /// <summary>
        /// save in server, if failed, return false
        /// </summary>
        Server,

        /// <summary>
        /// save in server async, if failed, auto save in local
        /// </summary>
        ServerAsync,
        Shared,
        Application,
    }
}
