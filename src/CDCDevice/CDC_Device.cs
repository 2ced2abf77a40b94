using System;
using System.IO;
using System.IO.Ports;

using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Text.RegularExpressions;


namespace CDCDevice {
    public class CDC_Device : Win32Usb {

        FileStream m_oFile;
        public ComPort comPort = null;
        public string port = "";

        public CDC_Device(string prt) : base() {
            port = prt;
            comPort = null;
        }

        public CDC_Device(ComPort prt) : base() {
            port = prt.name;
            comPort = prt;
        }

        public int OutputReportLength { get; internal set; }

        /// <summary>
        /// Ports come back stamped with the requested VID and PID, so this yields the first present
        /// port's name, or null when none matches.
        /// </summary>
        public static string getDevicePort(string nVid, string nPid) {
            List<ComPort> ports = GetSerialPortsFromRegistry(nVid, nPid);
            foreach (ComPort prt in ports) {
                if ( (prt.vid.Equals(nVid))&&(prt.pid.Equals(nPid)) ) {
                    return  prt.name;
                }
            }
            return null;
        }

        public static List<ComPort> getDevicePorts(string nVid, string nPid) {
            return GetSerialPortsFromRegistry(nVid,nPid);
        }

        static List<ComPort> GetSerialPortsFromRegistry(string  VID, string PID) {
            // The dot stands in for the separator in key names such as VID_04d8&PID_0001;
            // IgnoreCase lets upper- or lower-case hex IDs match.
            var regex = new Regex(string.Format("^VID_{0}.PID_{1}", VID, PID), RegexOptions.IgnoreCase);

            List<ComPort> prtList = new List<ComPort>();
            using var usbStorKey = Registry.LocalMachine.OpenSubKey(
                @"SYSTEM\CurrentControlSet\Enum"
            );

            // Names of ports present now; registry entries for unplugged devices remain, so only
            // names in this list are kept.
            var comPortNames = System.IO.Ports.SerialPort.GetPortNames();

            // Every enumerator under Enum is scanned, not only USB.
            foreach(var class_name in usbStorKey.GetSubKeyNames()) {


                using RegistryKey device_key = usbStorKey.OpenSubKey(class_name);

                foreach (var device in device_key.GetSubKeyNames()) {
                    // USB\VID_04d8&PID_0001\5&992b71e&0&3
                    if (!regex.Match(device).Success)
                        continue;

                    using RegistryKey subdevice_key = device_key.OpenSubKey(device);
                    foreach(var sub_device in subdevice_key.GetSubKeyNames()) {
                        using RegistryKey vidpid_key = subdevice_key.OpenSubKey(sub_device);
                        var location = (string) vidpid_key.GetValue("LocationInformation");

                        using RegistryKey device_parm_key = vidpid_key.OpenSubKey("Device Parameters");

                        // Get the port name such as COM3; a key without Device Parameters has none
                        string port_name = (string)device_parm_key?.GetValue("PortName");

                        // Check it's actually connected and then store
                        // the port's containing USB device serial number
                        if (String.IsNullOrEmpty(port_name)==false && comPortNames.Contains(port_name) ) {
                            ComPort port = new ComPort();
                            port.name = (string)device_parm_key.GetValue("PortName");
                            port.vid = VID;
                            port.pid = PID;
                            // Holds the device's instance key name, which ComPort equality compares.
                            port.serial = sub_device;
                            prtList.Add(port);
                        }
                    }
                }
            }
            return prtList;
        }


        public static CDC_Device getDevice(string VID,string PID) {
            // With no present port, the device is built with a null port name.
            return new CDC_Device(getDevicePort(VID, PID));
        }

        public static List<CDC_Device> getDevices(string VID, string PID) {
            List<CDC_Device> devList = new List<CDC_Device>();
            foreach (ComPort prt in getDevicePorts(VID, PID)) {
                devList.Add(new CDC_Device(prt));
            }
            return devList;
        }


        // handles when the device sent a message to the host
        protected virtual void HandleDataReceived(InputReport oInRep) { }

        // handles when the device has been removed
        protected virtual void HandleDeviceRemoved() { }

        // cleans ups the resources
        public void Dispose() {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SuppressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose closes the file; clearing the field makes repeat calls do
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool bDisposing) {
            if (bDisposing) {
                if (m_oFile != null) {
                    m_oFile.Close();
                    m_oFile = null;
                }
            }
        }
    }
}
