/*
 * One stored credential entry: name, endpoint URL, user, run-as value, type, optional profile id
 * and an enabled flag, all plain XML elements. The password is kept usable in memory and is
 * converted through ConnectionProfile's secret helpers whenever it is written to or read from XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ECMCommander.Configuration
{
    public class Credentials
    {
        [XmlElement("enabled")]
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        [XmlElement("endpointurl")]
        public string EndPointURL
        {
            get { return m_endpointURL; }
            set { m_endpointURL = value; }
        }
        [XmlElement("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Nullable, so an entry without a profileid element reads back as null instead of an empty
        /// Guid.
        /// </summary>
        [XmlElement("profileid")]
        public Guid? ProfileId
        {
            get { return m_profileId; }
            set { m_profileId = value; }
        }
        /// <summary>
        /// The usable password, stored exactly as given. The file holds its encrypted form,
        /// PasswordEncrypted.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }

        /// <summary>
        /// Loading uses DecryptSecret, so a clear-text value from an older file is accepted and
        /// written back in encrypted form on the next save.
        /// </summary>
        [XmlElement("password")]
        public string PasswordEncrypted
        {
            get { return ConnectionProfile.EncryptSecret(m_password); }
            set { m_password = ConnectionProfile.DecryptSecret(value); }
        }

        [XmlElement("runas")]
        public string RunAs
        {
            get { return m_runAs; }
            set { m_runAs = value; }
        }
        [XmlElement("type")]
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        [XmlElement("username")]
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        /// <summary>
        /// Enabled is the only field with a default; the rest start as null, and XmlSerializer
        /// omits null string elements when writing.
        /// </summary>
        private bool m_enabled = true;
        private string m_endpointURL;
        private string m_name;
        private Guid? m_profileId;
        private string m_userName;
        private string m_password;
        private string m_runAs;
        private string m_type;
    }
}
