using System;
using System.Text;
using System.Threading;

namespace LanreTra
{
    //*******************************************************

    /// <summary>
    /// A link between the PC and an ESC (USB bulk, HID or CDC serial). Subclasses move single
    /// packets; this class pairs a request with its reply and decodes the queries that the debug
    /// panel and the data-log panels use. The UI thread and worker threads share one link, so a
    /// request and its reply are one locked step.
    /// </summary>
    public abstract class CommDevice
    {
        /// <summary>
        /// The link's hardware generation. The value is the code that the link reports in byte 0
        /// of its version reply.
        /// </summary>
        public enum CommDeviceType
        {
            UNKNOWN = 0,
            LANRETRA_V1 = 1,
            LANRETRA_V2 = 2,
            LANRETRA_V5 = 5,
            LANRETRA_V6 = 6,
            FIELD_LINK_AIR = 7,
            FIELD_LINK_CAR = 8,
            FIELD_LINK_BOAT = 9,
            MAMBA_MAX = 10,
            CDC_Link_V1 = 11
        }

        /// <summary>
        /// Held for a whole request and its reply, and for the validity probe, so that two threads
        /// never interleave their packets on the link.
        /// </summary>
        private readonly object _requestLock = new object();

        /// <summary>
        /// When the link last returned a packet. Tick zero means it has not answered yet.
        /// </summary>
        public DateTime LastActivity { get; protected set; }

        /// <summary>
        /// Sends one packet. Transport errors are thrown as CommException.
        /// </summary>
        protected abstract void WritePacket(Packet p);

        /// <summary>
        /// Reads one packet. A timed-out read either throws CommException or returns null,
        /// depending on the link.
        /// </summary>
        protected abstract Packet ReadPacket();

        /// <summary>
        /// Reads one packet from a serial port; only the CDC link supports it.
        /// </summary>
        protected abstract Packet ReadPacket(System.IO.Ports.SerialPort COMPORT);

        /// <summary>
        /// Pushes out anything the link still holds for sending.
        /// </summary>
        public abstract void Flush();

        /// <summary>
        /// Releases the link.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Opens the link; packets can be sent afterwards.
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// The name that tells this link apart from the other attached links.
        /// </summary>
        public abstract string GetName();

        /// <summary>
        /// Probes the link once; true when it answered.
        /// </summary>
        protected abstract bool AbsIsValid();

        /// <summary>
        /// Drops bytes received but not read yet.
        /// </summary>
        public abstract void ClearBuffer();

        /// <summary>
        /// The number of sessions in the ESC's data log, 0 when there is no reply.
        /// </summary>
        public abstract uint QueryNumDataLogSessions();

        /// <summary>
        /// The information reply for a 1-based session number, or null.
        /// </summary>
        public abstract Packet QueryLogSessionInfo(int sessionNumber);

        /// <summary>
        /// The device log reply of one log type, or null where the link does not carry it.
        /// </summary>
        public abstract Packet QueryDevLog(int packetNumber);

        /// <summary>
        /// True for the CDC (serial) link.
        /// </summary>
        public abstract bool isCDC();

        /// <summary>
        /// The link type as the catalogue's "dt" string, "" when unknown.
        /// </summary>
        public abstract string getDataType();

        //**************************************************************
        /// <summary>
        /// Probes the link, waiting for any request in progress to finish first.
        /// </summary>
        public bool IsValid()
        {
            lock (_requestLock)
            {
                return AbsIsValid();
            }

        }//IsValid

        //**************************************************************
        /// <summary>
        /// Asks the link for its type: USB_REQ_MAP_VERSION on a HID link, USB_REQ_VERSION
        /// otherwise. Byte 0 of the reply is the type code; no reply, or a reply of another type,
        /// gives UNKNOWN.
        /// </summary>
        public CommDeviceType GetLinkType(bool hid)
        {
            PacketTypes type = hid ? PacketTypes.USB_REQ_MAP_VERSION : PacketTypes.USB_REQ_VERSION;
            Packet resp = QueryReply(new Packet(type), type);

            if (resp == null)
            {
                return CommDeviceType.UNKNOWN;
            }
            return (CommDeviceType)resp.GetBodyByte(0);

        }//GetLinkType

        //**************************************************************
        /// <summary>
        /// Sends p and returns its reply. Up to <paramref name="retries"/> tries (at least one):
        /// each writes p, then reads. When p has a required response type, packets of other types
        /// are dropped and reading goes on for up to <paramref name="timeout"/> ms; otherwise the
        /// first full packet is the reply. A timed-out or short read (CommException or null) ends
        /// the try. <paramref name="delay"/> ms are slept before each read. Returns null after the
        /// last try fails.
        /// </summary>
        public Packet WritePacketWithResponse(Packet p, int retries, int delay, int timeout)
        {
            lock (_requestLock)
            {
                for (int attempt = 0; attempt < Math.Max(retries, 1); attempt++)
                {
                    try
                    {
                        // Bytes left over from an earlier timed-out exchange must not be taken
                        // for this reply.
                        ClearBuffer();
                        WritePacket(p);

                        DateTime deadline = DateTime.Now.AddMilliseconds(timeout);
                        do
                        {
                            if (delay > 0)
                            {
                                Thread.Sleep(delay);
                            }

                            Packet resp = ReadPacket();
                            if (resp == null)
                            {
                                break;
                            }
                            if (!p.HasRequiredResponse() || resp.PacketType == p.GetRequiredResponse())
                            {
                                return resp;
                            }
                        } while (DateTime.Now < deadline);
                    }
                    catch (CommException)
                    {
                        // A failed write or read counts as a failed try.
                    }
                }
            }

            return null;

        }//WritePacketWithResponse

