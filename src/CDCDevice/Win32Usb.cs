namespace CDCDevice {
    /// <summary>
    /// Base class of CDC_Device. CDC_Device reaches its serial port by name through the registry
    /// and System.IO.Ports, so it uses nothing of this base but its parameterless constructor.
    /// </summary>
    public class Win32Usb {
    }
}
