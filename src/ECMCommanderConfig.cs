/*
 * Holds the client's local settings (window state and size, skin, language, splitter position,
 * extra postbox paths, AI endpoints and heuristic mode) and reads and writes them as config.xml in
 * ConnectionProfileManager.ConfigPath. Load returns defaults bound to that path when the file is
 * missing or cannot be deserialized, so a later Save creates or overwrites it; the file name
 * itself is never serialized. ToJson gives a JSON view of the same public properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Local client configuration.
    /// </summary>
    [XmlRoot("configuration")]
    public class ECMCommanderConfig
    {
        #region Constants
        /// <summary>
        /// Sentinel for integer settings that have not been stored; MainSplitterPosition starts at
        /// it.
        /// </summary>
        public const int UNDEFINED_VALUE = -1;
        #endregion

        #region Private Class Variables
        private string m_fileName = string.Empty;
        private FormWindowState m_mainWindowState;
        private Size m_mainWindowSize = Size.Empty;
        private string m_skinName = string.Empty;
        private string m_skinPaletteName = string.Empty;
        /// <summary>
        /// Default language code for a new configuration and for a file without a language element.
        /// </summary>
        private string m_language = "de";
        private int m_mainSplitterPosition = UNDEFINED_VALUE;
        private List<string> m_additionalPostboxLocations = new List<string>();
        BindingList<AIEndpoint> m_aiEndPoints = new BindingList<AIEndpoint>();
        /// <summary>
        /// Holds the configured value as stored; DevComputerChecker.EffectiveHeuristicMode turns
        /// Auto into Full or Off by machine name.
        /// </summary>
        private HeuristicMode m_heuristicMode;

        #endregion Private Class Variables

        #region Properties

        /// <summary>
        /// Heuristic / behaviour tier for the client.
        /// </summary>
        [XmlElement("heuristicmode")]
        public HeuristicMode HeuristicMode
        {
            get { return m_heuristicMode; }
            set { m_heuristicMode = value; }
        }

        /// <summary>
        /// Without XmlArrayItem each endpoint is written as an element named after its type,
        /// AIEndpoint; the setter accepts null, which ValidAIEndPointsCount allows for.
        /// </summary>
        [XmlArray("aiendpoints")]
        public BindingList<AIEndpoint> AIEndPoints
        {
            get { return m_aiEndPoints; }
            set
            {
                m_aiEndPoints = value;
            }
        }

        public static ECMCommanderConfig Load()
        {
            string fileName = Path.Combine(ConnectionProfileManager.ConfigPath, "config.xml");
            if (File.Exists(fileName))
            {
                return Load(fileName);
            }

            return new ECMCommanderConfig() { m_fileName = fileName };
        }

        public static ECMCommanderConfig Load(string fileName)
        {
            ECMCommanderConfig ret;
            // The file is opened outside the try, so a missing or locked file throws; only
            // deserialization errors, of any kind, fall back to defaults.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ECMCommanderConfig));
                    ret = (ECMCommanderConfig)ser.Deserialize(fs);
                }
                catch (Exception)
                {
                    ret = new ECMCommanderConfig();
                }
                // Set in both branches, so even a fallback configuration saves back over the
                // unreadable file.
                ret.m_fileName = fileName;
            }
            return ret;
        }

        [XmlIgnore]
        [JsonIgnore]
        [Browsable(false)]
        public string FileName
        {
            get { return m_fileName; }
            internal set { m_fileName = value; }
        }

        [XmlElement("mainwindowstate")]
        public FormWindowState MainWindowState
        {
            get { return m_mainWindowState; }
            set { m_mainWindowState = value; }
        }

        [XmlElement("mainwindowsize")]
        public Size MainWindowSize
        {
            get { return m_mainWindowSize; }
            set { m_mainWindowSize = value; }
        }

        [XmlElement("skinname")]
        public string SkinName
        {
            get { return m_skinName; }
            set { m_skinName = value; }
        }

        [XmlElement("skinpalettename")]
        public string SkinPaletteName
        {
            get { return m_skinPaletteName; }
            set { m_skinPaletteName = value; }
        }

        [XmlElement("language")]
        public string Language
        {
            get { return m_language; }
            set { m_language = value; }
        }

        [XmlElement("mainsplitterposition")]
        public int MainSplitterPosition
        {

            get { return m_mainSplitterPosition; }
            set { m_mainSplitterPosition = value; }

        }

        [XmlArray("postboxlocations")]
        [XmlArrayItem("path")]
        public List<string> AdditionalPostboxLocations
        {
            get
            {
                // Getter and setter both replace null with an empty list, so callers can add to
                // the result without a check.
                if (m_additionalPostboxLocations == null)
                    m_additionalPostboxLocations = new List<string>();
                return m_additionalPostboxLocations;
            }
            set
            {
                m_additionalPostboxLocations = value ?? new List<string>();
            }
        }


        #endregion Properties

        #region Public Methods

        public void Save()
        {
            Save(m_fileName);
        }

        public void Save(string fileName)
        {
            // FileMode.Create truncates any existing file; with an empty file name, as for an
            // instance made with new, the constructor throws.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                XmlSerializer ser = new XmlSerializer(typeof(ECMCommanderConfig));
                ser.Serialize(fs, this);
            }
        }

        public string ToJson()
        {
            // FileName is marked JsonIgnore and so left out; every other public property,
            // including endpoint keys, is included.
            return JsonConvert.SerializeObject(this);
        }

        public int ValidAIEndPointsCount()
        {
            // Counts endpoints whose HasAIConfigData is true, regardless of Enabled; for example
            // three endpoints where one lacks a model give 2, and a null list gives 0.
            if (AIEndPoints != null)
                return AIEndPoints.Count(i => i.HasAIConfigData());
            return 0;
        }

        #endregion Public Methods
    }
}
