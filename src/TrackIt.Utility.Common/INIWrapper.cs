using System;
using System.Collections.Generic;
using System.IO;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Reads and writes values of an INI file (trackit.cfg, auditcfg.ini, master.cfg) in managed
    /// code. Sections and keys are matched without regard to case.
    /// </summary>
    public class INIWrapper
    {
        private string _fileName;

        public INIWrapper(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Returns the text after the first '=', trimmed, with one pair of enclosing single or double
        /// quotes removed; an empty string when the file, the section or the key is missing.
        /// </summary>
        public string GetINIValue(string section, string key)
        {
            if (!File.Exists(_fileName))
                return String.Empty;

            List<string> lines = new List<string>(File.ReadAllLines(_fileName));
            int sectionEnd;
            int index = FindKey(lines, section, key, out sectionEnd);
            if (index < 0)
                return String.Empty;

            string value = lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
            if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0])
            {
                value = value.Substring(1, value.Length - 2);
            }

            return value;
        }

        /// <summary>
        /// Sets the key in place, or adds it at the end of its section, or adds the section at the
        /// end of the file, which is created when missing. Every other line is kept as it was. Throws
        /// when the file cannot be written.
        /// </summary>
        public void WriteINIValueWithException(string section, string key, string value)
        {
            List<string> lines = File.Exists(_fileName) ? new List<string>(File.ReadAllLines(_fileName)) : new List<string>();
            string entry = key + "=" + value;
            int sectionEnd;
            int index = FindKey(lines, section, key, out sectionEnd);

            if (index >= 0)
            {
                lines[index] = entry;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, entry);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(entry);
            }

            File.WriteAllLines(_fileName, lines.ToArray());
        }

        /// <summary>
        /// Returns the line of the key in the section, or -1. sectionEnd is the line after the
        /// section's last non-blank line, or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
        {
            bool inSection = false;
            sectionEnd = -1;

            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = String.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                }
                else if (inSection && line.Length > 0)
                {
                    sectionEnd = i + 1;
                    int separator = line.IndexOf('=');
                    if (separator > 0 && String.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }

            return -1;
        }
    }
}
