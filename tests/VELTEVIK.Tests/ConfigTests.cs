/*
 * Tests check how the program writes its config file, how it reads it back into the shared global
 * fields and how reading rewrites the file, plus a few reader error messages. The Read helper
 * writes raw text to the config path, parses it and returns what is then on disk, so each test
 * checks both the globals and the rewritten file. All tests share one file and static fields, so
 * each one first sets the values it depends on.
 */
using System.IO;
using System.Windows.Forms;
using RDNIDWRAPPER;
using SoldeTo;
using Xunit;

namespace VELTEVIK.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// The same path that SettingsTests reads after a save.
        /// </summary>
        static readonly string Config = Application.StartupPath + "\\" + Utility.appfileName + ".conf";
        /// <summary>
        /// Expected first line of the file: product name and version joined by a colon.
        /// </summary>
        static readonly string Head = Utility.GetProductname() + ":" + Utility.GetProductVersion();
        static readonly string[] Defaults = { Head, "Port:14820", "AutoStart:1", "AutoupdateLicense:1" };

        static string[] Read(string content)
        {
            // Reading the file again after Readconfig returns the rewritten lines rather than the
            // input.
            File.WriteAllText(Config, content);
            Utility.Readconfig(Config);
            return File.ReadAllLines(Config);
        }

        [Fact]
        public void DefaultsAreWrittenAndRead()
        {
            // Non-default values here prove that Readconfig assigns each global rather than
            // leaving old values.
            global.glport = 1;
            global.glAutoRunApp = global.AutoUpdateLicense_Flag = 0;
            Utility.Createconfig(Config);
            Utility.Readconfig(Config);
            Assert.Equal(Defaults, File.ReadAllLines(Config));
            Assert.Equal(new[] { 14820, 1, 1 }, new[] { global.glport, global.glAutoRunApp, global.AutoUpdateLicense_Flag });
        }

        /// <summary>
        /// Text that is not a number and a number above 65535 must both fall back to 14820, in the
        /// global and in line two of the file.
        /// </summary>
        [Theory]
        [InlineData("abc")]
        [InlineData("70000")]
        public void BadPortFallsBackTo14820(string port)
        {
            // Presetting 15000 shows that 14820 comes from the fallback, not from an earlier test.
            global.glport = 15000;
            string[] lines = Read(Head + "\nPort:" + port + "\nAutoStart:1\nAutoupdateLicense:1");
            Assert.Equal(14820, global.glport);
            Assert.Equal("Port:14820", lines[1]);
        }

        [Fact]
        public void BadFlagsFallBackTo1()
        {
            // AutoStart 5 lies outside 0 and 1, and x is not a number; each must become 1 while
            // the valid port 15000 is kept.
            string[] lines = Read(Head + "\nPort:15000\nAutoStart:5\nAutoupdateLicense:x");
            Assert.Equal(new[] { 15000, 1, 1 }, new[] { global.glport, global.glAutoRunApp, global.AutoUpdateLicense_Flag });
            Assert.Equal(new[] { Head, "Port:15000", "AutoStart:1", "AutoupdateLicense:1" }, lines);
        }

        [Fact]
        public void FileOfAnotherVersionIsRewrittenWithTheDefaults()
        {
            global.glport = 15000;
            // Header version 0.0.1 differs from Head, so the whole file is replaced with the
            // defaults, even the valid port 15000 and the zero flags.
            Assert.Equal(Defaults, Read(Utility.GetProductname() + ":0.0.1\nPort:15000\nAutoStart:0\nAutoupdateLicense:0"));
            Assert.Equal(14820, global.glport);
        }

        [Fact]
        public void ErrorMessagesInEnglishAndThai()
        {
            Assert.Equal("NID_READER_NOT_FOUND", RDERROR.getErrorMessage(-3, RDERROR.Language.EN));
            Assert.Equal("ไม่พบบัตรที่เครื่องอ่าน", RDERROR.getErrorMessage(-16, RDERROR.Language.TH));
            // Code -14 must give an empty Thai message.
            Assert.Equal("", RDERROR.getErrorMessage(-14, RDERROR.Language.TH));
        }
    }
}
