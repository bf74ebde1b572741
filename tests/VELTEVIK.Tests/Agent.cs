using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTEVIK.Tests
{
    /// <summary>
    /// The agent as the program starts it (FrmAbout), on a device folder made for the stand-ins:
    /// a white-listed reader with a card, a white-listed reader without one, and a reader that the
    /// white list drops.
    /// </summary>
    public class AgentFixture : IDisposable
    {
        public const string Reader = "ACS ACR39U 0", EmptyReader = "ACS ACR39U 1", OtherReader = "Other Reader 2";
        public readonly string Device = Path.Combine(Path.GetTempPath(), "rdnid-" + Guid.NewGuid().ToString("N"));
        public readonly byte[] Photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
        public readonly FrmAbout Agent;

        public AgentFixture()
        {
            foreach (string reader in new[] { Reader, EmptyReader, OtherReader })
            {
                Directory.CreateDirectory(Path.Combine(Device, reader));
                File.WriteAllText(Path.Combine(Device, reader, "rid"), "000102030405060708090A0B0C0D0E0" + reader[reader.Length - 1]);
            }
            InsertCard(Reader, "1234567890121");
            Environment.SetEnvironmentVariable("RDNID_DEVICE", Device);
            File.Delete(Application.StartupPath + "\\SolsaDex.conf");
            Agent = new FrmAbout();
        }

        public static string AText(string number)
        {
            return number + "#นาย#ทดสอบ##ตัวอย่าง#Mr.#Test##Sample#1/1#หมู่ที่ 2####ถนนหนึ่ง#ตำบลสอง#อำเภอสาม#จังหวัดสี่#1#25300101#สำนักงานห้า#0000000000#25650101#25740101#ข้อมูลเพิ่ม";
        }

        /// <summary>
        /// The card folder is written aside and moved in whole, as a card goes in at once.
        /// </summary>
        public void InsertCard(string reader, string number)
        {
            string card = Path.Combine(Device, reader, "card"), aside = card + ".new";
            Directory.CreateDirectory(aside);
            File.WriteAllBytes(Path.Combine(aside, "atext"), Encoding.GetEncoding(874).GetBytes(AText(number)));
            File.WriteAllBytes(Path.Combine(aside, "photo.jpg"), Photo);
            File.WriteAllText(Path.Combine(aside, "stext"), "S#" + number);
            Directory.Move(aside, card);
        }

        public void RemoveCard(string reader)
        {
            Directory.Delete(Path.Combine(Device, reader, "card"), true);
        }

        public void Dispose()
        {
            Agent.Dispose();
            Directory.Delete(Device, true);
        }
    }

    [CollectionDefinition("agent")]
    public class AgentCollection : ICollectionFixture<AgentFixture> { }

    /// <summary>
    /// A web page connected to the agent.
    /// </summary>
    public class Page : IDisposable
    {
        readonly WebSocket socket = new WebSocket("ws://localhost:" + SoldeTo.Utility.defaultPort + SoldeTo.Utility.path);
        readonly BlockingCollection<JObject> received = new BlockingCollection<JObject>();
        public readonly JObject Status;

        public Page()
        {
            socket.OnMessage += (sender, e) => received.Add(JObject.Parse(e.Data));
            socket.Connect();
            Status = Next("AgentStatusE");
        }

        public JObject Ask(object command, string answer)
        {
            socket.Send(JsonConvert.SerializeObject(command));
            return Next(answer);
        }

        /// <summary>
        /// The next message of that name; the others before it (progress events among them) are passed over.
        /// </summary>
        public JObject Next(string command)
        {
            JObject message;
            do
                Assert.True(received.TryTake(out message, 5000), command + " did not come");
            while ((string)message["Command"] != command);
            return message;
        }

        /// <summary>
        /// The session's progress timer looks every 150 ms whether its read has ended; the page
        /// stays until it has looked, as a page that goes on working would.
        /// </summary>
        public void Dispose()
        {
            Thread.Sleep(300);
            socket.Close();
            SpinWait.SpinUntil(() => !global.WebpageOnline, 5000);
        }
    }
}
