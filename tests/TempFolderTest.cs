using System;
using System.IO;

namespace ECMCommander.Configuration.Tests
{
    /// <summary>
    /// Gives each test its own temporary folder, removed after the test.
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string m_folder = Path.Combine(Path.GetTempPath(), "ecmc-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(m_folder);
        }

        protected string TempFile(string name)
        {
            return Path.Combine(m_folder, name);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }
    }
}
