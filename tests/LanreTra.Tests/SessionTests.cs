using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using LanreTra;
using LanreTra.ProductData;
using LanreTra.SettingComponents;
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

        [Fact]
        public void RecordedLog_AFreshEscsTwoSessionsReadAsPlausibleUnitsThroughBothLogPanelsFactors()
        {
            // A device as the program first finds it; the shared one is reset by the other tests.
            UsbDevice fresh = (UsbDevice)Activator.CreateInstance(typeof(UsbDevice), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { "SIM-ESC-1" }, null);
            UsbCommDevice link = new UsbCommDevice(fresh);
            link.Open();
            Session session = new Session(link);
            Func<SettingComponentType, string, double> option = (type, name) => session.CurrentFirmwareVersion.Settings.Values
                .Single(s => s.ComponentType == type).Options.Single(o => o.Title.GetEnText() == name).Value;
            SettingComponentType v1 = SettingComponentType.LoggingDataOpperations;
            SettingComponentType v2 = SettingComponentType.LoggingDataOpperationsV2;

            // The first log panel reads all log memory and divides every factor by 10000.
            List<Datalog_Session> whole = Datalog_Session.ParseMultiSessionData(session.QueryLoggedData(link.GetLoggedDataLength()), link.GetLoggerCurrentCalibration(),
                option(v1, "CURRENT_FACTOR") / 10000, option(v1, "VOLTAGE_FACTOR") / 10000, option(v1, "BEC_VOLTAGE_FACTOR") / 10000, Datalog_Session.TemperatureType.NTC, 10200);
            // The V2 panel lists the sessions and takes CURRENT_FACTOR as it stands.
            List<Datalog_Session.Datalog_Session_Header> headers = new List<Datalog_Session.Datalog_Session_Header>();
            for (int i = 1; i <= link.QueryNumDataLogSessions(); i++)
            {
                Packet info = link.QueryLogSessionInfo(i);
                headers.Add(new Datalog_Session.Datalog_Session_Header(i, info.GetBodyShort(0, true), info.GetBodyInt(2, true), info.GetBodyByte(6), info.GetBodyByte(7)) { IsChecked = true });
            }
            List<Datalog_Session> chosen = session.QueryLoggedData(headers, option(v2, "CURRENT_FACTOR"), option(v2, "VOLTAGE_FACTOR") / 10000,
                option(v2, "BEC_VOLTAGE_FACTOR") / 10000, Datalog_Session.TemperatureType.NTC, 10200);

            Assert.Equal(new[] { 1, 2 }, whole.Select(s => s.SessionId));
            Assert.Equal(new[] { 0.1, 0.2 }, whole.Select(s => s.SampleTime));
            foreach (Datalog_Session log in whole)
            {
                Assert.All(log.Points, p => Assert.InRange(p.Voltage, 14.0, 17.0));
                Assert.All(log.Points, p => Assert.InRange(p.Current, 1.0, 100.0));
                Assert.True(log.Points.First().Voltage > log.Points.Last().Voltage && log.Points.First().Current < log.Points.Last().Current);
            }
            Assert.All(whole[1].Points, p => Assert.InRange(p.BecVoltage, 4.8, 5.2));
            Assert.All(whole[1].Points, p => Assert.InRange(p.Throttle, 1.0, 2.0));
            Assert.Equal(whole.SelectMany(s => s.Points).Select(p => (p.Voltage, p.Current, p.BecVoltage)), chosen.SelectMany(s => s.Points).Select(p => (p.Voltage, p.Current, p.BecVoltage)));
        }
    }
}
