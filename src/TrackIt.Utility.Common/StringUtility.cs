using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Text replacements in files.
    /// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// Replaces every match of the regex's pattern, applied with the given options, and writes
        /// the file back in the same encoding it was read in.
        /// </summary>
        public static void Replace(FileInfo file, Regex regex, string replacement, RegexOptions options, Encoding encoding)
        {
            string content = File.ReadAllText(file.FullName, encoding);
            content = Regex.Replace(content, regex.ToString(), replacement, options);
            File.WriteAllText(file.FullName, content, encoding);
        }
    }
}
