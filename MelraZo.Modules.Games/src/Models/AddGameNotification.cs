/*
 * A dialog notification whose Title is always read from the language service under Games_AddGame
 * in title case; setting Title or Content has no effect.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Modules.Games.Models
{
    public class AddGameNotification : INotification
    {
        public object Content
        {
            get { return null; }
            set { }
        }

        public string Title
        {
            get { return LanguageService.GetText("Games_AddGame", TextCases.Title); }
            set { }
        }

        public bool Result { get; set; }
    }
}
