using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using CDCDevice;

namespace LanreTra
{
    //*******************************************************

    /// <summary>
    /// The CDC (virtual serial port) link. Packets of every header size travel over it, and it is
    /// the only link that carries the ESC's device log (QueryDevLog).
    /// </summary>
    public class CdcCommDevice : CommDevice
    {
        /// <summary>
        /// The VID the scan looks for.
        /// </summary>
        public const string ScanVid = "04d8";

        /// <summary>
        /// The PID the scan looks for.
        /// </summary>
        public const string ScanPid = "0001";

        protected CDC_Device _cdcDevice;

        protected SerialPort _serialPort;

        //**************************************************************
        /// <summary>
        /// The CDC links attached now (the ports CDC_Device finds for ScanVid/ScanPid).
        /// </summary>
        public static CdcCommDevice[] GetCDCDevices()
        {
            List<CDC_Device> devs = CDC_Device.getDevices(ScanVid, ScanPid);
            CdcCommDevice[] ret = new CdcCommDevice[devs.Count];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new CdcCommDevice(devs[i]);
            }
            return ret;

        }//GetCDCDevices

        //**************************************************************
        /// <summary>
        /// Wraps the device's serial port; it is opened by Open. Reads and writes time out after
        /// 300 ms, as on the other links.
        /// </summary>
        public CdcCommDevice(CDC_Device d)
        {
            _cdcDevice = d;
            _serialPort = new SerialPort(d.port);
            _serialPort.ReadTimeout = 300;
            _serialPort.WriteTimeout = 300;

            // Tick zero marks a link that has not returned a packet yet.
            LastActivity = new DateTime(0);

        }//CdcCommDevice

        //******************************************************************
        protected override void WritePacket(Packet p)
        {
            try
            {
                // The whole frame goes out, whatever its body size.
                _serialPort.Write(p.Data, 0, p.Data.Length);
            }
            catch (Exception e) when (e is IOException || e is TimeoutException || e is InvalidOperationException)
            {
                throw new CommException(e.Message);
            }

        }//WritePacket

        //*****************************************************************
        protected override Packet ReadPacket()
        {
            return ReadPacket(_serialPort);

        }//ReadPacket

        //****************************************************
        /// <summary>
        /// Reads one packet: the header byte first, which gives the body size, then the rest of
        /// the frame. A timeout before the frame is complete throws CommException, and
        /// LastActivity moves only after a complete frame.
        /// </summary>
        protected override Packet ReadPacket(SerialPort COMPORT)
        {
            try
            {
                byte[] header = new byte[1];
                ReadExactly(COMPORT, header, 0, 1);

                // BodySize reads the header byte; an unknown header counts as the 8-byte format.
                int bodySize = new Packet(header).BodySize;
                byte[] data = new byte[bodySize + 5];
                data[0] = header[0];
                ReadExactly(COMPORT, data, 1, data.Length - 1);

                LastActivity = DateTime.Now;

                return new Packet(data);
            }
            catch (TimeoutException)
            {
                throw new CommException("Not Enough Data Present In Response");
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException)
            {
                throw new CommException(e.Message);
            }

        }//ReadPacket

