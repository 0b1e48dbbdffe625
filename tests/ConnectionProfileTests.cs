/*
 * Tests how ConnectionProfileManager writes and reads profilemanager.xml and how
 * ConnectionProfileCollection looks profiles up. The tests cover profiles with their settings, the
 * credential cache with and without a profile binding, the fallbacks for a missing, broken or
 * locked file, and the default repository type. They also check that secrets never reach the file
 * in clear text and that a stored password keeps the same text when saved again.
 */
using System;
using System.IO;
using Xunit;

namespace ECMCommander.Configuration.Tests
{
    /// <summary>
    /// profilemanager.xml, the profile lookups and the stored profile passwords.
    /// </summary>
    public class ConnectionProfileTests : TempFolderTest
    {
        [Fact]
        public void ProfilesAndCredentialsSurviveSaveAndLoad()
        {
            // Profiles.Add returns the profile it added, which the test then uses to set its
            // settings and to bind a credential through its Id.
            ConnectionProfileManager manager = new ConnectionProfileManager();
            ConnectionProfile profile = manager.Profiles.Add(new ConnectionProfile { ProfileName = "Main", IndexServerURL = "http://localhost:9090/ix", UserName = "anna", Type = ConnectionProfile.RepositoryTypeNGX });
            profile.Settings.LastArcPath = "Archive/Invoices";
            profile.Settings.ClipboardItems.Add("item-1");
            manager.LastServerURL = profile.IndexServerURL;
            manager.CredentialCache.Add(new Credentials { Name = "mail", UserName = "anna", Password = "plain", ProfileId = profile.Id });
            // This credential has no profile binding and is disabled, so the load checks a null
            // ProfileId and a false Enabled flag.
            manager.CredentialCache.Add(new Credentials { Name = "unbound", Enabled = false });
            manager.Save(TempFile("profilemanager.xml"));

            ConnectionProfileManager loaded = ConnectionProfileManager.FromFile(TempFile("profilemanager.xml"));
            Assert.Equal(TempFile("profilemanager.xml"), loaded.FileName);
            Assert.Equal("http://localhost:9090/ix", loaded.LastServerURL);
            ConnectionProfile main = loaded.Profiles["Main"];
            // The Id is written to the file, so after loading the credential's ProfileId still
            // points to this profile.
            Assert.Equal(profile.Id, main.Id);
            Assert.Equal("anna", main.UserName);
            Assert.Equal(ConnectionProfile.RepositoryTypeNGX, main.Type);
            Assert.Equal("Archive/Invoices", main.Settings.LastArcPath);
            Assert.Equal(new[] { "item-1" }, main.Settings.ClipboardItems);
            Assert.Equal(2, loaded.CredentialCache.Count);
            // A credential's password reads back in clear text after loading, although a later
            // test shows it is not written in clear text.
            Assert.Equal("plain", loaded.CredentialCache[0].Password);
            Assert.Equal(profile.Id, loaded.CredentialCache[0].ProfileId);
            Assert.Null(loaded.CredentialCache[1].ProfileId);
            Assert.False(loaded.CredentialCache[1].Enabled);

            // Removing the only profile and saving to the remembered FileName leaves a file
            // without profiles.
            loaded.Profiles.Remove(main);
            loaded.Save();
            Assert.Empty(ConnectionProfileManager.FromFile(TempFile("profilemanager.xml")).Profiles);
        }

