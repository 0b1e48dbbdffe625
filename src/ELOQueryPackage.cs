using System;
using System.Xml.Serialization;
using System.IO;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Contains serialization methods for query packages. Query packages are XML documents stored in the ELO repository
    /// which contain definitions for saved searches.
    /// </summary>
    [Serializable()]
    [System.Xml.Serialization.XmlRoot("package")]
    public class ELOQueryPackage
    {
        /// <summary>
        /// Contains info, whether the document has changed in the meantime.
        /// </summary>
        protected bool m_isDirty = false;

        /// <summary>
        /// Reference to a ELOIXWrapper instance.
        /// </summary>
        protected ELOIXWrapper m_ixWrapper = null;

        /// <summary>
        /// Notifies subscribers about changes of the IsDirty flag.
        /// </summary>
        public event EventHandler IsDirtyChanged;

        /// <summary>
        /// Physical storage location of the query package file in the ELO repository.
        /// </summary>
        protected string m_objectId = string.Empty;

        /// <summary>
        /// User id, the query package belongs to.
        /// </summary>
        protected int m_userId = -1;

        /// <summary>
        /// Physical storage pathname of the query package file in the ELO repository.
        /// </summary>
        protected string m_fileName = String.Empty;

        /// <summary>
        /// Member variable for the automatically generated SearchQueries property.
        /// </summary>
        protected ELOSearchQueryCollection m_searchQueries = new ELOSearchQueryCollection();

        /// <summary>
        /// Name of the loaded query package.
        /// </summary>
        protected string m_packageName = string.Empty;

        /// <summary>
        /// Initializes a new query package.
        /// </summary>
        public ELOQueryPackage()
        {
        }

        /// <summary>
        /// Creates a named query package.
        /// </summary>
        /// <param name="fileName">Name of the query package file.</param>
        public ELOQueryPackage(string fileName)
        {
            m_fileName = fileName;
        }

        /// <summary>
        /// Physical storage location of the query package file in the ELO repository.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string FileName
        {
            get { return m_fileName; }
        }

        /// <summary>
        /// Holds an information, whether this configuration has changed.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool IsDirty
        {
            get
            {
                return m_isDirty;
            }
            set
            {
                m_isDirty = value;
                // Setting the flag always raises IsDirtyChanged, even when the value does not
                // change.
                if (IsDirtyChanged != null)
                {
                    IsDirtyChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// General store object id of the query package file in the ELO repository.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string ObjectId
        {
            get { return m_objectId; }
        }

        /// <summary>
        /// Available search queries in the document. Each query can be found in the Search query section
        /// of the application within a tab instance.
        /// </summary>
        [System.Xml.Serialization.XmlArray("queries")]
        [System.Xml.Serialization.XmlArrayItem("query")]
        public ELOSearchQueryCollection SearchQueries
        {
            get
            {
                return m_searchQueries;
            }
            set
            {
                m_searchQueries = value;
            }
        }

        /// <summary>
        /// Loads a query package from the specified file.
        /// </summary>
        /// <param name="fileName">Pathname to the query package that should be loaded.</param>
        /// <returns>The deserialized query package.</returns>
        public static ELOQueryPackage Load(string fileName)
        {
            ELOQueryPackage result = null;

            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                result = ELOQueryPackage.Load(fs);
                // The path is set after deserialization because FileName is not part of the XML.
                result.m_fileName = fileName;
            }
            return result;
        }

        /// <summary>
        /// Loads a query package from the ELO repository.
        /// </summary>
        /// <param name="ixWrapper">ELO IX Wrapper instance.</param>
        /// <returns>The deserialized query package.</returns>
        public static ELOQueryPackage LoadFromRepository(ELOIXWrapper ixWrapper)
        {
            return LoadFromRepository(ixWrapper, -1, string.Empty);
        }

        /// <summary>
        /// Loads a query package from the ELO repository.
        /// </summary>
        /// <param name="ixWrapper">ELO IX Wrapper instance.</param>
        /// <param name="userId">UserId, the query package should be loaded for.</param>
        /// <returns>The deserialized query package.</returns>
        public static ELOQueryPackage LoadFromRepository(ELOIXWrapper ixWrapper, int userId)
        {
            return LoadFromRepository(ixWrapper, userId, string.Empty);
        }

        /// <summary>
        /// Loads a query package from the ELO repository.
        /// </summary>
        /// <param name="ixWrapper">ELO IX Wrapper instance.</param>
        /// <param name="userId">UserId, the query package should be loaded for.</param>
        /// <param name="packageName">Name of the package that should be loaded.</param>
        /// <returns>The deserialized query package.</returns>
        public static ELOQueryPackage LoadFromRepository(ELOIXWrapper ixWrapper, int userId, string packageName)
        {
            ELOQueryPackage result = null;
            string tempFile = string.Empty;

            // download the query package file
            loadSaveOperation(packageName, userId, ixWrapper, false, ref tempFile);

            // An empty tempFile means nothing was downloaded, so a fresh, empty package named
            // packageName plus ".xml" is returned instead.
            if (!String.IsNullOrEmpty(tempFile))
            {

                // The temp file is deleted after loading.
                result = ELOQueryPackage.Load(tempFile);
                File.Delete(tempFile);
            }
            else
            {
                result = new ELOQueryPackage(packageName + ".xml");
            }

            // userId, wrapper and name are kept so that a later Save() writes back to the same
            // repository location.
            result.m_userId = userId;
            result.m_ixWrapper = ixWrapper;
            result.m_packageName = packageName;
            return result;
        }

        /// <summary>
        /// Executes a load or save operation of the query package file in the ELO repository.
        /// </summary>
        /// <param name="packageName">Name of the package that should be loaded.</param>
        /// <param name="userId">UserId, the query package should be loaded for.</param>
        /// <param name="ixWrapper">ELO IX Wrapper instance.</param>
        /// <param name="saveMode">Determines, whether a load (false) or save (true) operation is executed</param>
        /// <param name="fileName">In Out parameter, which contains the filename of the query package file</param>
        private static void loadSaveOperation(string packageName, int userId, ELOIXWrapper ixWrapper, bool saveMode, ref string fileName)
        {
            // determine packageName
            if (String.IsNullOrEmpty(packageName))
                packageName = "default";


            // determine UserId
            if (userId == -1)
            {
                // A userId of -1 means the active user of the wrapper; this default is applied
                // before the -2 check, so -1 never reaches the folder choice.
                userId = ixWrapper.ActiveUserId;
            }

            string userSpecificFolder = string.Empty;

            // A userId of -2 selects the shared "Global" folder; any other value, including 0,
            // maps to "User" plus the number, e.g. 42 gives "User42".
            if (userId == -2)
            {
                userSpecificFolder = "Global";
            }
            else
            {
                userSpecificFolder = "User" + userId.ToString();
            }

            // The folder path is Administration, Queries, then the user folder, joined with the
            // repository delimiter.
            string repositoryPath = String.Join(ELOIXWrapper.ELODelimiter, new String[] { "Administration", "Queries", userSpecificFolder });

            // The saveMode flag is passed as the third argument, so a missing folder is handled
            // differently for a save than for a load; an empty result skips the whole operation
            // and leaves fileName unchanged.
            string packagePath = ixWrapper.LookupRepositoryPath(repositoryPath, ELOIXWrapper.ELODelimiter, saveMode, string.Empty);

            if (!string.IsNullOrEmpty(packagePath))
            {

                string packageDocumentPath = ixWrapper.LookupRepositoryPath(packageName, ELOIXWrapper.ELODelimiter, false, String.Empty, string.Empty, packagePath, false);

                if (!saveMode)
                {
                    // GetTempFileName creates an empty file, which is deleted so that only its
                    // unique name is reused, without extension, as the download target.
                    fileName = System.IO.Path.GetTempFileName();

                    if (File.Exists(fileName))
                        File.Delete(fileName);

                    // The download call receives this extensionless path by ref and may replace it
                    // with the path it actually wrote.
                    fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), System.IO.Path.GetFileNameWithoutExtension(fileName));

                    if (!string.IsNullOrEmpty(packageDocumentPath))
                    {
                        // load query package
                        ixWrapper.DownloadDocument(packageDocumentPath, ref fileName);
                    }
                    else
                    {
                        // An empty fileName tells the caller that no package exists yet in the
                        // repository.
                        fileName = string.Empty;
                    }
                }
                else
                {
                    // An existing package is stored as a new version of the same object; otherwise
                    // a new document named after the package is created in the user folder.
                    if (!string.IsNullOrEmpty(packageDocumentPath))
                    {
                        // save query package
                        ixWrapper.StoreDocumentVersion(packageDocumentPath, fileName, String.Empty);
                    }
                    else
                    {
                        ixWrapper.StoreDocument(fileName, null, packageName, string.Empty, DateTime.Now, DateTime.Now, "0", null, null, packagePath, String.Empty);
                    }
                }
            }

        }

        /// <summary>
        /// Deserializes a query package from the specified stream.
        /// </summary>
        /// <param name="stm">Stream to read the data from.</param>
        /// <returns>Deserialized query package.</returns>
        public static ELOQueryPackage Load(Stream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ELOQueryPackage));
            return (ELOQueryPackage)ser.Deserialize(stm);
        }

        /// <summary>
        /// Saves the query package to the destination file.
        /// </summary>
        public void Save()
        {
            // A package loaded from the repository is saved back there; otherwise it is written to
            // the local file it was loaded from or created with.
            if (m_ixWrapper != null)
            {
                this.SaveToRepository(m_ixWrapper);
            }
            else
                this.Save(m_fileName);
        }

        /// <summary>
        /// Saves the query package to the specified file.
        /// </summary>
        /// <param name="fileName">Destination filename.</param>
        public void Save(string fileName)
        {
            // FileMode.Create truncates an existing file, so a failed serialization leaves a
            // partial file.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                this.Save(fs);
            }
        }

        /// <summary>
        /// Saves the query package to the stream.
        /// </summary>
        /// <param name="stm">Destination stream.</param>
        public void Save(System.IO.Stream stm)
        {
            XmlSerializer ser = new XmlSerializer(typeof(ELOQueryPackage));
            ser.Serialize(stm, this);
            // IsDirty is cleared only after Serialize returns, so an exception keeps the package
            // marked as changed and raises no event.
            this.IsDirty = false;
        }

        /// <summary>
        /// Saves the query package to the ELO repository.
        /// </summary>
        /// <param name="ixWrapper">ELO IX Wrapper instance.</param>
        public void SaveToRepository(ELOIXWrapper ixWrapper)
        {
            SaveToRepository(ixWrapper, m_userId, m_packageName);
        }

        /// <summary>
        /// Saves the query package to the ELO repository.
        /// </summary>
        /// <param name="ixWrapper">ELO IX Wrapper instance.</param>
        /// <param name="userId">UserId, the query package should be saved for.</param>
        public void SaveToRepository(ELOIXWrapper ixWrapper, int userId)
        {
            SaveToRepository(ixWrapper, userId, m_packageName);
        }

        /// <summary>
        /// Saves the query package to the ELO repository.
        /// </summary>
        /// <param name="ixWrapper">ELO IX Wrapper instance.</param>
        /// <param name="userId">UserId, the query package should be saved for.</param>
        /// <param name="packageName">Name of the package that should be saved.</param>
        public void SaveToRepository(ELOIXWrapper ixWrapper, int userId, string packageName)
        {
            // A unique temp name gets an ".xml" extension so the stored document carries that
            // extension.
            string fileName = System.IO.Path.GetTempFileName();

            if (File.Exists(fileName))
                File.Delete(fileName);

            fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileName), System.IO.Path.GetFileNameWithoutExtension(fileName) + ".xml");

            this.Save(fileName);
            // The temp file is deleted afterwards, also when the upload throws; then the package
            // is marked as changed again, since the repository does not hold it.
            try
            {
                loadSaveOperation(packageName, userId, ixWrapper, true, ref fileName);
            }
            catch
            {
                this.IsDirty = true;
                throw;
            }
            finally
            {
                // delete named temp file afterwards
                File.Delete(fileName);
            }

        }
    }
}
