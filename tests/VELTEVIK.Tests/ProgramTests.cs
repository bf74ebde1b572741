/*
 * Tests run Program.Main with the SolsaDex.ini marker in the startup folder: /add_ini must write
 * the product name and version, separated by a space, and with no marker Main must return.
 */
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SoldeTo;
using Xunit;

namespace VELTEVIK.Tests
{
    public class ProgramTests
    {
        static readonly string Marker = Application.StartupPath + "\\SolsaDex.ini";

        [Fact]
        public void AddIniWritesTheMarker()
        {
            File.Delete(Marker);
            Program.Main(new[] { "/add_ini" });
            Assert.Equal(Utility.GetProductname() + " " + Utility.GetProductVersion(), File.ReadAllText(Marker));
        }

        [Fact]
        public void WithoutTheMarkerMainReturns()
        {
            File.Delete(Marker);
            // On its own thread, a Main that blocks fails the five-second Join instead of hanging
            // the test run.
            Thread main = new Thread(() => Program.Main(new string[0]));
            main.Start();
            Assert.True(main.Join(5000));
        }
    }
}
