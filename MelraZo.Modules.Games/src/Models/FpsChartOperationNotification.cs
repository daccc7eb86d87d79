/*
 * A dialog notification that bundles one game's name, last played time, background and list of FPS
 * records, plus a Result flag; Content always reads null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Modules.Games.Models
{
    public class FpsChartOperationNotification : INotification
    {
        public object Content
        {
            get { return null; }
            set { }
        }

        public string Title { get; set; }

        public bool Result { get; set; }

        public FPSBackground Background { get; set; }

        public DateTime LastPlayedTime { get; set; }

        public List<FPSRecord> Datas { get; set; }

        public string GameName { get; set; }
    }
}
