using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LanreTra;
using LanreTra.ProductData;
using LanreTra.UserData;
using USBExpress;
using Xunit;

namespace LanreTra.Tests
{
    /// <summary>
    /// The device jobs of Session, run against the simulated ESC with the shipped product data.
    /// The settings-file job is not tested here: its components are WPF UserControls.
    /// </summary>
    [Collection("SimulatedEsc")]
    public class SessionTests
    {
        private readonly SimulatedEsc _esc;
        private readonly CommDevice _link;

        public SessionTests()
        {
            new AppData(Path.Combine(AppContext.BaseDirectory, "Data"));
            UsbDevice device = UsbDevice.GetDevices()[0];
            device.Open();
            _esc = (SimulatedEsc)device.Stream;
            _esc.Reset();
            _link = new UsbCommDevice(device);
        }

        [Fact]
        public void Connect_IdentifiesTheEscAndAnUnknownVersionLeavesNoController()
        {
            Session session = new Session(_link);

            Assert.Equal("LT100", session.CurrentFirmwareVersion.VersionNumber);
            Assert.Same(session.CurrentFirmwareVersion.Controller, session.Controller);
            Assert.Equal(SessionState.idle, session.CurrentState);
            Assert.Equal(session.CurrentFirmwareVersion.Settings.Keys.OrderBy(k => k), session.Settings.Keys.OrderBy(k => k));
            Assert.Equal(session.Controller.Name, session.ToString());

            _esc.FirmwareVersion = "XX999";
            Session unknown = new Session(_link);

            Assert.Null(unknown.CurrentFirmwareVersion);
            Assert.Null(unknown.Controller);
            Assert.Equal(SessionState.noDevice, unknown.CurrentState);
            Assert.Empty(unknown.Settings);
        }

        [Fact]
        public void MemoryArea_WrittenBytesAreOnTheEscAndReadBack_AndASilentEscFailsBoth()
        {
            Session session = new Session(_link);
            byte[] data = Enumerable.Range(0, 21).Select(i => (byte)(i * 7 + 1)).ToArray();

            Assert.True(session.WriteMemoryArea(MemoryArea.ThrottleCurves, data));

            Assert.Equal(data, _esc.ThrottleMemory.Take(21));
            Assert.Equal(0xFF, _esc.ThrottleMemory[21]);
            Assert.Equal(data, session.ReadMemoryArea(MemoryArea.ThrottleCurves, 21));
            Assert.Equal(new byte[] { 0xFF, 0xFF }, session.ReadMemoryArea(MemoryArea.Software, 2));

            _esc.Silent = true;
            Assert.Null(session.ReadMemoryArea(MemoryArea.ProgramSettings, 8));
            Assert.False(session.WriteMemoryArea(MemoryArea.ProgramSettings, data));
        }

        [Fact]
        public void Firmware_SentImageIsTheEscsImageAndItsVersionAfterReset_AndASilentEscFails()
        {
            Session session = new Session(_link);
            FirmwareVersion target = AppData.Instance.FirmwareManager.GetVersion("LT110");

            List<HexRecord> records = session.GetEscFirmware(target);

            Assert.True(session.SendFirmware(records));
            Assert.NotEmpty(records);
            foreach (HexRecord record in records.Where(r => r.Type == 0))
            {
                Assert.Equal(record.Data, _esc.FlashImage.Skip(record.Address).Take(record.Length));
            }
            Assert.Equal("LT110", _esc.FirmwareVersion);
            Assert.Equal(":\x10", session.hex2bin("3A10"));

            _esc.Silent = true;
            Assert.False(session.SendFirmware(records));
        }

        [Fact]
        public void LinkFirmware_TheCatalogueEntryOfTheLinksTypeBecomesTheLinksImage()
        {
            Session session = new Session(_link);
            UsbDeviceFirmware firmware = AppData.Instance.UsbDeviceFirmwareManager.Get(_link.getDataType());

            List<HexRecord> records = firmware.GetFlash(session);

            Assert.True(session.SendLinkFirmware(records));
            foreach (HexRecord record in records.Where(r => r.Type == 0))
            {
                Assert.Equal(record.Data, _esc.LinkImage.Skip(record.Address).Take(record.Length));
            }
        }

        [Fact]
        public void Logs_DownloadedBytesParseIntoTheEscsSessionsAndEraseEmptiesThem_AndASilentEscIsTold()
        {
            _esc.AddLogSession(7, 100, 10, 0x11, new[] { new ushort[] { 100, 1500 }, new ushort[] { 110, 1600 } });
            _esc.AddLogSession(8, 200, 20, 0x10, new[] { new ushort[] { 1700 } });
            Session session = new Session(_link);

            byte[] data = session.QueryLoggedData(_link.GetLoggedDataLength());
            List<Datalog_Session> parsed = Datalog_Session.ParseMultiSessionData(data, _link.GetLoggerCurrentCalibration(), 1, 1, 1, Datalog_Session.TemperatureType.NTC, 10200);

            Assert.Equal(new[] { 7, 8 }, parsed.Select(s => s.SessionId));
            Assert.Equal(2, parsed[0].Points.Count);

            Datalog_Session.Datalog_Session_Header second = new Datalog_Session.Datalog_Session_Header(2, 8, 200, 20, 1);
            second.IsChecked = true;
            List<Datalog_Session> chosen = session.QueryLoggedData(new List<Datalog_Session.Datalog_Session_Header> { new Datalog_Session.Datalog_Session_Header(1, 7, 100, 10, 2), second }, 1, 1, 1, Datalog_Session.TemperatureType.NTC, 10200);
            Assert.Equal(8, Assert.Single(chosen).SessionId);

            Assert.Empty(session.QueryLoggedData(0));
            session.EraseLoggedData();
            Assert.Equal(0, _link.GetLoggedDataLength());

            _esc.Silent = true;
            Assert.Null(session.QueryLoggedData(8));
            Assert.Throws<CommException>(() => session.EraseLoggedData());
        }
    }
}
