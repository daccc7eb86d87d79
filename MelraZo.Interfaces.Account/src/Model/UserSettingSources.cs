namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// Shared and Application have no described meaning here.
    /// </summary>
    public enum UserSettingSources
    {
        /// <summary>
        /// fetch local
        /// </summary>
        Local,

        /// <summary>
        /// fetch server
        /// </summary>
        Server,

        /// <summary>
        /// fetch the most recent copy between local and server
        /// </summary>
        MostRecent,
        Shared,
        Application,
    }
}
