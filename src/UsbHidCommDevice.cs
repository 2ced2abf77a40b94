using System;
using System.IO.Ports;
using System.Threading;


namespace LanreTra
{

    //*******************************************************

    public class UsbHidCommDevice : CommDevice
    {
        protected HIDDevice.LanreTraHIDDevice _usbDevice;

        /// <summary>
        /// The DataReceived handler writes this field and ReadPacket consumes it. It holds at most
        /// one reply, so a second report before a read replaces the first.
        /// </summary>
        private Packet newPacket;//track received packet



        //**************************************************************
        public static UsbHidCommDevice[] GetHIDDevices()
        {
            HIDDevice.LanreTraHIDDevice[] devs = HIDDevice.LanreTraHIDDevice.FindLanreTra();
            UsbHidCommDevice[] ret = new UsbHidCommDevice[devs.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new UsbHidCommDevice(devs[i]);
            }
            return ret;
        }


        int _readTimeout = 300;

        readonly object _waitLock = new object();


        //**************************************************************
        public UsbHidCommDevice(HIDDevice.LanreTraHIDDevice d)
        {
            _usbDevice = d;
            // Replies arrive only through this event, so the subscription has to exist before the
            // first WritePacket.
            _usbDevice.DataReceived += _usbDevice_DataReceived;

            LastActivity = new DateTime(0);

        }//UsbHidCommDevice

        //******************************************************************
        protected override void WritePacket(Packet p)
        {
            // The pending reply is cleared before sending, so a report left over from an earlier
            // exchange is not taken as this answer. Clearing after the write could throw away a
            // reply that arrived quickly.
            try
            {
                //track the packet sent
                newPacket = null;

                _usbDevice.WritePacket(p.Data, 0, 13);
            }
            catch (Exception e)
            {
                throw new CommException(e.Message);
            }

        }//WritePacket

        //*****************************************************************
        protected override Packet ReadPacket()
        {
            // The read waits only when no reply is held yet. Wait returns on PulseAll from the
            // handler or after _readTimeout milliseconds; on timeout newPacket is still null, and
            // null is returned.
            if (newPacket == null)
            {
                lock (_waitLock)
                {
                    Monitor.Wait(_waitLock, _readTimeout);
                }
            }

            Packet resp = newPacket;
            // Taking the packet clears it, so each reply is read once and the next call waits for
            // a new report. LastActivity is updated even when nothing arrived.
            newPacket = null;
            LastActivity = DateTime.Now;

            return resp;

        }//ReadPacket

        public string GetId()
        {
            return GetUID().ToString();
        }

        //*****************************************************************
        public override void Flush()
        {
        }//Flush

        //*****************************************************************
        public override void Close()
        {
        }//Close

        //**************************************************************
        public override void Open()
        {
        }//Open

        //**************************************************************
        public override String GetName()
        {
            return _usbDevice.Name();

        }//GetName

        //**************************************************************
        protected override bool AbsIsValid()
        {

            try
            {
                // Unlike the USB link, ReadPacket here returns null on timeout. Validity therefore
                // depends on a report arriving within _readTimeout.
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


        //************************************************
        private void _usbDevice_DataReceived(HIDDevice.InputReport inRep)
        {
            // A fresh array per report, so a Packet already handed to a reader is never
            // overwritten.
            byte[] data = new byte[13];
            lock (_waitLock)
            { //sync with read packet
                try
                {
                    for (int i = 0; i < 13; i++)
                    {
                        // A report shorter than 14 bytes throws here and leaves newPacket
                        // unchanged.
                        data[i] = inRep.Buffer[i + 1]; //we have to skip the report ID!!!
                    }
                    newPacket = new Packet();
                    newPacket.Data = data;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
                // PulseAll runs even after a failed copy, so a waiting reader wakes at once
                // instead of waiting out the timeout. It must be called while _waitLock is held,
                // or Monitor throws SynchronizationLockException.
                Monitor.PulseAll(_waitLock);
            }
        }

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
                // Same arithmetic as the USB link: 64 becomes 8, and remainders are dropped.
                return resp.GetBodyInt(4, true) / 8;
            }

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
            request.SetBodyShort(sessionNumber, 0, true);
            // The checksum goes last, after the session number is in the body.
            request.SetChecksum();

            return WritePacketWithResponse(request, 5, 0, 250);
        }

        //*****************************************************************
        public override Packet QueryDevLog(int packetNumber)
        {
            return null;
        }

        public override bool isCDC()
        {
            return false;
        }

        public override String getDataType()
        {
            // Same string table as UsbCommDevice, but GetLinkType is called with true here.
            switch (GetLinkType(true))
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
    }//class UsbHidCommDevice
}
