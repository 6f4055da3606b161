// Replacement of the host's Tools.Xml library (not served by any registry): creates an XmlReader over a string.
#region Class's using
using System.IO;
using System.Xml;
#endregion

namespace Tools.Xml
{
    /// <summary>
    /// XML reading tools
    /// </summary>
    public static class Reading
    {
        /// <summary>
        /// Creates an XmlReader over an XML string
        /// </summary>
        /// <param name="xml">the XML</param>
        /// <param name="ignoreWhitespace">whether white space is skipped</param>
        /// <param name="ignoreComments">whether comments are skipped</param>
        /// <param name="ignoreProcessingInstructions">whether processing instructions are skipped</param>
        /// <returns>the reader</returns>
        public static XmlReader CreateXmlReader(string xml, bool ignoreWhitespace, bool ignoreComments, bool ignoreProcessingInstructions)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                IgnoreWhitespace = ignoreWhitespace,
                IgnoreComments = ignoreComments,
                IgnoreProcessingInstructions = ignoreProcessingInstructions
            };
            return XmlReader.Create(new StringReader(xml), settings);
        }
    }
}
