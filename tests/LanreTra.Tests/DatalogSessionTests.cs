using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanreTra.UserData;
using Xunit;

namespace LanreTra.Tests
{
    /// <summary>
    /// Datalog_Session: device log bytes to sessions, the .csv log file and the shipped sample.
    /// </summary>
    public class DatalogSessionTests
    {
        /// <summary>
        /// One session block: 8-byte header (id, divisor, column count, mask, record count), then
        /// the records' 16-bit big-endian raw values.
        /// </summary>
        private static byte[] Block(int id, int divisor, int mask, int columns, int recordCount, params int[] raws)
        {
            List<byte> b = new List<byte> { (byte)(id >> 8), (byte)id, (byte)divisor, (byte)columns, (byte)(mask >> 8), (byte)mask, (byte)(recordCount >> 8), (byte)recordCount };
            foreach (int r in raws)
            {
                b.Add((byte)(r >> 8));
                b.Add((byte)r);
            }
            return b.ToArray();
        }

        /// <summary>
        /// Every channel, NTC temperature and a calibrated current offset (40x byte 0x3C = 60).
        /// </summary>
        private static List<Datalog_Session> ParseAllChannels()
        {
            // voltage, ripple, current, temp, throttle, pwm, rpm, aux, bec, motor temp.
            // NTC raw 13107 of 65535 under a 40000 ohm pull-up is 10 kohm, i.e. 25 C = 77 F.
            byte[] data = Block(7, 10, 0x7FF, 10, 1, 2220, 50, 300, 13107, 1500, 755, 4000, 1200, 114, 13107);
            return Datalog_Session.ParseMultiSessionData(data, 0x1A2B3C, 0.1, 0.01, 1 / 19.0, Datalog_Session.TemperatureType.NTC, 40000);
        }

        [Fact]
        public void OneSessionAppliesEveryChannelRule()
        {
            Datalog_Session s = ParseAllChannels().Single();
            DataPoint p = s.Points.Single();

            Assert.Equal(7, s.SessionId);
            Assert.Equal(0.05, s.SampleTime, 9);
            Assert.True(s.IsVoltageLogged && s.IsRippleLogged && s.IsCurrentLogged && s.IsTemperatureLogged && s.IsThrottleLogged
                && s.IsPwmLogged && s.IsRpmLogged && s.IsThrottle2Logged && s.IsBECVoltageLogged && s.IsMotorTempLogged);
            Assert.False(s.IsTimingLogged || s.IsAccelerationLogged);
            Assert.Equal(22.2, p.Voltage, 9);
            Assert.Equal(0.5, p.Ripple, 9);
            Assert.Equal(24.0, p.Current, 9);
            Assert.Equal(77.0, p.Temperature, 3);
            Assert.Equal(1.5, p.Throttle, 9);
            Assert.Equal(75.5, p.Pwm, 9);
            Assert.Equal(40000, p.Speed, 9);
            Assert.Equal(1.2, p.Throttle2, 9);
            Assert.Equal(6.0, p.BecVoltage, 9);
            Assert.Equal(77.0, p.MotorTemperature, 3);
        }

        [Fact]
        public void TwoSessionsStopAtErasedMemory()
        {
            // Session 1: voltage and current, uncalibrated (40x byte 255: no offset).
            // Session 2: both temperatures, linear 0.5 C per count. Then erased memory.
            byte[] data = Block(1, 4, 0x05, 2, 2, 1000, 200, 1100, 250)
                .Concat(Block(2, 20, 0x408, 2, 1, 60, 80))
                .Concat(Enumerable.Repeat((byte)0xFF, 16)).ToArray();

            List<Datalog_Session> sessions = Datalog_Session.ParseMultiSessionData(data, 0x1A2BFF, 0.1, 0.01, 1 / 19.0, Datalog_Session.TemperatureType.Linear, 0.5);

            Assert.Equal(2, sessions.Count);
            Assert.Equal(new[] { 20.0, 25.0 }, sessions[0].Points.Select(p => p.Current));
            Assert.Equal(11.0, sessions[0].Points[1].Voltage, 9);
            Assert.False(sessions[0].IsTemperatureLogged);
            Assert.Equal(0.1, sessions[1].SampleTime, 9);
            Assert.Equal(86.0, sessions[1].Points[0].Temperature, 9);
            Assert.Equal(104.0, sessions[1].Points[0].MotorTemperature, 9);
            Assert.True(sessions[1].IsMotorTempLogged && !sessions[1].IsVoltageLogged);
        }

        [Fact]
        public void TruncatedBlockKeepsItsWholeRecords()
        {
            // Three records announced, two and a half present.
            byte[] data = Block(5, 10, 0x05, 2, 3, 1000, 200, 1100, 250, 1200);

            Datalog_Session s = Datalog_Session.ParseMultiSessionData(data, -1, 0.1, 0.01, 1 / 19.0, Datalog_Session.TemperatureType.NTC, 10200).Single();

            Assert.Equal(2, s.Points.Count);
            Assert.Equal(25.0, s.Max.Current, 9);
        }

        [Fact]
        public void CsvFileReadsBackItsHeaderAndSessions()
        {
            List<Datalog_Session> sessions = ParseAllChannels();
            sessions[0].Notes = "first\nsecond, with \\ and ,";
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms);
            Datalog_Session.StoreMultiSessionFile(sw, sessions, "run 1\r\nwindy", "ESC X", 14, 8.5, 2200);
            sw.Flush();
            ms.Position = 0;

            List<Datalog_Session> read = Datalog_Session.ParseMultiSessionFile(new StreamReader(ms), out string notes, out string esc, out int poles, out double gear, out int kv);

            Assert.Equal(("run 1\r\nwindy", "ESC X", 14, 8.5, 2200), (notes, esc, poles, gear, kv));
            Datalog_Session s = read.Single();
            Assert.Equal(sessions[0].Notes, s.Notes);
            Assert.Equal((7, 0.05), (s.SessionId, s.SampleTime));
            Assert.True(s.IsBECVoltageLogged && s.IsRpmLogged && !s.IsTimingLogged);
            DataPoint a = sessions[0].Points[0], b = s.Points.Single();
            Assert.Equal(new[] { a.Voltage, a.Ripple, a.Current, a.Temperature, a.Throttle, a.Pwm, a.Speed, a.Throttle2, a.BecVoltage, a.MotorTemperature },
                new[] { b.Voltage, b.Ripple, b.Current, b.Temperature, b.Throttle, b.Pwm, b.Speed, b.Throttle2, b.BecVoltage, b.MotorTemperature });
        }

        [Fact]
        public void ShippedSampleParses()
        {
            Stream stream = typeof(Datalog_Session).Assembly.GetManifestResourceStream("LanreTra.MyResources.ICESampleDataLog.csv");

            List<Datalog_Session> sessions = Datalog_Session.ParseMultiSessionFile(new StreamReader(stream), out string notes, out string esc, out int poles, out double gear, out int kv);

            Assert.Equal(2, sessions.Count);
            Assert.All(sessions, s => Assert.Equal(20, s.Points.Count));
            Assert.NotEqual("", notes);
            Assert.Equal(("", 4, 1.0, 2200), (esc, poles, gear, kv));
            Assert.True(sessions[1].IsMotorTempLogged && !sessions[0].IsMotorTempLogged);
            Assert.Equal(19.2, sessions[0].VoltageCutoff);
        }
    }
}
