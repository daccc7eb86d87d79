/*
 * A dialog notification that carries a bitmap Source and a Result flag; Content always reads null,
 * and setting it has no effect.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Modules.Games.ViewModels;

namespace MelraZo.Modules.Games.Models
{
    public class FpsBackgroundPositionNotification : INotification
    {
        public object Content
        {
            get { return null; }
            set { }
        }

        public string Title { get; set; }

        public bool Result { get; set; }

        public BitmapSource Source { get; set; }
    }
}
