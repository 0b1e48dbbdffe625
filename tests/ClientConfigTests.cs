/*
 * Tests how ECMCommanderConfig survives Save and Load, what Load gives for a broken or a missing
 * file, and how the effective heuristic mode is resolved. One test sets the static
 * ConnectionProfileManager.ConfigPath, which both config.xml and profilemanager.xml follow. It
 * resets that path in a finally block so that the setting cannot leak into other tests. Each test
 * works in its own temporary folder inherited from TempFolderTest.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ECMCommander.Configuration.Tests
{
    /// <summary>
    /// config.xml, the configuration folder and the effective heuristic mode. The only tests that
    /// set the static ConnectionProfileManager.ConfigPath.
    /// </summary>
    public class ClientConfigTests : TempFolderTest
    {
        [Fact]
        public void ConfigSurvivesSaveAndLoad()
        {
            // Every kind of setting gets a value that differs from its default, so a field lost in
            // the round trip shows up as a failed assertion.
            ECMCommanderConfig config = new ECMCommanderConfig();
            config.MainWindowState = FormWindowState.Maximized;
            config.MainWindowSize = new Size(1024, 768);
            config.SkinName = "Office";
            config.SkinPaletteName = "Dark";
            config.Language = "en";
            config.MainSplitterPosition = 250;
            config.AdditionalPostboxLocations.Add(@"\\server\postbox");
            // The first endpoint has URL, key and model and is disabled; the second has no model,
            // which is what the count of valid endpoints depends on.
            config.AIEndPoints.Add(new AIEndpoint { AIEndpointURL = "http://localhost:11434", AIAPIKey = "key", AIModel = "llama", Type = AIEndpointType.Ollama, Enabled = false });
            config.AIEndPoints.Add(new AIEndpoint { AIEndpointURL = "http://localhost:8080", AIAPIKey = "key" });
            config.HeuristicMode = HeuristicMode.Auto;
            config.Save(TempFile("config.xml"));

            // Load with a path records that path as FileName, so the parameterless Save further
            // down writes back to the same file.
            ECMCommanderConfig loaded = ECMCommanderConfig.Load(TempFile("config.xml"));
            Assert.Equal(TempFile("config.xml"), loaded.FileName);
            Assert.Equal(FormWindowState.Maximized, loaded.MainWindowState);
            Assert.Equal(new Size(1024, 768), loaded.MainWindowSize);
            Assert.Equal("Office", loaded.SkinName);
            Assert.Equal("Dark", loaded.SkinPaletteName);
            Assert.Equal("en", loaded.Language);
            Assert.Equal(250, loaded.MainSplitterPosition);
            Assert.Equal(new[] { @"\\server\postbox" }, loaded.AdditionalPostboxLocations);
            Assert.Equal(2, loaded.AIEndPoints.Count);
            Assert.Equal(AIEndpointType.Ollama, loaded.AIEndPoints[0].Type);
            Assert.False(loaded.AIEndPoints[0].Enabled);
            Assert.Equal(HeuristicMode.Auto, loaded.HeuristicMode);
            // Only the first endpoint has URL, key and model; being disabled does not matter.
            Assert.Equal(1, loaded.ValidAIEndPointsCount());

            loaded.Language = "fr";
            loaded.Save();
            Assert.Equal("fr", ECMCommanderConfig.Load(TempFile("config.xml")).Language);

            // The JSON form carries the settings but leaves out FileName, so the file binding is
            // not part of the serialised data.
            string json = loaded.ToJson();
            Assert.Contains("\"Language\":\"fr\"", json);
            Assert.DoesNotContain("FileName", json);
        }

        [Fact]
        public void MalformedConfigGivesDefaultsBoundToTheFile()
        {
            // Truncated XML makes Load fall back to the defaults: language "de", the undefined
            // splitter position and heuristic mode Off.
            File.WriteAllText(TempFile("config.xml"), "<configuration><language>");

            ECMCommanderConfig config = ECMCommanderConfig.Load(TempFile("config.xml"));

            Assert.Equal("de", config.Language);
            Assert.Equal(ECMCommanderConfig.UNDEFINED_VALUE, config.MainSplitterPosition);
            Assert.Equal(HeuristicMode.Off, config.HeuristicMode);
            Assert.Equal(TempFile("config.xml"), config.FileName);
            // A missing file named explicitly throws, unlike the parameterless Load below, which
            // gives defaults for a missing config.xml.
            Assert.Throws<FileNotFoundException>(() => ECMCommanderConfig.Load(TempFile("missing.xml")));
        }

        [Fact]
        public void ConfigPathOverrideHoldsConfigAndProfiles()
        {
            // ConfigPath is static, so it stays set for the whole test; the finally block puts it
            // back to null.
            ConnectionProfileManager.ConfigPath = m_folder;
            try
            {
                Assert.Equal(m_folder, ConnectionProfileManager.ConfigPath);

                // Missing config.xml: defaults bound to the folder, so the first Save creates it.
                ECMCommanderConfig config = ECMCommanderConfig.Load();
                Assert.Equal(TempFile("config.xml"), config.FileName);
                config.SkinName = "Blue";
                config.Save();
                Assert.Equal("Blue", ECMCommanderConfig.Load().SkinName);

                ConnectionProfileManager manager = ConnectionProfileManager.FromFile();
                // The parameterless FromFile looks for profilemanager.xml in the same overridden
                // folder.
                Assert.Equal(TempFile("profilemanager.xml"), manager.FileName);
                manager.Profiles.Add(new ConnectionProfile { ProfileName = "Main" });
                manager.Save();
                Assert.True(ConnectionProfileManager.FromFile().Profiles.ContainsProfile("Main"));
            }
            finally
            {
                ConnectionProfileManager.ConfigPath = null;
            }
        }

        [Fact]
        public void ExplicitHeuristicModeWinsAndAutoFollowsTheMachine()
        {
            // Each explicit mode is returned as it is, whatever the machine.
            foreach (HeuristicMode mode in new[] { HeuristicMode.Off, HeuristicMode.DescriptorOnly, HeuristicMode.Full })
            {
                Assert.Equal(mode, DevComputerChecker.EffectiveHeuristicMode(mode));
            }

            // The expected result comes from the same two machine-name prefixes, compared ignoring
            // case; Auto gives Full on such a machine and Off on any other.
            bool isDev = Environment.MachineName.StartsWith("JALDETIA", StringComparison.OrdinalIgnoreCase)
                || Environment.MachineName.StartsWith("ALREVEL", StringComparison.OrdinalIgnoreCase);
            Assert.Equal(isDev, DevComputerChecker.IsDevComputer());
            Assert.Equal(isDev ? HeuristicMode.Full : HeuristicMode.Off, DevComputerChecker.EffectiveHeuristicMode(HeuristicMode.Auto));
        }
    }
}
