using System;
using System.IO;
using System.Xml;

namespace TrackIt.Utility.Common
{
    /// <summary>
    /// Reads and updates single nodes of an XML file selected by an xpath. Each call loads the
    /// file; the updates save it back in place.
    /// </summary>
    public static class XmlUtility
    {
        /// <summary>
        /// The Value of the first selected node, an attribute or a text() node.
        /// </summary>
        public static string ReadAttribute(FileInfo file, string xpath)
        {
            return SelectNode(Load(file), file, xpath).Value;
        }

        public static bool IsDefined(FileInfo file, string xpath)
        {
            return Load(file).SelectSingleNode(xpath) != null;
        }

        public static string ReadElementText(FileInfo file, string xpath)
        {
            return SelectNode(Load(file), file, xpath).InnerText;
        }

        public static void UpdateAttribute(FileInfo file, string xpath, string value)
        {
            XmlDocument document = Load(file);
            SelectNode(document, file, xpath).Value = value;
            document.Save(file.FullName);
        }

        public static void UpdateElementText(FileInfo file, string xpath, string value)
        {
            XmlDocument document = Load(file);
            SelectNode(document, file, xpath).InnerText = value;
            document.Save(file.FullName);
        }

        /// <summary>
        /// Removes the selected node; does nothing when there is none.
        /// </summary>
        public static void DeleteNode(FileInfo file, string xpath)
        {
            XmlDocument document = Load(file);
            XmlNode node = document.SelectSingleNode(xpath);
            if (node != null)
            {
                node.ParentNode.RemoveChild(node);
                document.Save(file.FullName);
            }
        }

        private static XmlDocument Load(FileInfo file)
        {
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.Load(file.FullName);
            return document;
        }

        private static XmlNode SelectNode(XmlDocument document, FileInfo file, string xpath)
        {
            XmlNode node = document.SelectSingleNode(xpath);
            if (node == null)
                throw new InvalidOperationException(String.Format("No node found for xpath={0} in file={1}", xpath, file.FullName));

            return node;
        }
    }
}
