// Stand-in for the document repository server's wrapper. The real server cannot be had here, so
// this keeps the repository in a folder on disk, with only the members that ELOQueryPackage calls:
// repository folders are directories, and each stored version of a document is a file named
// "<document name>.<version number>" in its folder. An id is the path relative to that folder.
using System;
using System.IO;
using System.Linq;

namespace Sysworx.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// Repository access for one active user, in a folder on disk.
    /// </summary>
    public class ELOIXWrapper
    {
        #region Private Class Variables
        private readonly string m_rootFolder;
        private readonly int m_activeUserId;
        #endregion Private Class Variables

        /// <summary>
        /// Joins folder names into a repository path.
        /// </summary>
        public static string ELODelimiter = "/";

        /// <summary>
        /// Opens the repository kept in rootFolder for the user activeUserId.
        /// </summary>
        public ELOIXWrapper(string rootFolder, int activeUserId)
        {
            m_rootFolder = rootFolder;
            m_activeUserId = activeUserId;
        }

        #region Properties
        public int ActiveUserId
        {
            get { return m_activeUserId; }
        }
        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Id of the folder that the delimited path names from the repository's root, or an empty
        /// string when it is not there. With create true, missing folders are made. The last
        /// argument is taken and not used.
        /// </summary>
        public string LookupRepositoryPath(string path, string delimiter, bool create, string maskName)
        {
            string id = Path.Combine(path.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries));
            string folder = Path.Combine(m_rootFolder, id);
            if (create)
                Directory.CreateDirectory(folder);
            return Directory.Exists(folder) ? id : string.Empty;
        }

        /// <summary>
        /// Id of the document named name in the folder parentId, or an empty string. The
        /// arguments other than name and parentId are taken and not used.
        /// </summary>
        public string LookupRepositoryPath(string name, string delimiter, bool create, string maskName, string keyName, string parentId, bool recursive)
        {
            string id = Path.Combine(parentId, name);
            return versionNumbers(id).Any() ? id : string.Empty;
        }

        /// <summary>
        /// Writes the newest version of the document to fileName, which stays as given.
        /// </summary>
        public void DownloadDocument(string id, ref string fileName)
        {
            File.Copy(versionFile(id, versionNumbers(id).Max()), fileName, true);
        }

        /// <summary>
        /// Stores the file as a new version of the document and returns its id. The comment is
        /// taken and not used.
        /// </summary>
        public string StoreDocumentVersion(string id, string fileName, string comment)
        {
            int[] versions = versionNumbers(id);
            File.Copy(fileName, versionFile(id, versions.Length == 0 ? 1 : versions.Max() + 1));
            return id;
        }

        /// <summary>
        /// Creates the document name in the folder parentId from the file and returns its id. The
        /// other arguments are taken and not used.
        /// </summary>
        public string StoreDocument(string fileName, string maskName, string name, string description, DateTime documentDate, DateTime insertDate,
            string ownerId, string[] keyNames, string[] keyValues, string parentId, string comment)
        {
            return StoreDocumentVersion(Path.Combine(parentId, name), fileName, comment);
        }
        #endregion Public Methods

        #region Private Methods
        private string versionFile(string id, int version)
        {
            return Path.Combine(m_rootFolder, id + "." + version);
        }

        /// <summary>
        /// Numbers of the stored versions of the document id; none when it does not exist.
        /// </summary>
        private int[] versionNumbers(string id)
        {
            string folder = Path.GetDirectoryName(Path.Combine(m_rootFolder, id));
            string prefix = Path.GetFileName(id) + ".";
            if (!Directory.Exists(folder))
                return new int[0];

            return Directory.GetFiles(folder, prefix + "*")
                .Select(f => Path.GetFileName(f).Substring(prefix.Length))
                .Where(v => v.Length > 0 && v.All(char.IsDigit))
                .Select(int.Parse)
                .ToArray();
        }
        #endregion Private Methods
    }
}
