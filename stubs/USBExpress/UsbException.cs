// Stand-in for UsbException of the vendor's USB bulk-transfer .NET wrapper (namespace USBExpress),
// which cannot be had here. The project only catches it and reads its Message.
using System;

namespace USBExpress
{
    /// <summary>
    /// A failure of a USB device operation; UsbCommDevice turns it into a CommException.
    /// </summary>
    public class UsbException : Exception
    {
        /// <summary>
        /// Creates the exception with the failure's message.
        /// </summary>
        public UsbException(string message) : base(message)
        {
        }
    }
}
