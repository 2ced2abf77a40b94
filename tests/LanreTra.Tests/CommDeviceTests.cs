using System;
using System.Collections.Generic;
using System.IO;
using LanreTra;
using LanreTra.UserData;
using USBExpress;
using Xunit;

namespace LanreTra.Tests
{
    /// <summary>
    /// CommDevice's request/reply pairing and queries, through the real UsbCommDevice and the
    /// simulated ESC behind the USB stand-in. The ESC is one shared object, so every test resets
    /// it and the tests that drive it share one collection (no parallel runs).
    /// </summary>
    [Collection("SimulatedEsc")]
    public class CommDeviceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. It would fail
        /// on an empty array if USBEXPRESS_SIMULATED_DEVICES were "0" at that moment.
        /// </summary>
        private readonly UsbDevice _device = UsbDevice.GetDevices()[0];
        private readonly SimulatedEsc _esc;
        private readonly ProbeLink _link;

        public CommDeviceTests()
        {
            _esc = (SimulatedEsc)_device.Stream;
            // Earlier tests may have left the shared ESC silent or holding log sessions, and the
            // expected values below assume a fresh ESC.
            _esc.Reset();
            _link = new ProbeLink(_device);
            _link.Open();
        }

        public void Dispose()
        {
            _link.Close();
        }

        [Fact]
        public void DebugPanelQueries_DecodeTheEscState()
        {
            Assert.Equal("BL12", _link.GetBootloaderVersion());
            Assert.Equal("LT100", _link.GetDragonSLVersion());
            Assert.Equal(0x1A2B3C, _link.GetLoggerCurrentCalibration());
            Assert.Equal(0x1234ABCDu, _link.GetUID());
            Assert.Equal("1:02:05", _link.GetOnTime());
            Assert.Equal("LanreTraV2", _link.getDataType());
        }

        [Fact]
        public void UnlockFID_AddsBitsToTheMask()
        {
            Assert.Equal(0x5u, _link.GetFIDMask());

            _link.UnlockFID(0x12);

            // The unlocked bits are added to the old mask, not put in its place: 0x5 | 0x12 =
            // 0x17.
            Assert.Equal(0x17u, _link.GetFIDMask());
        }

        [Fact]
        public void SilentEsc_GivesNullAfterTheRetriesAndNoValues()
        {
            _esc.Silent = true;

            // Each query shows its own way of reporting that no reply came: null, -1, a
            // CommException and false.
            Assert.Null(_link.WritePacketWithResponse(new Packet(PacketTypes.PC_PING), 2, 0, 250));
            Assert.Equal(-1, _link.GetLoggedDataLength());
            Assert.Throws<CommException>(() => _link.UnlockFID(1));
            Assert.False(_link.IsValid());
        }

        [Fact]
        public void RequiredResponse_SkipsAStaleReplyOfAnotherType()
        {
            // A reply left unread from an earlier request sits before the ping's reply.
            _link.Send(new Packet(PacketTypes.GET_ESC_UID));

            // The GET_ESC_UID reply sent earlier is read first and passed over, so the ping's own
            // reply is the one returned.
            Packet resp = _link.WritePacketWithResponse(new Packet(PacketTypes.PC_PING), 5, 0, 250);

            Assert.Equal(PacketTypes.PC_PING_RESP, resp.PacketType);
        }

        [Fact]
        public void DataLogQueries_ReadTheSessionDirectory()
        {
            _esc.AddLogSession(7, 1000, 4, 0x0005, new[] { new ushort[] { 1, 2 } });
            _esc.AddLogSession(9, 86400, 2, 0x00C1, new[] { new ushort[] { 3, 4 }, new ushort[] { 5, 6 } });

            Assert.Equal(2u, _link.QueryNumDataLogSessions());
            Assert.Equal(8 + 4 + 8 + 8, _link.GetLoggedDataLength());

            // Index 2 gives the second session added (id 9). With two sessions, index 3 gets a
            // NAK, so the directory counts from 1.
            Packet info = _link.QueryLogSessionInfo(2);
            Assert.Equal(9, info.GetBodyShort(0));
            Assert.Equal(86400u, info.GetBodyInt(2));
            Assert.Equal(2, info.GetBodyByte(6));
            Assert.Equal(2, info.GetBodyByte(7));

            Assert.Equal(PacketTypes.NAK, _link.QueryLogSessionInfo(3).PacketType);
        }

        [Fact]
        public void Scan_OpensOneSessionPerLink()
        {
            new AppData(Path.Combine(AppContext.BaseDirectory, "Data"));
            DeviceScanner scanner = new DeviceScanner();

            List<Session> added = scanner.Scan();

            Session session = Assert.Single(added);
            Assert.Equal(_device.DeviceName, session.CommDevice.GetName());
            Assert.Equal(SessionState.idle, session.CurrentState);
            Assert.Same(session, Assert.Single(AppData.Instance.SessionList));
            // The link found before already has its session, so a second scan adds nothing.
            Assert.Empty(scanner.Scan());
        }

        [Fact]
        public void Scan_FindsNoLinkWhileTheStandInHasNoneAttached()
        {
            new AppData(Path.Combine(AppContext.BaseDirectory, "Data"));
            // This is set after the constructor has already taken the device. The finally block
            // clears it so that the next test's GetDevices()[0] finds the device again.
            Environment.SetEnvironmentVariable("USBEXPRESS_SIMULATED_DEVICES", "0");
            try
            {
                Assert.Empty(new DeviceScanner().Scan());
            }
            finally
            {
                Environment.SetEnvironmentVariable("USBEXPRESS_SIMULATED_DEVICES", null);
            }
        }

        /// <summary>
        /// The real USB link, with a way to send a packet without reading its reply.
        /// </summary>
        private class ProbeLink : UsbCommDevice
        {
            public ProbeLink(UsbDevice d) : base(d)
            {
            }

            /// <summary>
            /// Writes without reading the reply, which stays queued on the ESC; the stale-reply
            /// test relies on this.
            /// </summary>
            public void Send(Packet p)
            {
                WritePacket(p);
            }
        }
    }
}
