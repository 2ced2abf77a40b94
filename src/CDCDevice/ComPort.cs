/*
 * ComPort describes one serial port found for a device and compares by serial. Report holds a byte
 * buffer and its length, which OutputReport sizes from the device's OutputReportLength and
 * InputReport fills with received bytes before calling the subclass's ProcessData.
 */
namespace CDCDevice {
    public class ComPort {
        public string name,vid,pid,description,serial;

        public override bool Equals(object obj) {

            ComPort p = obj as ComPort;

            // Two ports are equal only when their serial strings match; name, vid and pid are
            // ignored.
            return (p != null) && (p.serial.Equals(serial));

        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public abstract class Report {
        byte[] m_arrBuffer;
        int m_nLength;


        public Report(CDC_Device oDev) {
        }

        protected void SetBuffer(byte[] arrBytes) {
            m_arrBuffer = arrBytes;
            m_nLength = m_arrBuffer.Length;
        }

        public byte[] Buffer {
            get { return m_arrBuffer; }
        }

        public int BufferLength {
            get { return m_nLength; }
        }

    }

    public abstract class OutputReport : Report {

        public OutputReport(CDC_Device oDev)
            : base(oDev) {

            SetBuffer(new byte[oDev.OutputReportLength]);
        }
    }

    public abstract class InputReport : Report {
        // handles called from the internal thread when message received
        public abstract void ProcessData();

        public InputReport(CDC_Device oDev)
            : base(oDev) {
        }

        /// <summary>
        /// ProcessData runs after the buffer is replaced, so subclasses read the new bytes there.
        /// </summary>
        public void SetData(byte[] arrData) {
            SetBuffer(arrData);
            ProcessData();
        }
    }
}
