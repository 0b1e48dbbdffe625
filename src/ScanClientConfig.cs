/*
 * Reads a scan client's storage settings from XML rooted at "storage". Each "target" element, with
 * its location, caption and icon attributes, becomes one StorageTarget, and the "scanpaths"
 * element text fills ScanPaths.
 */
using System.Xml.Serialization;
using System.IO;

namespace ECMCommander.Configuration
{
    public class StorageTarget
    {
        [XmlAttribute("location")]
        public string Location { get; set; }

        [XmlAttribute("caption")]
        public string Caption { get; set; }

        [XmlAttribute("icon")]
        public string Icon { get; set; }
    }

    [System.Xml.Serialization.XmlRoot("storage")]
    public class ScanClientConfig
    {
        /// <summary>
        /// Set only by FromFile, so it stays null after FromStream.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; private set; }

        [XmlElement("target")]
        public StorageTarget[] Targets { get; set; }

        [XmlElement("scanpaths")]
        public string ScanPaths { get; set; }

        public static ScanClientConfig FromStream(Stream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ScanClientConfig));
            return (ScanClientConfig)ser.Deserialize(stm);
        }

        public static ScanClientConfig FromFile(string fileName)
        {
            using (FileStream fs = System.IO.File.OpenRead(fileName))
            {
                // FileName is assigned only when the parse succeeds, and the stream is disposed
                // either way.
                ScanClientConfig result = ScanClientConfig.FromStream(fs);
                result.FileName = fileName;
                return result;
            }
        }
    }
}
