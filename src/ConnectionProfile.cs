/*
 * Models the stored connection configuration: ConnectionProfileManager is the XML root written to
 * profilemanager.xml and holds a last server URL, a CredentialCache and a
 * ConnectionProfileCollection of ConnectionProfile records, each with a ConnectionProfileSettings
 * child. FromFile deserializes the whole tree and records the file name, which is not part of the
 * XML, so that Save can write back to the same place. Most secrets stay usable in memory and pass
 * through EncryptSecret when written and DecryptSecret when read. Password is the exception: its
 * field keeps the stored form and PasswordDecrypted undoes it on read.
 */
using System;
using System.Collections.Generic;
using Sysworx.Security;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ECMCommander.Configuration
{
    #region ConnectionProfileCollection Class
    /// <summary>
    /// CollectionBase list made type-safe by its Add method and indexers; XmlSerializer relies on
    /// the public Add and the integer indexer to write and rebuild the profiles element.
    /// </summary>
    public class ConnectionProfileCollection : System.Collections.CollectionBase
    {
        #region Private Class Variables
        #endregion Private Class Variables

        #region Public Methods
        /// <summary>
        /// Appends without checking for an existing name or URL, so duplicates can exist and the
        /// lookups below find only the first; returns the same object it was given.
        /// </summary>
        public ConnectionProfile Add(ConnectionProfile profile)
        {
            this.InnerList.Add(profile);
            return profile;
        }

        public bool ContainsProfile(string profileName)
        {
            return (this[profileName] != null);
        }

        /// <summary>
        /// Only the argument is trimmed; stored IndexServerURL values are compared exactly and
        /// case-sensitively, so a stored URL with surrounding spaces never matches. A null argument
        /// throws on Trim.
        /// </summary>
        public bool ContainsServerURL(string url)
        {
            bool isFound = false;
            url = url.Trim();

            foreach (ConnectionProfile profile in this.InnerList)
            {
                if (profile.IndexServerURL == url)
                {
                    isFound = true;
                    break;
                }
            }

            return isFound;
        }

        /// <summary>
        /// One entry per profile in list order, so the array has Count entries and may hold
        /// duplicates, empty strings or nulls exactly as stored.
        /// </summary>
        public string[] GetServerURLList()
        {
            string[] servers = new string[InnerList.Count];
            int i = 0;
            foreach (ConnectionProfile profile in InnerList)
            {
                servers[i++] = profile.IndexServerURL;
            }

            return servers;
        }

        /// <summary>
        /// Same matching as ContainsServerURL, but returns the first profile whose URL equals the
        /// trimmed argument, or null when none does.
        /// </summary>
        public ConnectionProfile LookupConnectionProfile(string indexServerURL)
        {
            ConnectionProfile profile = null;

            indexServerURL = indexServerURL.Trim();

            foreach (ConnectionProfile prof in InnerList)
            {
                if (prof.IndexServerURL == indexServerURL)
                {
                    profile = prof;
                    break;
                }
            }
                
            return profile;
        }

        #region Properties
        public ConnectionProfile this[int index]
        {
            get { return (ConnectionProfile)this.InnerList[index]; }
            set { InnerList[index] = value; }
        }

        /// <summary>
        /// Read-only lookup that ignores case using the current culture and returns the first match
        /// or null, which ContainsProfile tests; for example a profile named "Test" is found by
        /// "TEST".
        /// </summary>
        public ConnectionProfile this[string profileName]
        {
            get
            {
                ConnectionProfile profile = null;
                foreach (ConnectionProfile prof in InnerList)
                {
                    if (String.Compare(prof.ProfileName, profileName, true) == 0)
                    {
                        profile = prof;
                        break;
                    }
                }
                return profile;
            }
        }

        #endregion Properties

        /// <summary>
        /// ConnectionProfile does not override Equals, so this removes the first entry that is the
        /// same object; an absent profile is ignored without error.
        /// </summary>
        public void Remove(ConnectionProfile profile)
        {
            this.InnerList.Remove(profile);
        }

        #endregion Public Methods
    }
    #endregion ConnectionProfileCollection Class

    #region ConnectionProfile Class
    /// <summary>
    /// One server connection as stored in the file. Fields start as empty strings except
    /// PostboxPath, which is null and so left out of the XML until set, and the repository type,
    /// which starts at RepositoryTypeELO.
    /// </summary>
    [XmlRoot("connectionprofile")]
    [Serializable]
    public class ConnectionProfile
    {
        /// <summary>
        /// Known values for Type; the property itself accepts any non-empty string.
        /// </summary>
        public const string RepositoryTypeELO       = "ELO";
        public const string RepositoryTypeSharePoint = "SharePoint";
        public const string RepositoryTypeNGX        = "NGX";

        #region Private Class Variables
        private string m_accessManagerDBName = "";
        private string m_amServerURL = "";
        /// <summary>
        /// A new Guid is drawn for every instance, including each one XmlSerializer builds while
        /// reading; a stored id element then overwrites it, but a profile read without one gets a
        /// different id on each load.
        /// </summary>
        private Guid m_id = Guid.NewGuid();
        private string m_documentManagerDBName = "";
        private string m_dbDSNName = "";
        private string m_dbUserName = "";
        private string m_dbPassword = "";
        private string m_indexServerURL = "";
        private string m_licenseeName = "";
        private string m_password = "";
        private string m_profileName = "";
        private string m_repositoryType = RepositoryTypeELO;
        private string m_token = "";
        private bool m_useMFA = false;
        private string m_mfaUrl = "";
        private string m_userName = "";
        private string m_postboxPath = null;
        private ConnectionProfileSettings m_settings = new ConnectionProfileSettings();
        private string m_clientId = "";
        private string m_clientSecret = "";
        private string m_tenantId = "";
        private string m_certificateFile = "";
        private string m_certificatePassword = "";


        #endregion Private Class Variables

        #region Properties

        [XmlElement("accessmanagerdbname")]
        public string AccessManagerDBName
        {
            get { return m_accessManagerDBName; }
            set { m_accessManagerDBName = value; }
        }

        [XmlElement("amserverurl")]
        public string AMServerURL
        {
            get { return m_amServerURL; }
            set { m_amServerURL = value; }
        }

        [XmlElement("id")]
        public Guid Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        [XmlElement("documentmanagerdbname")]
        public string DocumentManagerDBName
        {
            get { return m_documentManagerDBName; }
            set { m_documentManagerDBName = value; }
        }

        [XmlElement("dbdsnname")]
        public string DBDSNName
        {
            get { return m_dbDSNName; }
            set { m_dbDSNName = value; }
        }

        /// <summary>
        /// The usable password. The file holds its encrypted form, DBPasswordEncrypted.
        /// </summary>
        [XmlIgnore]
        public string DBPassword
        {
            get { return m_dbPassword; }
            set { m_dbPassword = value; }
        }

        /// <summary>
        /// Serialized in place of DBPassword: each read of this property, including each Save, runs
        /// EncryptSecret on the current value, and each load runs DecryptSecret. An empty password
        /// is written as an empty element.
        /// </summary>
        [XmlElement("dbpassword")]
        public string DBPasswordEncrypted
        {
            get { return EncryptSecret(m_dbPassword); }
            set { m_dbPassword = DecryptSecret(value); }
        }

        [XmlElement("dbusername")]
        public string DBUserName
        {
            get { return m_dbUserName; }
            set { m_dbUserName = value; }
        }

        [XmlElement("indexserverurl")]
        public string IndexServerURL
        {
            get { return m_indexServerURL; }
            set { m_indexServerURL = value; }
        }

        [XmlElement("licensee")]
        public string LicenseeName
        {
            get { return m_licenseeName; }
            set { m_licenseeName = value; }
        }

        /// <summary>
        /// Values that Utils.IsEncrypted recognises go through Utils.DecryptPassword; anything
        /// else, including null or empty, is returned as stored.
        /// </summary>
        [XmlIgnore]
        public string PasswordDecrypted
        {
            get
            {
                string password = m_password;
                if (!String.IsNullOrEmpty(password) && Utils.IsEncrypted(password))
                {
                    password = Utils.DecryptPassword(password);
                }
                return password;
            }
        }

        /// <summary>
        /// The setter runs Utils.EncryptPassword on any non-empty value that Utils.IsEncrypted does
        /// not recognise and keeps recognised or empty values as given. Loading an encrypted value
        /// from XML and assigning clear text both leave the field in stored form, so read
        /// PasswordDecrypted for the usable value.
        /// </summary>
        [XmlElement("password")]
        public string Password
        {
            get { return m_password; }
            set
            {
                if (!String.IsNullOrEmpty(value) && !Utils.IsEncrypted(value))
                {
                    m_password = Utils.EncryptPassword(value);
                }
                else
                    m_password = value;
            }
        }

        [XmlElement("postboxpath")]
        public string PostboxPath
        {
            get { return m_postboxPath; }
            set { m_postboxPath = value; }
        }

        [XmlElement("profilename")]
        public string ProfileName
        {
            get { return m_profileName; }
            set { m_profileName = value; }
        }

        /// <summary>
        /// Null or empty maps to RepositoryTypeELO on both set and get, so Type never returns
        /// empty; any other string, including one that differs from a constant only in case, is
        /// kept as given.
        /// </summary>
        [XmlElement("type")]
        public string Type
        {
            get
            {
                return string.IsNullOrEmpty(m_repositoryType) ? RepositoryTypeELO : m_repositoryType;
            }
            set
            {
                m_repositoryType = string.IsNullOrEmpty(value) ? RepositoryTypeELO : value;
            }
        }

        [XmlElement("token")]
        public string Token
        {
            get { return m_token; }
            set { m_token = value; }
        }

        [XmlElement("usemfa")]
        public bool UseMFA
        {
            get { return m_useMFA; }
            set { m_useMFA = value; }
        }

        [XmlElement("mfaurl")]
        public string MFAUrl
        {
            get { return m_mfaUrl; }
            set { m_mfaUrl = value; }
        }

        [XmlElement("settings")]
        public ConnectionProfileSettings Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }

        [XmlElement("username")]
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        /// <summary>
        /// Azure / Entra ID Application (client) ID.
        /// </summary>
        [XmlElement("clientid")]
        public string ClientId
        {
            get { return m_clientId; }
            set { m_clientId = value; }
        }

        /// <summary>
        /// Client secret. The file holds its encrypted form, ClientSecretEncrypted.
        /// </summary>
        [XmlIgnore]
        public string ClientSecret
        {
            get { return m_clientSecret; }
            set { m_clientSecret = value; }
        }

        /// <summary>
        /// Same round trip as DBPasswordEncrypted, applied to ClientSecret.
        /// </summary>
        [XmlElement("clientsecret")]
        public string ClientSecretEncrypted
        {
            get { return EncryptSecret(m_clientSecret); }
            set { m_clientSecret = DecryptSecret(value); }
        }

        /// <summary>
        /// Azure / Entra ID Directory (tenant) ID.
        /// </summary>
        [XmlElement("tenantid")]
        public string TenantId
        {
            get { return m_tenantId; }
            set { m_tenantId = value; }
        }

        /// <summary>
        /// Path to a client certificate file.
        /// </summary>
        [XmlElement("certificatefile")]
        public string CertificateFile
        {
            get { return m_certificateFile; }
            set { m_certificateFile = value; }
        }

        /// <summary>
        /// Password for the certificate file. The file holds its encrypted form,
        /// CertificatePasswordEncrypted.
        /// </summary>
        [XmlIgnore]
        public string CertificatePassword
        {
            get { return m_certificatePassword; }
            set { m_certificatePassword = value; }
        }

        /// <summary>
        /// Same round trip, applied to CertificatePassword; the certificate file path itself is
        /// stored as given.
        /// </summary>
        [XmlElement("certificatepassword")]
        public string CertificatePasswordEncrypted
        {
            get { return EncryptSecret(m_certificatePassword); }
            set { m_certificatePassword = DecryptSecret(value); }
        }

        #endregion Properties

        #region Public Methods
        /// <summary>
        /// A profile shown through its ToString appears under its profile name.
        /// </summary>
        public override string ToString()
        {
            return ProfileName;
        }

        /// <summary>
        /// The form in which a secret is written to profilemanager.xml: encrypted, or empty.
        /// </summary>
        internal static string EncryptSecret(string secret)
        {
            // Null and empty are returned as they are, so an unset secret stays empty in the file
            // instead of becoming an encrypted empty string.
            return String.IsNullOrEmpty(secret) ? secret : Utils.EncryptPassword(secret);
        }

        /// <summary>
        /// The secret from its form in the file. A value written in clear text, as older files
        /// hold it, comes back unchanged.
        /// </summary>
        internal static string DecryptSecret(string storedSecret)
        {
            // DBPasswordEncrypted, ClientSecretEncrypted, CertificatePasswordEncrypted and
            // Credentials.PasswordEncrypted all load through here; Password does not and calls
            // Utils directly, so a change here does not reach it.
            return Utils.IsEncrypted(storedSecret) ? Utils.DecryptPassword(storedSecret) : storedSecret;
        }
        #endregion Public Methods
    }
    #endregion ConnectionProfile Class

    #region ConnectionProfileSettings Class
    /// <summary>
    /// Holds LastArcPath and the ClipboardItems strings, which the XML stores as itemguid elements
    /// inside clipboarditems, under each profile's settings element.
    /// </summary>
    [XmlRoot("profilesettings")]
    public class ConnectionProfileSettings
    {
        #region Private Class Variables
        protected string m_lastArcPath             = string.Empty;
        protected List<string> m_clipboardItems    = new List<string>();

        #endregion Private Class Variables

        #region Public Methods
        [XmlArray("clipboarditems")]
        [XmlArrayItem("itemguid")]
        public List<string> ClipboardItems
        {
            get { return m_clipboardItems; }
            set { m_clipboardItems = value; }
        }

        [XmlElement("lastarcpath")]
        public string LastArcPath
        {
            get { return m_lastArcPath; }
            set { m_lastArcPath = value; }
        }
        #endregion Public Methods
    }
    #endregion ConnectionProfileSettings Class

    #region ConnectionProfileManager Class
    /// <summary>
    /// Root of profilemanager.xml; ECMCommanderConfig uses the same root name configuration for
    /// config.xml, so the two files are told apart by content, not by root.
    /// </summary>
    [XmlRoot("configuration")]
    public class ConnectionProfileManager
    {
        #region Private Class Variables
        private CredentialCache m_credentialCache    = new CredentialCache();
        /// <summary>
        /// Target of Save(); never read from or written to the XML.
        /// </summary>
        private string m_fileName                    = string.Empty;
        private string m_lastServerURL               = string.Empty;
        private ConnectionProfileCollection m_profiles = new ConnectionProfileCollection();
        /// <summary>
        /// Stays null until ConfigPath is assigned; only an assigned value is kept, the computed
        /// default is not.
        /// </summary>
        private static string m_configPath           = null;

        #endregion Private Class Variables

        #region Properties

        /// <summary>
        /// Entry assembly file name without extension; it names the registry subkey and the
        /// fallback folder used by ConfigPath.
        /// </summary>
        public static string MyEXEName
        {
            get { return Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location); }
        }

        [XmlIgnore]
        public static string ConfigPath
        {
            // Resolution order: a value assigned through the setter; otherwise the ConfigPath
            // value from a LocalMachine registry subkey named after MyEXEName; otherwise a fixed
            // folder under ProgramData, created if missing; and if that creation throws, a folder
            // under the user's ApplicationData, also created. While nothing is assigned, every
            // read repeats the registry lookup and directory checks.
            get
            {
                if (!string.IsNullOrEmpty(m_configPath))
                    return m_configPath;

                string subKey = "Sysworx\\" + MyEXEName;
                using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey))
                {
                    string path = null;
                    if (regKey != null)
                    {
                        // If the value exists but is not a string, this cast throws
                        // InvalidCastException.
                        path = (string)regKey.GetValue("ConfigPath");
                    }
                    if (string.IsNullOrEmpty(path))
                    {
                        // Standard: ProgramData path, fallback to APPDATA if it cannot be created.
                        path = Path.Combine(
                            Environment.GetEnvironmentVariable("ProgramData"),
                            "CYMEVEL", "ECMCommander");
                        try
                        {
                            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                        }
                        catch (Exception)
                        {
                            path = Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                "Sysworx\\" + MyEXEName);
                            // No catch here: if the fallback folder cannot be created either, the
                            // exception leaves the getter.
                            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                        }
                    }
                    return path;
                }
            }
            set
            {
                m_configPath = value;
            }
        }

        public static ConnectionProfileManager FromFile()
        {
            // Default location is profilemanager.xml inside ConfigPath, so calling this may create
            // that folder.
            return ConnectionProfileManager.FromFile(Path.Combine(ConfigPath, "profilemanager.xml"));
        }

        /// <summary>
        /// Never returns null. A missing or malformed file yields an empty manager bound to
        /// fileName, so a following Save replaces that file with the empty configuration. A file
        /// that cannot be read, such as one locked by another process, throws, so that no Save
        /// overwrites the profiles it holds.
        /// </summary>
        public static ConnectionProfileManager FromFile(string fileName)
        {
            ConnectionProfileManager ret = null;

            try
            {
                if (File.Exists(fileName))
                {
                    using (System.IO.FileStream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ConnectionProfileManager));
                        ret = (ConnectionProfileManager)ser.Deserialize(stream);
                        // Assigned after Deserialize, which builds the object through the default
                        // constructor and leaves this field empty.
                        ret.m_fileName = fileName;
                    }
                }
                else
                {
                    ret = new ConnectionProfileManager();
                    ret.m_fileName = fileName;
                }
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer reports malformed XML as InvalidOperationException, so only that
                // case becomes an empty manager.
                ret = new ConnectionProfileManager();
                ret.m_fileName = fileName;
            }
            return ret;
        }

        [XmlIgnore]
        public string FileName
        {
            get { return m_fileName; }
        }

        [XmlArray("credentialcache")]
        [XmlArrayItem("credentials")]
        public CredentialCache CredentialCache
        {
            get { return m_credentialCache; }
            set { m_credentialCache = value; }
        }

        [XmlElement("lastserverurl")]
        public string LastServerURL
        {
            get { return m_lastServerURL; }
            set { m_lastServerURL = value; }
        }

        [XmlArray("profiles")]
        [XmlArrayItem("profile")]
        public ConnectionProfileCollection Profiles
        {
            get { return m_profiles; }
            set { m_profiles = value; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Writes to the name FromFile recorded; a manager made with new has an empty name, and
        /// Save() then throws from the FileStream constructor.
        /// </summary>
        public void Save()
        {
            Save(m_fileName);
        }

        public void Save(string fileName)
        {
            using (System.IO.FileStream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(ConnectionProfileManager));
                ser.Serialize(stream, this);
            }
        }

        #endregion Public Methods
    }
    #endregion ConnectionProfileManagerClass
}
