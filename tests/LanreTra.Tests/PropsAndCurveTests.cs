using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanreTra.SettingComponents.DynamicCurveClasses;
using Xunit;

namespace LanreTra.Tests
{
    /// <summary>
    /// Props (the settings-file store and its text form) and ControlPointList (the curve editor's
    /// points and data). No WPF: the curve lists are made without a combo box.
    /// </summary>
    public class PropsAndCurveTests
    {
        [Fact]
        public void Props_WriteThenRead_KeepsEachValueKindInOrder()
        {
            Props p = new Props();
            p.SetProperty("Curve 65534", "LINEAR;0,5;10,5 (*)");
            p.SetProperty("Endpoints - Motor Start", -12);
            p.SetProperty("Delay", 12.0);
            p.SetProperty("Vehicle Setup - Gear Ratio", 2.5);
            p.SetProperty("a=b", "x=y\r\nz\\");

            StringWriter w = new StringWriter();
            p.Write(w);
            Props q = Props.Read(new StringReader(w.ToString()));

            Assert.Contains("a\\=b=x\\=y\\r\\nz\\\\" + Environment.NewLine, w.ToString());
            Assert.Equal(p.GetPropertyNames(), q.GetPropertyNames());
            Assert.Equal("LINEAR;0,5;10,5 (*)", q.GetProperty("Curve 65534"));
            Assert.Equal(-12, q.GetInt("Endpoints - Motor Start"));
            Assert.Equal(12, Int32.Parse(q.GetProperty("Delay")));     // a whole double has no ".0"
            Assert.Equal(12, q.GetInt("Delay"));
            Assert.Equal("2.5", q.GetProperty("Vehicle Setup - Gear Ratio"));
            Assert.Equal("x=y\r\nz\\", q.GetProperty("a=b"));
        }

        [Fact]
        public void Props_MissingKeyAndBadText()
        {
            Props p = new Props();
            p.SetProperty("k", 1);
            p.RemoveProperty("k");

            Assert.Null(p.GetProperty("k"));
            Assert.Throws<KeyNotFoundException>(() => p.GetInt("k"));
            Assert.Empty(p.GetPropertyNames());
            Assert.Throws<FormatException>(() => Props.Read(new StringReader("no separator")));
            Assert.Throws<FormatException>(() => Props.Read(new StringReader("k=bad \\x escape")));
        }

        /// <summary>
        /// 11 one-byte values (x 0..10), max 240, placed points (2,0) and (8,240); the automatic
        /// end points are (0,0) and (10,240).
        /// </summary>
        private static ControlPointList SmallCurve(InterpolationTypes type)
        {
            ControlPointList c = new ControlPointList(11, 240, SettingDataType.Byte);
            c.AddMovePoint(2, 0);
            c.AddMovePoint(8, 240);
            c.SetInterpolation(type);
            return c;
        }

        [Fact]
        public void Curve_InterpolatesEachType()
        {
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 240, 240, 240 }, SmallCurve(InterpolationTypes.NONE).Data);
            ControlPointList linear = SmallCurve(InterpolationTypes.LINEAR);
            Assert.Equal(new[] { 0, 0, 0, 40, 80, 120, 160, 200, 240, 240, 240 }, linear.Data);
            Assert.Equal(linear.Data.Select(v => (byte)v), linear.GetData(true));

            // The natural spline dips below 0 before (2,0) and rises above 240 after (8,240): clamped.
            int[] spline = SmallCurve(InterpolationTypes.SPLINE).Data;
            Assert.Equal(new[] { 0, 0, 0 }, spline.Take(3));
            Assert.Equal(new[] { 240, 240, 240 }, spline.Skip(8));
            Assert.Equal(120, spline[5]);

            // Exponential ease: slow start, 240 * (e^1.5 - 1) / (e^3 - 1) = 43.8 halfway.
            int[] exp = SmallCurve(InterpolationTypes.EXPONENTIAL).Data;
            Assert.Equal(44, exp[5]);
            Assert.True(exp[3] < 40 && exp[7] < 200);
            Assert.Equal(0, exp[2]);
            Assert.Equal(240, exp[8]);
        }

        [Fact]
        public void Curve_EditingPoints()
        {
            ControlPointList c = SmallCurve(InterpolationTypes.LINEAR);
            Assert.Equal(4, c.Count);                                    // with the two automatic end points

            Assert.True(c.AddMovePoint(8, 239));                          // same x: that point, moved
            c.MovePoint(1, 100);                                         // cannot pass its neighbour (2,0)
            Assert.Equal(new[] { (0, 0), (2, 0), (3, 100), (10, 100) }, Enumerable.Range(0, c.Count).Select(i => (c[i].X, c[i].Y)));

            c.RemovePoint(2, 1);
            Assert.Equal(new[] { 100, 100, 100 }, Enumerable.Range(0, c.Count).Select(i => c[i].Y));
            c.Clear();
            Assert.Equal(0, c.Count);
            Assert.All(c.Data, v => Assert.Equal(0, v));
        }

        [Fact]
        public void Curve_MemoryInBothByteOrders()
        {
            ControlPointList c = new ControlPointList(12, 65535, SettingDataType.CygnalShort);
            c.AddMovePoint(1, 0x1234);
            c.AddMovePoint(4, 0xABCD);

            Assert.Equal(new byte[] { 0x12, 0x34 }, c.GetData(true).Take(2));
            Assert.Equal(new byte[] { 0xCD, 0xAB }, c.GetData(false).Skip(10));

            foreach (bool bigEndian in new[] { true, false })
            {
                byte[] memory = new byte[3].Concat(c.GetData(bigEndian)).ToArray();
                ControlPointList read = new ControlPointList(12, 65535, SettingDataType.CygnalShort);
                read.SetFromMemoryArea(memory, 3, 12, bigEndian);

                Assert.Equal(c.Data, read.Data);
                read.SetInterpolation(InterpolationTypes.LINEAR);        // the points found make the same curve
                Assert.Equal(c.Data, read.Data);
            }
        }

        [Fact]
        public void Curve_DataStrRoundTripAndBadText()
        {
            ControlPointList c = SmallCurve(InterpolationTypes.SPLINE);
            Assert.Equal("SPLINE;0,0;2,0;8,240;10,240", c.DataStr);

            ControlPointList d = new ControlPointList(11, 240, SettingDataType.Byte);
            d.DataStr = c.DataStr;
            Assert.Equal(c.Data, d.Data);
            Assert.Equal(c.DataStr, d.DataStr);

            foreach (string bad in new[] { null, "", "CURVY;2,0", "LINEAR;5,10;3,10", "LINEAR;2,x", "LINEAR;2,241", "LINEAR;11,0" })
                Assert.Throws<FormatException>(() => d.DataStr = bad);
            Assert.Equal(c.DataStr, d.DataStr);
        }
    }
}
