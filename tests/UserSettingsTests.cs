/*
 * Tests UserSettings with its mail templates and ScanClientConfig with its storage targets. The
 * default settings file is located through the APPDATA variable, which the first test points at
 * the temporary folder and restores afterwards. The other tests cover the round trip through an
 * explicit file, including a folder that does not exist yet, and through a stream. The last test
 * checks how storage targets and scan paths are read from XML, and what is null when they are
 * missing.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace ECMCommander.Configuration.Tests
{
    /// <summary>
    /// Per-user settings with mail templates, and the scan client's storage targets.
    /// </summary>
    public class UserSettingsTests : TempFolderTest
    {
        [Fact]
        public void DefaultSettingsHoldTheStandardTemplateUntilSaved()
        {
            // The old APPDATA value is kept so that the finally block can restore it for other
            // tests.
            string appData = Environment.GetEnvironmentVariable("APPDATA");
            Environment.SetEnvironmentVariable("APPDATA", m_folder);
            try
            {
                // Before any save there is no file, and GetDefault gives settings with the
                // "Standard" template.
                UserSettings settings = UserSettings.GetDefault();
                Assert.Equal("Standard", settings.MailTemplates.ToArray()[0].Name);
                // The template lookup ignores case, and the standard template holds the
                // document-links placeholder.
                Assert.Contains("[PART:DocLinksKeys]", settings.MailTemplates.GetByName("standard").HtmlText);

                settings.LastMailTemplate = "Standard";
                settings.MailTemplates.Add(new MailTemplate { Name = "Reminder", Subject = "Please pay", Recipients = new[] { "a@example.org" } });
                settings.Save();

                UserSettings loaded = UserSettings.GetDefault();
                Assert.Equal(settings.FileName, loaded.FileName);
                Assert.Equal("Standard", loaded.LastMailTemplate);
                Assert.Equal(new[] { "a@example.org" }, loaded.MailTemplates.GetByName("REMINDER").Recipients);
                Assert.Null(loaded.MailTemplates.GetByName("Missing"));

                // A locked settings file makes GetDefault throw instead of falling back to the
                // defaults.
                using (new FileStream(settings.FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Assert.Throws<IOException>(() => UserSettings.GetDefault());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPDATA", appData);
            }
        }

        [Fact]
        public void SettingsSurviveSaveToFileAndStream()
        {
            UserSettings settings = new UserSettings();
            settings.MailTemplates.Add(new MailTemplate { Name = "Zeta", AdditionalRecipients = "b@example.org" });
            settings.MailTemplates.Add(new MailTemplate { Name = "Alpha" });
            // Saving into the "new" subfolder works although the folder does not exist yet, and
            // the path becomes FileName.
            settings.Save(TempFile(Path.Combine("new", "usersettings.xml")));
            Assert.Equal(TempFile(Path.Combine("new", "usersettings.xml")), settings.FileName);

            UserSettings loaded = UserSettings.FromFile(settings.FileName);
            Assert.Equal(settings.FileName, loaded.FileName);
            MailTemplate[] templates = loaded.MailTemplates.ToArray();
            // ToArray returned a separate array, so clearing the collection does not empty it.
            loaded.MailTemplates.Clear();
            Assert.Equal(2, templates.Length);
            // Sorting puts "Alpha" before "Zeta", so the two templates can be checked by position.
            Array.Sort(templates);
            Assert.Equal("Alpha", templates[0].Name);
            Assert.Equal("b@example.org", templates[1].AdditionalRecipients);

            using (MemoryStream stream = new MemoryStream())
            {
                // The original settings still hold both templates, so the stream copy must have
                // two as well.
                settings.Save(stream);
                stream.Position = 0;
                Assert.Equal(2, UserSettings.FromStream(stream).MailTemplates.Count);
            }
        }

        [Fact]
        public void ScanClientConfigReadsStorageTargets()
        {
            // The first target has an icon and the second does not, and the scanpaths element
            // holds a single path.
            string xml = "<storage><target location=\"\\\\scan\\in\" caption=\"Inbox\" icon=\"inbox.png\" />" +
                "<target location=\"C:\\scans\" caption=\"Local\" /><scanpaths>C:\\scans</scanpaths></storage>";
            File.WriteAllText(TempFile("storage.xml"), xml);

            ScanClientConfig config = ScanClientConfig.FromFile(TempFile("storage.xml"));
            Assert.Equal(TempFile("storage.xml"), config.FileName);
            Assert.Equal(2, config.Targets.Length);
            Assert.Equal(@"\\scan\in", config.Targets[0].Location);
            Assert.Equal("inbox.png", config.Targets[0].Icon);
            // A missing icon attribute reads as null, not as an empty string.
            Assert.Null(config.Targets[1].Icon);
            Assert.Equal(@"C:\scans", config.ScanPaths);

            // With no target elements, Targets stays null instead of being an empty array, and
            // reading from a stream leaves FileName null.
            ScanClientConfig empty = ScanClientConfig.FromStream(new MemoryStream(Encoding.UTF8.GetBytes("<storage />")));
            Assert.Null(empty.Targets);
            Assert.Null(empty.FileName);
        }
    }
}
