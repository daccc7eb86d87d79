/*
 * Plain model of a process entry, plus a list of entries that serializes under the root
 * SpecialGameProcesses with an empty namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelraZo.Services.Games.ProcessMonitorModel
{
    public class GameProcess
    {
        public string Type { get; set; }
        public string Name { get; set; }
        public string MapPath { get; set; }
    }

    [XmlRoot("SpecialGameProcesses", Namespace = "", IsNullable = false)]
    public class SpecialGameProcesses : List<GameProcess>
    {
    }
}
