/*
 * Describes a game: display and source names, a status string, a console-viewer flag and an action
 * type.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    public class GameTitleInfo
    {
        public string GameName { get; set; }

        public string Status { get; set; }

        public string SourceGameName { get; set; }

        public bool IsConsoleViewer { get; set; }

        public ActionType ActionType { get; set; }
    }
}
