using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using HidSharp;

namespace HIDDevice
{
    //*******************************************************

    /// <summary>
    /// One input report read from a HID link. Buffer[0] is the report ID; the packet follows.
    /// </summary>
    public class InputReport
    {
        //**************************************************************
        /// <summary>
        /// Wraps the bytes of one report as read, report ID first.
        /// </summary>
        public InputReport(byte[] buffer)
        {
            Buffer = buffer;

        }//InputReport

        /// <summary>
        /// The report's bytes, the report ID at index 0.
        /// </summary>
        public byte[] Buffer { get; }

    }//class InputReport

    //*******************************************************

    /// <summary>
    /// A HID link, found by its product name, over HidSharp. The device is opened at the first
    /// write; from then on a background thread reads input reports and raises DataReceived for
    /// each. When the device goes away the thread ends and the next write opens it again.
    /// </summary>
    public class LanreTraHIDDevice
    {
        /// <summary>
        /// The text a HID link's product name contains.
        /// </summary>
        private const string ProductNamePart = "LanreTra";

        private readonly HidDevice _device;

        /// <summary>
        /// Guards opening and closing of _stream.
        /// </summary>
        private readonly object _streamLock = new object();

        /// <summary>
        /// The open stream, or null before the first write and after the device went away.
        /// </summary>
        private HidStream _stream;

        /// <summary>
        /// Raised on the reader thread for each input report.
        /// </summary>
        public event Action<InputReport> DataReceived;

        //**************************************************************
        private LanreTraHIDDevice(HidDevice device)
        {
            _device = device;

        }//LanreTraHIDDevice

        //**************************************************************
        /// <summary>
        /// The attached HID devices whose product name contains "LanreTra". Devices whose name
        /// cannot be read are skipped.
        /// </summary>
        public static LanreTraHIDDevice[] FindLanreTra()
        {
            List<LanreTraHIDDevice> found = new List<LanreTraHIDDevice>();
            foreach (HidDevice device in DeviceList.Local.GetHidDevices())
            {
                string productName;
                try
                {
                    productName = device.GetProductName();
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                if (productName != null && productName.Contains(ProductNamePart))
                {
                    found.Add(new LanreTraHIDDevice(device));
                }
            }
            return found.ToArray();

        }//FindLanreTra

        //**************************************************************
        /// <summary>
        /// Sends count bytes of data from offset as one output report (report ID 0, then the
        /// bytes, zero-filled to the report length). Opens the device first if needed.
        /// </summary>
        public void WritePacket(byte[] data, int offset, int count)
        {
            HidStream stream = OpenStream();

            byte[] report = new byte[Math.Max(_device.GetMaxOutputReportLength(), count + 1)];
            report[0] = 0;
            Array.Copy(data, offset, report, 1, count);
            stream.Write(report);

        }//WritePacket

        //**************************************************************
        /// <summary>
        /// The device path, which tells attached devices apart.
        /// </summary>
        public string Name()
        {
            return _device.DevicePath;

        }//Name

        //**************************************************************
        /// <summary>
        /// The open stream; opens it and starts the reader thread when there is none.
        /// </summary>
        private HidStream OpenStream()
        {
            lock (_streamLock)
            {
                if (_stream == null)
                {
                    HidStream stream = _device.Open();
                    stream.ReadTimeout = Timeout.Infinite;
                    _stream = stream;

                    Thread reader = new Thread(() => ReadReports(stream));
                    reader.IsBackground = true;
                    reader.Name = "HID Reader";
                    reader.Start();
                }
                return _stream;
            }

        }//OpenStream

        //**************************************************************
        /// <summary>
        /// Reader thread: raises DataReceived for each report until the stream fails (the device
        /// went away), then closes it so the next write opens it again.
        /// </summary>
        private void ReadReports(HidStream stream)
        {
            byte[] buffer = new byte[_device.GetMaxInputReportLength()];
            try
            {
                while (true)
                {
                    int count = stream.Read(buffer, 0, buffer.Length);
                    byte[] report = new byte[count];
                    Array.Copy(buffer, report, count);
                    DataReceived?.Invoke(new InputReport(report));
                }
            }
            catch (IOException)
            {
                // The device went away.
            }
            catch (ObjectDisposedException)
            {
                // The stream was closed.
            }

            lock (_streamLock)
            {
                if (_stream == stream)
                {
                    _stream = null;
                }
            }
            stream.Dispose();

        }//ReadReports

    }//class LanreTraHIDDevice
}
