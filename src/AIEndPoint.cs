/*
 * Holds one AI service endpoint as an XML-serializable record: URL, key, model, caption, type and
 * an enabled flag, each a plain property over a private field. HasAIConfigData decides whether the
 * endpoint has enough data to be counted, and ToString supplies its caption.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ECMCommander.Configuration
{
    public class AIEndpoint
    {
        private AIEndpointType m_type;

        [XmlElement("aiendpointurl")]
        public string AIEndpointURL
        {
            get { return m_aiEndpointUrl; }
            set { m_aiEndpointUrl = value; }
        }

        [XmlElement("aiapikey")]
        public string AIAPIKey
        {
            get { return m_aiApiKey; }
            set { m_aiApiKey = value; }
        }

        [XmlElement("aimodel")]
        public string AIModel
        {
            get { return m_aiModel; }
            set { m_aiModel = value; }
        }

        [XmlElement("enabled")]
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        [XmlElement("caption")]
        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }
        [XmlElement("type")]
        public AIEndpointType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// True only when URL, key and model are all non-empty; Enabled and Type play no part. A
        /// fresh instance fails, since all three start as empty strings, and a null assigned
        /// through a property also counts as empty.
        /// </summary>
        public bool HasAIConfigData()
        {
            return !string.IsNullOrEmpty(m_aiEndpointUrl) && !string.IsNullOrEmpty(m_aiApiKey) && !string.IsNullOrEmpty(m_aiModel);
        }

        public override string ToString()
        {
            return Caption;
        }

        private string m_aiEndpointUrl = string.Empty;
        private string m_aiApiKey = string.Empty;
        private string m_aiModel = string.Empty;
        private bool m_enabled = true;
        private string m_caption = string.Empty;
    }
}
