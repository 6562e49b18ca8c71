// Stand-in for the PLC driver library DeviceService: the handshakes fed with PLC signal values.
using System.Threading.Tasks;

namespace DeviceService.Handshake
{
    /// <summary>
    /// PLC-initiated handshake. The caller feeds the PLC's Start and Request signals; Start and Request
    /// both ON raise DeviceActionComplete once per cycle. After GetRequestOFF the Request signal going
    /// OFF raises RequestActionComplete. Start going OFF ends the cycle.
    /// </summary>
    public class PLCRepuestHandshake
    {
        public delegate void DeviceActionEventArgs(object ActionEventArgs);
        public event DeviceActionEventArgs DeviceActionComplete;
        public event DeviceActionEventArgs RequestActionComplete;

        private readonly object sync = new object();
        private readonly string name;
        private bool start, request, requested, waitRequestOFF;

        public PLCRepuestHandshake(string name)
        {
            this.name = name;
        }

        public string StartName { get; set; }
        public string RequestName { get; set; }

        public bool Start
        {
            set { lock (sync) { start = value; if (!value) requested = false; Check(); } }
        }

        public bool Request
        {
            set { lock (sync) { request = value; Check(); } }
        }

        public void GetRequestOFF()
        {
            lock (sync) { waitRequestOFF = true; Check(); }
        }

        private void Check()
        {
            if (start && request && !requested)
            {
                requested = true;
                Task.Run(() => DeviceActionComplete?.Invoke(name));
            }
            if (waitRequestOFF && !request)
            {
                waitRequestOFF = false;
                Task.Run(() => RequestActionComplete?.Invoke(name));
            }
        }

        public void Dispose()
        {
            lock (sync) { start = request = requested = waitRequestOFF = false; }
        }
    }

    /// <summary>Watches one PLC signal fed by the caller and reports each change as "1" or "0".</summary>
    public class MonitorDevice
    {
        public delegate void DeviceActionEventArgs(object ActionEventArgs);
        public event DeviceActionEventArgs DeviceActionComplete;

        private readonly object sync = new object();
        private bool value;
        private Task reported = Task.FromResult(0);

        public MonitorDevice(string name)
        {
            MonitorName = name;
        }

        public string MonitorName { get; set; }

        public bool DeviceValue
        {
            set
            {
                string state = value ? "1" : "0";
                lock (sync)
                {
                    if (this.value == value) return;
                    this.value = value;
                    // changes are reported in the order they were seen
                    reported = reported.ContinueWith(t => DeviceActionComplete?.Invoke(state));
                }
            }
        }

        public void Dispose()
        {
            lock (sync) { value = false; }
        }
    }
}
