/*
 * Drives the shared agent from AgentFixture through Page, a WebSocket client that sends one JSON
 * command and waits for the reply or event of a given name. One agent and one device folder serve
 * the whole collection, and tests run one at a time. A test that changes global state or the
 * folder therefore puts it back in a finally block. Expected values come from the fixture's card
 * numbers, rid files and AText.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VELTEVIK.Tests
{
    [Collection("agent")]
    public class AgentTests
    {
        readonly AgentFixture agent;

        public AgentTests(AgentFixture agent)
        {
            this.agent = agent;
        }

        /// <summary>
        /// The flags default to false, so ReadCommand(true) asks for the number alone and
        /// ReadCommand(false) asks for nothing.
        /// </summary>
        static object ReadCommand(bool number, bool text = false, bool atext = false, bool photo = false, bool stext = false)
        {
            return new { Command = "ReadIDCard", IDNumberRead = number, IDTextRead = text, IDATextRead = atext, IDPhotoRead = photo, IDSTextRead = stext };
        }

        static JObject Select(Page page, string reader)
        {
            return page.Ask(new { Command = "SelectReader", ReaderName = reader }, "SelectReaderR");
        }

        [Fact]
        public void ConnectingGivesTheAgentStatus()
        {
            using (Page page = new Page())
            {
                // The expected name is a fixed prefix followed by the version that Utility
                // reports.
                Assert.Equal("VELTEVIK Agent " + SoldeTo.Utility.GetProductVersion(), (string)page.Status["ProductName"]);
                Assert.Equal(1, (int)page.Status["ASTatus"]);
            }
        }

        [Fact]
        public void SetAgentModeZThenN()
        {
            using (Page page = new Page())
            {
                JObject z = page.Ask(new { Command = "SetAgentMode", AgentMode = "Z" }, "SetAgentModeR");
                // Mode and code are compared as one array, so a single assertion checks both.
                Assert.Equal(new object[] { "Z", 0 }, new object[] { (string)z["AgentMode"], (int)z["ErrorCode"] });
                JObject n = page.Ask(new { Command = "SetAgentMode", AgentMode = "N" }, "SetAgentModeR");
                Assert.Equal(new object[] { "N", 0 }, new object[] { (string)n["AgentMode"], (int)n["ErrorCode"] });
            }
        }

        [Fact]
        public void AutoReadOptionsAreKept()
        {
            using (Page page = new Page())
            {
                JObject set = page.Ask(new { Command = "SetAutoReadOptions", AutoRead = true, IDNumberRead = true, IDTextRead = false, IDPhotoRead = true, IDATextRead = false }, "SetAutoReadOptionsR");
                JObject got = page.Ask(new { Command = "GetAutoReadOptions" }, "GetAutoReadOptionsR");
                string[] options = { "AutoRead", "IDNumberRead", "IDTextRead", "IDPhotoRead", "IDATextRead" };
                Assert.Equal(0, (int)set["ErrorCode"]);
                // The values are read in the order of options, so the expected array pairs
                // AutoRead and IDNumberRead with true, IDTextRead with false, IDPhotoRead with
                // true and IDATextRead with false.
                Assert.Equal(new[] { true, true, false, true, false }, options.Select(option => (bool)got[option]));
            }
        }

        /// <param name="whiteList">The white list, space-separated; "acs acr" matches each ACS ACR39U reader twice.</param>
        [Theory]
        [InlineData("acs")]
        [InlineData("acs acr")]
        public void ReaderListHoldsOnlyWhiteListedReaders(string whiteList)
        {
            // The list is swapped in for this test and restored in finally, so later tests see the
            // old list even after a failed assertion.
            string[] kept = global.WhiteList;
            global.WhiteList = whiteList.Split(' ');
            try
            {
                using (Page page = new Page())
                {
                    JObject list = page.Ask(new { Command = "GetReaderList" }, "GetReaderListR");
                    // Both lists give the same two readers. A name matched by two entries is
                    // listed once, and "Other Reader 2", which contains neither entry, is dropped.
                    Assert.Equal(new[] { AgentFixture.Reader, AgentFixture.EmptyReader }, list["ReaderList"].ToObject<string[]>());
                    Assert.Equal(2, (int)list["ErrorCode"]);
                }
            }
            finally
            {
                global.WhiteList = kept;
            }
        }

        [Fact]
        public void SelectedCardIsRead()
        {
            using (Page page = new Page())
            {
                page.Ask(new { Command = "SetAgentMode", AgentMode = "Z" }, "SetAgentModeR");
                // Z mode is set first, and the select reply is only checked to be positive.
                Assert.True((int)Select(page, AgentFixture.Reader)["ErrorCode"] > 0);
                JObject card = page.Ask(ReadCommand(true, true, true, true, true), "ReadIDCardR");

                string atext = AgentFixture.AText("1234567890121");
                Assert.Equal(0, (int)card["ErrorCode"]);
                Assert.Equal("1234567890121", (string)card["IDNumber"]);
                // AText has 25 '#'-separated fields; IDText is expected to be the first 23 of
                // them, without the last two.
                Assert.Equal(string.Join("#", atext.Split('#').Take(23)), (string)card["IDText"]);
                Assert.Equal(atext, (string)card["IDAText"]);
                // Only the first 9 bytes, the length of the fixture's photo, are compared, so
                // anything after them in the decoded reply is ignored.
                Assert.Equal(agent.Photo, Convert.FromBase64String((string)card["IDPhoto"]).Take(agent.Photo.Length));
                Assert.Equal("S#1234567890121", (string)card["IDSText"]);
            }
        }

        [Fact]
        public void ReaderIdIsTheReadersSixteenBytes()
        {
            using (Page page = new Page())
            {
                // This reader has no card; the read runs before GetReaderID, and only the ID reply
                // is checked.
                Select(page, AgentFixture.EmptyReader);
                page.Ask(ReadCommand(true), "ReadIDCardR");
                JObject id = page.Ask(new { Command = "GetReaderID" }, "GetReaderIDR");
                // The rid file holds "000102030405060708090A0B0C0D0E0" plus the reader name's last
                // character, "1" for "ACS ACR39U 1", which gives this value.
                Assert.Equal("000102030405060708090A0B0C0D0E01", (string)id["ReaderID"]);
                Assert.Equal(0, (int)id["ErrorCode"]);
            }
        }

        [Fact]
        public void SoftwareInfoNamesTheLibrariesAndTheProduct()
        {
            using (Page page = new Page())
            {
                page.Ask(new { Command = "SetAgentMode", AgentMode = "Z" }, "SetAgentModeR");
                JObject info = page.Ask(new { Command = "GetSoftwareInfo" }, "GetSoftwareInfoR");
                // Three parts are expected: the second is the product name and version and the
                // third names the Z library; the first is not checked.
                string[] parts = ((string)info["SoftwareInfo"]).Split('#');
                Assert.Equal(3, parts.Length);
                Assert.Equal(SoldeTo.Utility.GetProductname() + " " + SoldeTo.Utility.GetProductVersion(), parts[1]);
                Assert.Contains("ZDNIDLib", parts[2]);
                Assert.Equal(0, (int)info["ErrorCode"]);
            }
        }

        [Fact]
        public void LicenceCallsAnswerTheStandInsCodesAndTheLibraryReopens()
        {
            using (Page page = new Page())
            {
                JObject info = page.Ask(new { Command = "GetLicenseInfo" }, "GetLicenseInfoR");
                // After empty info with -12 and -15, GetReaderList still gives 2, as in
                // ReaderListHoldsOnlyWhiteListedReaders, so the reader list works after the
                // licence update.
                Assert.Equal(new object[] { "", -12 }, new object[] { (string)info["LicenseInfo"], (int)info["ErrorCode"] });
                Assert.Equal(-15, (int)page.Ask(new { Command = "UpdateLicenseFile" }, "UpdateLicenseFileR")["ErrorCode"]);
                Assert.Equal(2, (int)page.Ask(new { Command = "GetReaderList" }, "GetReaderListR")["ErrorCode"]);
            }
        }

        [Fact]
        public void InsertedCardIsReadAutomatically()
        {
            using (Page page = new Page())
            {
                page.Ask(new { Command = "SetAutoReadOptions", AutoRead = true, IDNumberRead = true, IDTextRead = false, IDPhotoRead = false, IDATextRead = false }, "SetAutoReadOptionsR");
                // The card folder appears in one move, so the 200 ms poll sees a whole card. The
                // agent then sends the status change, the auto select and the auto read in that
                // order, and Next passes over any other messages between them.
                agent.InsertCard(AgentFixture.EmptyReader, "3210987654321");
                try
                {
                    JObject status = page.Next("CardStatusChangeE");
                    Assert.Equal(new object[] { AgentFixture.EmptyReader, 1 }, new object[] { (string)status["ReaderName"], (int)status["Cardstatus"] });
                    Assert.Equal(AgentFixture.EmptyReader, (string)page.Next("AutoSelectReaderE")["ReaderName"]);
                    JObject card = page.Next("AutoReadIDCardE");
                    Assert.Equal(new object[] { "3210987654321", 0 }, new object[] { (string)card["IDNumber"], (int)card["ErrorCode"] });
                }
                finally
                {
                    // Removed in finally so that the reader is empty again for other tests; the
                    // monitor then reports Cardstatus 0.
                    agent.RemoveCard(AgentFixture.EmptyReader);
                }
                Assert.Equal(0, (int)page.Next("CardStatusChangeE")["Cardstatus"]);
            }
        }

        [Fact]
        public void SelectingNoReaderIsAParameterError()
        {
            // An empty reader name gives -13, the same code as a read command that carries no
            // options.
            using (Page page = new Page())
                Assert.Equal(-13, (int)Select(page, "")["ErrorCode"]);
        }

        [Fact]
        public void ReadingAnEmptyReaderFindsNoCard()
        {
            using (Page page = new Page())
            {
                Select(page, AgentFixture.EmptyReader);
                // With no card in the selected reader, the read ends in -16.
                Assert.Equal(-16, (int)page.Ask(ReadCommand(true), "ReadIDCardR")["ErrorCode"]);
            }
        }

        [Fact]
        public void ReadingNothingIsRefused()
        {
            using (Page page = new Page())
            {
                Select(page, AgentFixture.Reader);
                // A read that asks for no field is refused with -1002, even with a card present.
                Assert.Equal(-1002, (int)page.Ask(ReadCommand(false), "ReadIDCardR")["ErrorCode"]);
            }
        }

        [Fact]
        public void ReadWithoutOptionsIsAnsweredAndTheNextReadWorks()
        {
            using (Page page = new Page())
            {
                // None of the read flags is sent, and -13 comes back; the select and read after it
                // show that the session still serves reads.
                Assert.Equal(-13, (int)page.Ask(new { Command = "ReadIDCard" }, "ReadIDCardR")["ErrorCode"]);
                Select(page, AgentFixture.Reader);
                Assert.Equal("1234567890121", (string)page.Ask(ReadCommand(true), "ReadIDCardR")["IDNumber"]);
            }
        }
    }
}
