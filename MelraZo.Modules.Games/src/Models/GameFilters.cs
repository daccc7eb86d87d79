namespace MelraZo.Modules.Games.Models
{
    /// <summary>
    /// Which games the library page lists.
    /// </summary>
    public enum GameFilters
    {
        AllGames,
        InstalledGames,
        PlayedThisWeek,
        PtPGames,
    }
}