        //*****************************************************************
        /// <summary>
        /// Reads exactly count bytes into buffer from offset; SerialPort.Read may return fewer.
        /// </summary>
        private static void ReadExactly(SerialPort port, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int read = port.Read(buffer, offset, count);
                offset += read;
                count -= read;
            }

        }//ReadExactly

        //*****************************************************************
        public override void Flush()
        {
            try
            {
                _serialPort.BaseStream.Flush();
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException)
            {
                throw new CommException(e.Message);
            }
        }//Flush

        //*****************************************************************
        public override void Close()
        {
            try
            {
                _serialPort.Close();
            }
            catch (IOException e)
            {
                throw new CommException(e.Message);
            }

        }//Close

        //**************************************************************
        public override void Open()
        {
            try
            {
                _serialPort.Open();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                throw new CommException(e.Message);
            }

        }//Open

        //**************************************************************
        public override String GetName()
        {
            return _cdcDevice.port;

        }//GetName

        //**************************************************************
        protected override bool AbsIsValid()
        {

            try
            {
                // DISCONNECT_ESC is the probe, as on the USB link: any full reply counts as valid,
                // and every exception gives false.
                ClearBuffer();
                Packet p = new Packet(PacketTypes.DISCONNECT_ESC);
                WritePacket(p);
                p = ReadPacket();

                return p != null;

            }
            catch (Exception)
            {

            }

            return false;

        }//AbsIsValid

        //*****************************************************************
        /// <summary>
        /// Drops received bytes not read yet, such as the late reply to a timed-out request.
        /// </summary>
        public override void ClearBuffer()
        {
            if (_serialPort.IsOpen)
            {
                _serialPort.DiscardInBuffer();
            }

        }//ClearBuffer

        //*****************************************************************
        /// <summary>
        /// DATA_LOG_C_REQUEST: the reply's int at body offset 4 is the number of sessions × 8.
        /// No reply gives 0.
        /// </summary>
        public override UInt32 QueryNumDataLogSessions()
        {
            Packet request = new Packet(PacketTypes.DATA_LOG_C_REQUEST);
            request.DestAddr = 0;

            Packet resp = WritePacketWithResponse(request, 5, 0, 250); //250 because it can take a bit to actually get a response

            if (resp != null)
            {
                return resp.GetBodyInt(4, true) / 8;
            }

            return 0;
        }//QueryNumDataLogSessions()

        //*****************************************************************
        /// <summary>
        /// SESSION_INFO_PACKET for a 1-based session number; the reply, or null.
        /// </summary>
        public override Packet QueryLogSessionInfo(int sessionNumber)
        {
            Packet request = new Packet(PacketTypes.SESSION_INFO_PACKET);
            request.SetBodyShort(sessionNumber, 0, true);
            // The checksum goes last, after the session number is in the body.
            request.SetChecksum();

            return WritePacketWithResponse(request, 5, 0, 250);
        }//QueryLogSessionInfo

        //*****************************************************************
        /// <summary>
        /// GET_DEV_LOG_DATA with the log type in body byte 0. Returns the reply, or null when
        /// there is none or it is of another type (NAK).
        /// </summary>
        public override Packet QueryDevLog(int packetNumber)
        {
            Packet request = new Packet(PacketTypes.GET_DEV_LOG_DATA);
            request.SetBodyByte((byte)packetNumber, 0);
            request.SetChecksum();

            Packet resp = WritePacketWithResponse(request, 5, 0, 250);
            if (resp == null || resp.PacketType != PacketTypes.GET_DEV_LOG_DATA)
            {
                return null;
            }
            return resp;
        }//QueryDevLog

        public override bool isCDC()
        {
            return true;
        }

        public override String getDataType()
        {
            // Same string table as the other links; a CDC link reports CDC_Link_V1.
            switch (GetLinkType(false))
            {
                case CommDevice.CommDeviceType.LANRETRA_V1:
                    return "LanreTraV1";
                case CommDevice.CommDeviceType.LANRETRA_V2:
                    return "LanreTraV2";
                case CommDevice.CommDeviceType.LANRETRA_V5:
                    return "LanreTraV2.5";
                case CommDevice.CommDeviceType.LANRETRA_V6:
                    return "LanreTraV3";
                case CommDevice.CommDeviceType.FIELD_LINK_AIR:
                    return "FieldLinkAir";
                case CommDevice.CommDeviceType.FIELD_LINK_CAR:
                    return "FieldLinkCar";
                case CommDevice.CommDeviceType.FIELD_LINK_BOAT:
                    return "FieldLinkBoat";
                case CommDevice.CommDeviceType.MAMBA_MAX:
                    return "MambaMax";
                case CommDevice.CommDeviceType.CDC_Link_V1:
                    return "LanreTraCDC";
            }
            return "";
        }
    }//class CdcCommDevice
}
