// Stand-in for UsbDevice of the vendor's USB bulk-transfer .NET wrapper (namespace USBExpress),
// which cannot be had here. It has the members UsbCommDevice calls plus GetDevices, the static
// enumeration the device scan uses. The device behind it is a SimulatedEsc.
using System.IO;

namespace USBExpress
{
    /// <summary>
    /// One attached USB link. Its Stream carries 13-byte packets to the ESC and back; reads and
    /// writes fail with UsbException while the device is not open.
    /// </summary>
    public class UsbDevice
    {
        /// <summary>
        /// The attached devices: one simulated ESC, the same object on every call.
        /// </summary>
        private static readonly UsbDevice[] _devices = { new UsbDevice("SIM-ESC-0") };

        private readonly SimulatedEsc _esc;

        private UsbDevice(string name)
        {
            DeviceName = name;
            _esc = new SimulatedEsc();
        }

        /// <summary>
        /// How long a read waits for a reply, in ms, for every device (the timeouts are global).
        /// </summary>
        internal static int ReadTimeout { get; private set; } = 300;

        /// <summary>
        /// Sets the timeouts of all devices. Writes to the simulated ESC complete at once, so only
        /// the read timeout has an effect.
        /// </summary>
        public static void SetTimeouts(int readTimeout, int writeTimeout)
        {
            ReadTimeout = readTimeout;
        }

        /// <summary>
        /// The packet stream to the ESC.
        /// </summary>
        public Stream Stream
        {
            get { return _esc; }
        }

        /// <summary>
        /// The device's name, unique among the attached devices.
        /// </summary>
        public string DeviceName { get; }

        /// <summary>
        /// Opens the device for reads and writes.
        /// </summary>
        public void Open()
        {
            _esc.IsOpen = true;
        }

        /// <summary>
        /// Closes the device; replies not read yet are lost.
        /// </summary>
        public void Close()
        {
            _esc.IsOpen = false;
        }

        /// <summary>
        /// The attached devices: none while the environment variable
        /// USBEXPRESS_SIMULATED_DEVICES is "0" (the program starts with no link, so its demo mode
        /// can be reached), else the one simulated ESC.
        /// </summary>
        public static UsbDevice[] GetDevices()
        {
            if (System.Environment.GetEnvironmentVariable("USBEXPRESS_SIMULATED_DEVICES") == "0")
            {
                return new UsbDevice[0];
            }
            return (UsbDevice[])_devices.Clone();
        }
    }
}
