using System.Collections.Generic;
using System.IO;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Reads and writes files holding one key=value pair a line, such as versions.txt.
    /// </summary>
    public static class PropertiesFile
    {
        /// <summary>
        /// Each line is split at its first '='; blank lines are skipped. Pairs are added with Add,
        /// so a key repeated in the file throws ArgumentException.
        /// </summary>
        public static IDictionary<string, string> Read(FileInfo file)
        {
            IDictionary<string, string> properties = new Dictionary<string, string>();

            foreach (string line in File.ReadAllLines(file.FullName))
            {
                if (line.Trim().Length == 0)
                    continue;

                int separator = line.IndexOf('=');
                properties.Add(line.Substring(0, separator), line.Substring(separator + 1));
            }

            return properties;
        }

        /// <summary>
        /// Replaces the file with the given pairs, creating its folder when it is missing.
        /// </summary>
        public static void Write(FileInfo file, IDictionary<string, string> properties)
        {
            Directory.CreateDirectory(file.DirectoryName);

            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> property in properties)
            {
                lines.Add(property.Key + "=" + property.Value);
            }

            File.WriteAllLines(file.FullName, lines.ToArray());
        }
    }
}
