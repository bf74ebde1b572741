// Stand-in for SpringCard's PC/SC reader list (SpringCard.PCSC.SCardReaderList), for running the
// agent without a card reader: it watches the simulated device of the card library's stand-in
// (the folder named by RDNID_DEVICE, one sub-folder a reader, a "card" folder in it while a card
// is inserted) and reports each card going in or out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SpringCard.PCSC
{
    class SCardReaderList
    {
        public delegate void StatusChangeCallback(string readerName, bool cardPresent);

        const int PollInterval = 200;
        Thread monitor;
        volatile bool running;

        /// <summary>
        /// Calls callback, on a background thread, each time a reader's card goes in or out. A
        /// card already in a reader when the monitor starts is reported as going in.
        /// </summary>
        public void StartMonitor(StatusChangeCallback callback)
        {
            running = true;
            monitor = new Thread(() => Watch(callback)) { IsBackground = true };
            monitor.Start();
        }

        public void StopMonitor()
        {
            running = false;
            if (monitor != null)
                monitor.Join();
        }

        void Watch(StatusChangeCallback callback)
        {
            Dictionary<string, bool> last = new Dictionary<string, bool>();
            while (running)
            {
                Dictionary<string, bool> now = new Dictionary<string, bool>();
                string device = Environment.GetEnvironmentVariable("RDNID_DEVICE");
                if (device != null && Directory.Exists(device))
                    foreach (string reader in Directory.GetDirectories(device))
                        now[Path.GetFileName(reader)] = Directory.Exists(Path.Combine(reader, "card"));

                HashSet<string> readers = new HashSet<string>(now.Keys);
                readers.UnionWith(last.Keys);
                foreach (string reader in readers)
                {
                    bool was, present;
                    last.TryGetValue(reader, out was);
                    now.TryGetValue(reader, out present);
                    if (was != present)
                        callback(reader, present);
                }
                last = now;
                Thread.Sleep(PollInterval);
            }
        }
    }
}