        [Fact]
        public void MissingOrMalformedFileGivesAnEmptyManagerAndALockedOneThrows()
        {
            // Both a missing file and truncated XML give an empty manager that is still bound to
            // its path.
            File.WriteAllText(TempFile("broken.xml"), "<configuration><profiles>");

            foreach (string name in new[] { "missing.xml", "broken.xml" })
            {
                ConnectionProfileManager manager = ConnectionProfileManager.FromFile(TempFile(name));
                Assert.Empty(manager.Profiles);
                Assert.Equal(TempFile(name), manager.FileName);
            }

            // While another stream holds the file with FileShare.None, FromFile throws an
            // IOException instead of falling back to an empty manager.
            using (new FileStream(TempFile("broken.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Throws<IOException>(() => ConnectionProfileManager.FromFile(TempFile("broken.xml")));
            }
        }

        [Fact]
        public void LookupsMatchNamesIgnoringCaseAndUrlsExactly()
        {
            // The two profile names differ only in case, so a lookup by name finds the one added
            // first.
            ConnectionProfileCollection profiles = new ConnectionProfileCollection();
            ConnectionProfile first = profiles.Add(new ConnectionProfile { ProfileName = "Main", IndexServerURL = "http://a/ix" });
            profiles.Add(new ConnectionProfile { ProfileName = "main", IndexServerURL = "http://b/ix" });

            Assert.Same(first, profiles["MAIN"]);
            Assert.True(profiles.ContainsProfile("mAiN"));
            Assert.False(profiles.ContainsProfile("Other"));

            // Server URL lookups trim surrounding spaces but compare case-sensitively, as the next
            // assertions show.
            Assert.True(profiles.ContainsServerURL("  http://b/ix "));
            Assert.False(profiles.ContainsServerURL("HTTP://B/IX"));
            Assert.Same(first, profiles.LookupConnectionProfile(" http://a/ix"));
            Assert.Null(profiles.LookupConnectionProfile("http://A/ix"));
            Assert.Equal(new[] { "http://a/ix", "http://b/ix" }, profiles.GetServerURLList());

            // A new profile with the same name and URL is not matched by Remove, so the count
            // stays at 2; only the instance that was added is removed.
            profiles.Remove(new ConnectionProfile { ProfileName = "Main", IndexServerURL = "http://a/ix" });
            Assert.Equal(2, profiles.Count);
            profiles.Remove(first);
            // Once the first profile is gone, the lookup finds the other one, whose name differs
            // only in case.
            Assert.Equal("http://b/ix", profiles["MAIN"].IndexServerURL);
        }

        [Fact]
        public void MissingOrBlankTypeReadsAsELO()
        {
            // One profile has no type element and the other an empty one; both must read as the
            // ELO repository type.
            File.WriteAllText(TempFile("profilemanager.xml"),
                "<configuration><profiles><profile><profilename>NoType</profilename></profile>" +
                "<profile><profilename>Blank</profilename><type></type></profile></profiles></configuration>");

            ConnectionProfileCollection profiles = ConnectionProfileManager.FromFile(TempFile("profilemanager.xml")).Profiles;

            Assert.Equal(ConnectionProfile.RepositoryTypeELO, profiles["NoType"].Type);
            Assert.Equal(ConnectionProfile.RepositoryTypeELO, profiles["Blank"].Type);
            // Setting Type to null in code gives the same default.
            Assert.Equal(ConnectionProfile.RepositoryTypeELO, new ConnectionProfile { Type = null }.Type);
        }

        [Fact]
        public void PasswordIsStoredEncryptedAndNotEncryptedTwice()
        {
            ConnectionProfileManager manager = new ConnectionProfileManager();
            // Every secret contains the same marker text, and one contains a non-ASCII letter, so
            // the file check below covers all of them.
            manager.Profiles.Add(new ConnectionProfile { ProfileName = "Secret", Password = "s3cr3t-Pässword", ClientSecret = "s3cr3t-client", DBPassword = "s3cr3t-db", CertificatePassword = "s3cr3t-cert" });
            manager.CredentialCache.Add(new Credentials { Name = "mail", Password = "s3cr3t-mail" });
            manager.Profiles.Add(new ConnectionProfile { ProfileName = "Empty", Password = "" });
            manager.Save(TempFile("profilemanager.xml"));

            // No secret may appear in the file in clear text.
            Assert.DoesNotContain("s3cr3t", File.ReadAllText(TempFile("profilemanager.xml")));
            ConnectionProfileManager loaded = ConnectionProfileManager.FromFile(TempFile("profilemanager.xml"));
            // A profile's Password keeps the stored encrypted form after loading, while
            // PasswordDecrypted gives the clear text.
            Assert.NotEqual("s3cr3t-Pässword", loaded.Profiles["Secret"].Password);
            Assert.Equal("s3cr3t-Pässword", loaded.Profiles["Secret"].PasswordDecrypted);

            // Encryption draws a fresh random IV each time, so an unchanged Password text after
            // this second save shows that the stored value was not encrypted again.
            loaded.Save();
            ConnectionProfileManager reloaded = ConnectionProfileManager.FromFile(TempFile("profilemanager.xml"));
            Assert.Equal(loaded.Profiles["Secret"].Password, reloaded.Profiles["Secret"].Password);
            Assert.Equal("s3cr3t-Pässword", reloaded.Profiles["Secret"].PasswordDecrypted);
            Assert.Equal("s3cr3t-client", reloaded.Profiles["Secret"].ClientSecret);
            Assert.Equal("s3cr3t-db", reloaded.Profiles["Secret"].DBPassword);
            Assert.Equal("s3cr3t-cert", reloaded.Profiles["Secret"].CertificatePassword);
            Assert.Equal("s3cr3t-mail", reloaded.CredentialCache[0].Password);
            // An empty password stays empty in both forms.
            Assert.Equal("", reloaded.Profiles["Empty"].Password);
            Assert.Equal("", reloaded.Profiles["Empty"].PasswordDecrypted);

            // A client secret stored without the encrypted form is read back as it stands.
            File.WriteAllText(TempFile("old.xml"), "<configuration><profiles><profile><profilename>Old</profilename><clientsecret>clear</clientsecret></profile></profiles></configuration>");
            Assert.Equal("clear", ConnectionProfileManager.FromFile(TempFile("old.xml")).Profiles["Old"].ClientSecret);
        }
    }
}
