using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MelraZo.Common.Common
{
    public static class IniFileHelper
    {
        /// <summary>
        /// Brings a user's copy of an ini file up to date with the default one: sections and keys
        /// the default has and the user file lacks are added with the default values; values the
        /// user file already has are kept. The user file is rewritten only when something was added.
        /// </summary>
        public static void CheckIniFile(string defaultIniFile, string userIniFile)
        {
            var defaultSections = Read(File.ReadAllLines(defaultIniFile));
            var userLines = File.ReadAllLines(userIniFile).ToList();
            var userSections = Read(userLines);

            bool isChanged = false;
            foreach (var section in defaultSections)
            {
                Dictionary<string, string> userKeys;
                if (!userSections.TryGetValue(section.Key, out userKeys))
                {
                    userLines.Add(string.Format("[{0}]", section.Key));
                    foreach (var pair in section.Value)
                    {
                        userLines.Add(string.Format("{0}={1}", pair.Key, pair.Value));
                    }
                    isChanged = true;
                    continue;
                }

                var missing = section.Value.Where(p => !userKeys.ContainsKey(p.Key)).ToList();
                if (missing.Count == 0) continue;

                // The missing keys go to the end of the user's section.
                int insertAt = FindSectionEnd(userLines, section.Key);
                foreach (var pair in missing)
                {
                    userLines.Insert(insertAt++, string.Format("{0}={1}", pair.Key, pair.Value));
                }
                isChanged = true;
            }

            if (isChanged)
            {
                File.WriteAllLines(userIniFile, userLines, Encoding.Default);
            }
        }

        /// <summary>
        /// Sections by name, each with its keys and values, both compared without case. Keys before
        /// the first section belong to the section "".
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> Read(IEnumerable<string> lines)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            var current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sections[string.Empty] = current;
            foreach (var rawLine in lines)
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) continue;

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sections[name] = current;
                    }
                    continue;
                }

                int index = line.IndexOf('=');
                if (index <= 0) continue;

                string key = line.Substring(0, index).Trim();
                if (!current.ContainsKey(key))
                {
                    current[key] = line.Substring(index + 1).Trim();
                }
            }

            if (sections[string.Empty].Count == 0)
            {
                sections.Remove(string.Empty);
            }
            return sections;
        }

        private static int FindSectionEnd(List<string> lines, string sectionName)
        {
            int index = 0;
            if (sectionName.Length > 0)
            {
                index = lines.FindIndex(p => string.Equals(p.Trim(), string.Format("[{0}]", sectionName), StringComparison.OrdinalIgnoreCase)) + 1;
            }

            int end = index;
            for (int i = index; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[")) break;
                if (line.Length > 0) end = i + 1;
            }
            return end;
        }
    }
}