        //**************************************************************
        /// <summary>
        /// The ESC's unique ID (GET_ESC_UID), 0 when there is no reply.
        /// </summary>
        public uint GetUID()
        {
            Packet resp = QueryReply(new Packet(PacketTypes.GET_ESC_UID), PacketTypes.GET_ESC_UID_RESP);

            return resp == null ? 0 : resp.GetBodyInt(0);

        }//GetUID

        //**************************************************************
        /// <summary>
        /// The ESC bootloader's version text (REQ_BOOTLOADER_VER), null when there is no reply.
        /// </summary>
        public string GetBootloaderVersion()
        {
            return BodyText(QueryReply(new Packet(PacketTypes.REQ_BOOTLOADER_VER), PacketTypes.REQ_BOOTLOADER_VER));

        }//GetBootloaderVersion

        //**************************************************************
        /// <summary>
        /// The ESC firmware's version text (REQ_DRAGONSL_VER), null when there is no reply.
        /// </summary>
        public string GetDragonSLVersion()
        {
            return BodyText(QueryReply(new Packet(PacketTypes.REQ_DRAGONSL_VER), PacketTypes.REQ_DRAGONSL_VER));

        }//GetDragonSLVersion

        //**************************************************************
        /// <summary>
        /// The logger's current calibration (REQ_LOGGER_CURRENT_CAL): bits 0-7 the 40x value, 8-15
        /// the 15x value, 16-23 the temperature. -1 when there is no reply.
        /// </summary>
        public int GetLoggerCurrentCalibration()
        {
            Packet resp = QueryReply(new Packet(PacketTypes.REQ_LOGGER_CURRENT_CAL), PacketTypes.REQ_LOGGER_CURRENT_CAL);

            return resp == null ? -1 : (int)resp.GetBodyInt(0);

        }//GetLoggerCurrentCalibration

        //**************************************************************
        /// <summary>
        /// The bytes of log memory in use (REQ_LOGGER_DATA_LENGTH), -1 when there is no reply.
        /// </summary>
        public int GetLoggedDataLength()
        {
            Packet resp = QueryReply(new Packet(PacketTypes.REQ_LOGGER_DATA_LENGTH), PacketTypes.REQ_LOGGER_DATA_LENGTH);

            return resp == null ? -1 : (int)resp.GetBodyInt(0);

        }//GetLoggedDataLength

        //**************************************************************
        /// <summary>
        /// The ESC's unlocked feature bits (GET_ESC_FID), 0 when there is no reply.
        /// </summary>
        public uint GetFIDMask()
        {
            Packet resp = QueryReply(new Packet(PacketTypes.GET_ESC_FID), PacketTypes.GET_ESC_FIDS_RESP);

            return resp == null ? 0 : resp.GetBodyInt(0);

        }//GetFIDMask

        //**************************************************************
        /// <summary>
        /// Unlocks the feature bits of fid (UNLOCK_ESC_FID); the ESC adds them to its mask. Throws
        /// CommException when the ESC does not acknowledge.
        /// </summary>
        public void UnlockFID(uint fid)
        {
            Packet request = new Packet(PacketTypes.UNLOCK_ESC_FID);
            request.SetBodyInt((int)fid, 0);
            // The checksum must cover the body, so it is set last.
            request.SetChecksum();

            if (QueryReply(request, PacketTypes.ACK) == null)
            {
                throw new CommException("FID unlock not acknowledged");
            }

        }//UnlockFID

        //**************************************************************
        /// <summary>
        /// The ESC's total on-time (READ_ON_TIME) as "h:mm:ss", null when there is no reply.
        /// </summary>
        public string GetOnTime()
        {
            Packet resp = QueryReply(new Packet(PacketTypes.READ_ON_TIME), PacketTypes.READ_ON_TIME);
            if (resp == null)
            {
                return null;
            }

            uint seconds = resp.GetBodyInt(0);
            return $"{seconds / 3600}:{seconds / 60 % 60:00}:{seconds % 60:00}";

        }//GetOnTime

        //**************************************************************
        /// <summary>
        /// Sends request as every query here does (5 tries, 250 ms) and returns the reply only when
        /// it has replyType; a NAK or any other packet counts as no reply.
        /// </summary>
        private Packet QueryReply(Packet request, PacketTypes replyType)
        {
            Packet resp = WritePacketWithResponse(request, 5, 0, 250);

            if (resp == null || resp.PacketType != replyType)
            {
                return null;
            }
            return resp;

        }//QueryReply

        //**************************************************************
        /// <summary>
        /// The reply body as ASCII with the 0x00 and 0xFF padding trimmed; null for no reply.
        /// </summary>
        private static string BodyText(Packet resp)
        {
            if (resp == null)
            {
                return null;
            }
            byte[] body = resp.Body;
            int start = 0;
            int end = body.Length;
            while (start < end && (body[start] == 0x00 || body[start] == 0xFF))
            {
                start++;
            }
            while (end > start && (body[end - 1] == 0x00 || body[end - 1] == 0xFF))
            {
                end--;
            }
            return Encoding.ASCII.GetString(body, start, end - start);

        }//BodyText

    }//class CommDevice
}
