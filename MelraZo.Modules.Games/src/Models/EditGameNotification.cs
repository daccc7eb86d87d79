/*
 * A dialog notification that carries the GameItem to edit and a Result flag; Content always reads
 * null and ignores assignments.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Models
{
    public class EditGameNotification : INotification
    {
        public object Content
        {
            get { return null; }
            set { }
        }

        public string Title { get; set; }

        public bool Result { get; set; }

        public GameItem Item { get; set; }
    }
}
