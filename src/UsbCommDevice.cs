using System;
using System.IO;
using USBExpress;

using HIDDevice;

namespace LanreTra
{
    //*******************************************************

    public class UsbCommDevice : CommDevice
    {
        protected UsbDevice _usbDevice;

        //**************************************************************
        public UsbCommDevice(UsbDevice d)
        {
            _usbDevice = d;
            // SetTimeouts is called on the UsbDevice type, not on d, so the timeouts are not kept
            // per instance; every new UsbCommDevice sets them again.
            UsbDevice.SetTimeouts(300, 300);

            // Tick zero marks a device that has not returned a packet yet. Only a full 13-byte
            // read moves it forward.
            LastActivity = new DateTime(0);

        }//UsbCommDevice

        //******************************************************************
        protected override void WritePacket(Packet p)
        {
            try
            {
                // A packet is always exactly 13 bytes of p.Data. UsbException becomes
                // CommException so callers catch one type; only the message is carried over, not
                // the inner exception.
                _usbDevice.Stream.Write(p.Data, 0, 13);
            }
            catch (UsbException e)
            {
                throw new CommException(e.Message);
            }

        }//WritePacket

        //*****************************************************************
        protected override Packet ReadPacket()
        {
            Packet resp = new Packet();

            try
            {
                int count = _usbDevice.Stream.Read(resp.Data, 0, 13);
                // A short read is a failure. A partial packet is never returned, and LastActivity
                // stays unchanged.
                if (count != 13)
                {
                    throw new CommException("Not Enough Data Present In Response");
                }
            }
            catch (UsbException e)
            {
                throw new CommException(e.Message);
            }

            LastActivity = DateTime.Now;

            return resp;

        }//ReadPacket

        //*****************************************************************
        public override void Flush()
        {
            try
            {
                _usbDevice.Stream.Flush();
            }
            catch (UsbException e)
            {
                throw new CommException(e.Message);
            }
        }//Flush

        //*****************************************************************
        public override void Close()
        {
            try
            {
                _usbDevice.Close();
            }
            catch (UsbException e)
            {
                throw new CommException(e.Message);
            }

        }//Close

        //**************************************************************
        public override void Open()
        {
            try
            {
                _usbDevice.Open();
            }
            catch (UsbException e)
            {
                throw new CommException(e.Message);
            }

        }//Open

        //**************************************************************
        public override String GetName()
        {
            return _usbDevice.DeviceName;

        }//GetName

        //**************************************************************
        protected override bool AbsIsValid()
        {

            try
            {
                // DISCONNECT_ESC is the probe. ReadPacket here throws rather than returning null,
                // so any full reply counts as valid, and every exception, not only CommException,
                // gives false.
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
        public override void ClearBuffer()
        {

        }//ClearBuffer

        //****************************************************
        protected override Packet ReadPacket(System.IO.Ports.SerialPort COMPORT)
        {
            throw new NotSupportedException();
        }

        /*****************************************************************
#### USB Data Log "Disk" Functions

###### Data Log Dir Query $32

| Request Data                    |
| :------------------------------ |
|`$32 00 00 00 00 00 00 00 00 00 00 00 00 SUM`|

| Response Data                      |
| :--------------------------------- |
|`$11 00 00 12 88 00 00  S1 S2 S3 S4 00 00 SUM`|

*   `SUM` is a verification that the packet data has been correctly transmitted.  It is computed using the single-byte summation of the 12 bytes of the request packet body and ignoring any overflow bytes.
*   `S1-S4` are the max number of sessions the FieldLink supports.  It will never change so this is informational only.

*****************************************************************/
        public override UInt32 QueryNumDataLogSessions()
        {
            Packet request = new Packet(PacketTypes.DATA_LOG_C_REQUEST);
            request.DestAddr = 0;

            Packet resp = WritePacketWithResponse(request, 5, 0, 250); //250 because it can take a bit to actually get a response

            //number of sessions
            if (resp != null)
            {
                // The 4-byte body value goes through unsigned integer division by 8: 64 gives 8
                // sessions, and 15 gives 1 because the remainder is dropped.
                return resp.GetBodyInt(4, true) / 8;
            }

            // No response reports zero, which cannot be told apart from a device with no sessions.
            return 0;
        }//QueryNumDataLogSessions()

        /*****************************************************************
         *   
Data Log Session Info Query $D8

| Request Data                    |
| :------------------------------ |
|D8 SN 00 00 00 00 00 00 00 00 00 00 00 SUM|

*   SN = Session Number \[0 - 7\]  Ranges outside this will report device does not exist

| Response Data                     |
| :-------------------------------- |
|`$05 SN SS SS YY YY MO DD HH MM SS RR CC SUM`|

*   `SN` = Session Number \[0 - 7\]
*   `SS SS` = 16-bit Session ID Number (Big Endian format)
*   `RR` = Log Rate.  \"This divisor \* 5 = the log rate in milliseconds\"
*   `CC` = The number of columns in each entry [4 - 17 for Link, 2 - 18 for Link Air and Car]
*   `YY YY` = The Year of the session
*   `MO` = The Month of the session \[1-12\]
*   `DD` = The Day of the session \[1-31\]
*   `HH` = The Hour of the session \[0-23\]
*   `MM` = The Minute of the session \[0-59\]
*   `SS` = The Second of the session \[0-59\]

*****************************************************************/
        public override Packet QueryLogSessionInfo(int sessionNumber)
        {
            Packet request = new Packet(PacketTypes.SESSION_INFO_PACKET);
            // The session number is written as a short at body offset 0. The checksum has to be
            // set after the body, or it would not cover the session number.
            request.SetBodyShort(sessionNumber, 0, true);
            request.SetChecksum();

            // Callers must allow for a null reply, as QueryNumDataLogSessions does.
            return WritePacketWithResponse(request, 5, 0, 250);
        }

        //*****************************************************************
        public override Packet QueryDevLog(int packetNumber)
        {
            // Device log packets are not read over this link; callers always get null.
            return null;
        }

        public override bool isCDC()
        {
            return false;
        }

        public override String getDataType()
        {
            // The enum names do not follow the strings: LANRETRA_V5 is "LanreTraV2.5" and LANRETRA_V6 is
            // "LanreTraV3". UsbDeviceFirmwareManager.Get matches DataType exactly and
            // case-sensitively, so any lookup with these strings needs the catalogue's "dt" values
            // to match them.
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
            // Any other link type gives an empty string, not null.
            return "";
        }
    }//class UsbCommDevice

}
