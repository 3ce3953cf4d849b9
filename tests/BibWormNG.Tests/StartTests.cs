/*
 * Runs the built program under Mono in a fresh folder that holds the shipped config and schema, a
 * database with two persons and two items, and the test plugin assembly. It then reads the
 * report.txt that the plugins append to.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BibWormNG.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartInitializesMatchingPluginsWithTheHostAndShowsTheDatabase()
        {
            string folder = TestFiles.NewFolder();
            string config = Path.Combine(TestFiles.ProgramFolder, "config");
            File.Copy(Path.Combine(config, "config.xml"), Path.Combine(Path.Combine(folder, "config"), "config.xml"));
            File.Copy(Path.Combine(config, "schema.sql"), Path.Combine(Path.Combine(folder, "config"), "schema.sql"));
            TestFiles.FillDatabase(Path.Combine(folder, "bibworm.db"));
            Directory.CreateDirectory(Path.Combine(folder, "plugins"));
            File.Copy(Path.Combine(TestFiles.ProgramFolder, "TestPlugin.dll"), Path.Combine(Path.Combine(folder, "plugins"), "TestPlugin.dll"));

            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestFiles.ProgramFolder, "BibWormNG.exe") + "\"");
            start.WorkingDirectory = folder;
            start.UseShellExecute = false;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process program = Process.Start(start);
            // A program that hangs is killed after 60 seconds, so the test fails on ended instead
            // of blocking.
            bool ended = program.WaitForExit(60000);
            if (!ended)
                program.Kill();

            Assert.True(ended);
            string[] report = File.ReadAllLines(Path.Combine(folder, "report.txt"));
            // The exact array rules out extra lines, such as an initialize of the platform-less
            // plugin.
            Assert.Equal(new string[] {
                "disposed NoPlatformPlugin",
                "initialized host=BibWormNG.DefaultUI.DefaultUI bookcards=2 personcards=2" }, report);
        }
    }
}
