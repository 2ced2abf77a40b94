/*
 * Turns a logged session into a list of plottable channels, and owns each channel's plot, axis
 * range and summary labels. GetDataSetsFromSession walks every sample once, converting to the
 * units chosen in the graph settings and accumulating capacity. It then smooths each logged
 * channel and builds one DataSet per channel with a consecutive index. Each constructor multiplies
 * its data in place by a scale factor, adds a signal on the parent's axis at index + 2 and picks a
 * rounded range. Only after that does it build its DataSetPanel, whose labels read the data back
 * through properties that divide the scale out again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ScottPlot.Plottable;
using System.Drawing;
using LanreTra.UserData;

namespace LanreTra
{
    public class DataSet
    {
        /// <summary>
        /// Builds the data sets in a fixed order: voltage, ripple, current, power, controller
        /// temperature, motor RPM, output RPM, throttle, power out, capacity, aux throttle, BEC
        /// voltage, motor temperature, timing, acceleration. Each is added only if its channel is
        /// logged, and power and capacity need both voltage and current. dataSetIndex grows only
        /// when a set is added, so indexes run from zero without gaps. Invalid pole counts and
        /// smoothing settings are corrected on the parent and settings objects themselves.
        /// </summary>
        public static List<DataSet> GetDataSetsFromSession(Datalog_Session session, GraphViewerWindow parent)
        {
            List<DataSet> ret = new List<DataSet>();

            // With zero points every array is empty, and any DataSet built from one would throw in
            // its constructor, since Enumerable.Max on an empty sequence throws
            // InvalidOperationException.
            int totalPoints = session.Points.Count;

            double[] ThrottleData = new double[totalPoints];
            double[] PwmData = new double[totalPoints];
            double[] VoltageData = new double[totalPoints];
            double[] RippleData = new double[totalPoints];
            double[] CurrentData = new double[totalPoints];
            double[] PowerData = new double[totalPoints];
            // Running total in the chosen capacity unit, carried across samples so that CapData
            // becomes a cumulative curve rather than per-sample amounts.
            double mahTotal = 0;
            double[] CapData = new double[totalPoints];
            double[] TempData = new double[totalPoints];
            double[] RoTData = new double[totalPoints];
            double[] RpmData = new double[totalPoints];
            double[] Throttle2Data = new double[totalPoints];
            double[] BECVoltageData = new double[totalPoints];
            double[] MotorTempData = new double[totalPoints];
            double[] TimingData = new double[totalPoints];
            double[] AccelData = new double[totalPoints];

            // RPM divides Speed by NumPoles / 2, so the pole count must be a positive even number;
            // 14 poles gives 7 pole pairs. Any other value is reset to 2 on the parent, so the
            // correction persists for later calls.
            if (parent.NumPoles <= 0 || parent.NumPoles % 2 == 1)
            {
                parent.NumPoles = 2;
            }

            string powerUnit;
            // Only the suffix text is chosen here; the numeric conversion happens per sample in
            // the loop below, and the two switches must stay in step.
            switch (AppData.Instance.GraphSettings.Power)
            {
                case GraphPower.watts: powerUnit = "W"; break;
                case GraphPower.kilowatts: powerUnit = "kW"; break;
                case GraphPower.horsepower: powerUnit = "HP"; break;
                default: powerUnit = ""; break;
            }

            string tempUnit;
            // Raw temperatures are treated as Fahrenheit: the default case below passes them
            // through unchanged and labels them °F.
            switch (AppData.Instance.GraphSettings.Temperature)
            {
                case GraphTemperature.celsius: tempUnit = "°C"; break;
                case GraphTemperature.kelvin: tempUnit = "°K"; break;
                case GraphTemperature.rankine: tempUnit = "°R"; break;
                default: tempUnit = "°F"; break;
            }

            string capUnit;
            int capDecimals;
            // capDecimals sets how many decimals the capacity labels show; larger units get more
            // decimals so small totals stay readable.
            switch (AppData.Instance.GraphSettings.Capacity)
            {
                case GraphCapacity.ampHours: capUnit = "aH"; capDecimals = 2; break;
                case GraphCapacity.milliampHours: capUnit = "maH"; capDecimals = 1; break;
                case GraphCapacity.wattHours: capUnit = "wH"; capDecimals = 3; break;
                default: capUnit = ""; capDecimals = 1; break;
            }

            for (int i = 0; i < session.Points.Count; i++)
            {
                ThrottleData[i] = session.Points[i].Throttle;
                PwmData[i] = session.Points[i].Pwm;
                VoltageData[i] = session.Points[i].Voltage;
                RippleData[i] = session.Points[i].Ripple;
                CurrentData[i] = session.Points[i].Current;
                // Power is first computed in watts, and watts keeps that value so the watt-hour
                // capacity below does not depend on the chosen power display unit.
                PowerData[i] = CurrentData[i] * session.Points[i].Voltage;
                double watts = PowerData[i];
                switch (AppData.Instance.GraphSettings.Power)
                {
                    case GraphPower.kilowatts:
                        PowerData[i] = PowerData[i] / 1000.0;
                        break;
                    case GraphPower.horsepower:
                        // 745.7 W per mechanical horsepower, so 1491.4 W plots as 2 HP.
                        PowerData[i] = PowerData[i] / 745.7;
                        break;
                    default: break;
                }
                // Each sample adds value × SampleTime / 3600, integrating over time. For example,
                // 36 A with a SampleTime of 0.5 adds 36 × 0.5 × 1000 / 3600 = 5 in the
                // milliamp-hour case.
                switch (AppData.Instance.GraphSettings.Capacity)
                {
                    case GraphCapacity.ampHours:
                        mahTotal += CurrentData[i] * session.SampleTime / 3600;
                        break;
                    case GraphCapacity.milliampHours:
                        mahTotal += CurrentData[i] * session.SampleTime * 1000 / 3600;
                        break;
                    case GraphCapacity.wattHours:
                        mahTotal += watts * session.SampleTime / 3600;
                        break;
                    default: break;
                }
                // Stored after every sample, so CapData[i] is the total consumed up to and
                // including sample i.
                CapData[i] = mahTotal;

                // Converts from Fahrenheit: Celsius is (F - 32) / 1.8, so 212 gives 100, and
                // Rankine is F + 459.67. MotorTempData below repeats the same conversions.
                switch (AppData.Instance.GraphSettings.Temperature)
                {
                    case GraphTemperature.celsius: TempData[i] = (session.Points[i].Temperature - 32) / 1.8; break;
                    case GraphTemperature.kelvin: TempData[i] = ((session.Points[i].Temperature - 32) / 1.8) + 273; break;
                    case GraphTemperature.rankine: TempData[i] = session.Points[i].Temperature + 459.67; break;
                    default: TempData[i] = session.Points[i].Temperature; break;
                }

                // Output RPM is computed only for a positive ratio other than 1; otherwise RoTData
                // stays all zeros and never becomes a data set. For example, Speed 42000 with 14
                // poles and ratio 3 gives 42000 / 3 / 7 = 2000, while RpmData gets 6000.
                if (parent.GearRatio > 0 && parent.GearRatio != 1)
                {
                    RoTData[i] = (session.Points[i].Speed / parent.GearRatio) / (parent.NumPoles / 2);
                }
                RpmData[i] = session.Points[i].Speed / (parent.NumPoles / 2);

                Throttle2Data[i] = session.Points[i].Throttle2;
                BECVoltageData[i] = session.Points[i].BecVoltage;

                switch (AppData.Instance.GraphSettings.Temperature)
                {
                    case GraphTemperature.celsius: MotorTempData[i] = (session.Points[i].MotorTemperature - 32) / 1.8; break;
                    case GraphTemperature.kelvin: MotorTempData[i] = ((session.Points[i].MotorTemperature - 32) / 1.8) + 273; break;
                    case GraphTemperature.rankine: MotorTempData[i] = session.Points[i].MotorTemperature + 459.67; break;
                    default: MotorTempData[i] = session.Points[i].MotorTemperature; break;
                }

                TimingData[i] = session.Points[i].MotorTiming;
                AccelData[i] = session.Points[i].Acceleration;
            }

            // The smoothing setting's numeric value is used directly as the window size. Only odd
            // sizes give a centred window, so an even value resets the stored setting to disabled
            // and falls back to a window of 1, which leaves the data unsmoothed.
            int windowSize = (int)AppData.Instance.GraphSettings.Smoothing;
            if (windowSize % 2 != 1)
            {
                AppData.Instance.GraphSettings.Smoothing = GraphSmoothing.disabled;
                windowSize = 1;
            }

            int dataSetIndex = 0;

            if (session.IsVoltageLogged)
            {
                double[] data = SmoothData(VoltageData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("BatteryVoltage"), data, "V", 2, AppData.Instance.GraphSettings.VoltageColor));
            }

            if (session.IsRippleLogged)
            {
                double[] data = SmoothData(RippleData, windowSize);
                // Ripple gets a fixed scale of 10, as acceleration does below, and any scale other
                // than 1 bypasses the constructor's autoscale to 50.
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("BatteryRipple"), data, "V", 2, AppData.Instance.GraphSettings.RippleColor, 10));
            }

            if (session.IsCurrentLogged)
            {
                double[] data = SmoothData(CurrentData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("BatteryCurrent"), data, "A", 1, AppData.Instance.GraphSettings.CurrentColor));
            }

            if (session.IsVoltageLogged && session.IsCurrentLogged)
            {
                double[] data = SmoothData(PowerData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("Power"), data, powerUnit, 2, AppData.Instance.GraphSettings.PowerColor));
            }

            if (session.IsTemperatureLogged)
            {
                // Temperature uses a wider window: windowSize + 4 stays odd, so 1 becomes 5 and 3
                // becomes 7. Temperatures are therefore smoothed even when smoothing is disabled.
                double[] data = SmoothData(TempData, windowSize + 4);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("ControllerTemperature"), data, tempUnit, 1, AppData.Instance.GraphSettings.TempColor));
            }

            if (session.IsRpmLogged)
            {
                // RPM uses three times the window, which is still odd: 1 gives 3 and 5 gives 15,
                // so RPM is also smoothed when smoothing is disabled.
                double[] rpmData = SmoothData(RpmData, windowSize * 3);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("MotorRPM"), rpmData, " RPM", 0, AppData.Instance.GraphSettings.SpeedColor));

                if (parent.GearRatio > 0 && parent.GearRatio != 1)
                {
                    double[] roatData = SmoothData(RoTData, windowSize * 3);
                    ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("OutputRPM"), roatData, " RPM", 0, AppData.Instance.GraphSettings.SpeedColor));
                }
            }

            if (session.IsThrottleLogged)
            {
                // Throttle is passed raw and unsmoothed with scale 1000. The constructor's
                // Throttle range rule then clamps the axis to 0.75–2.25 in the original ms.
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("Throttle"), ThrottleData, "ms", 3, AppData.Instance.GraphSettings.ThrottleColor, 1000));
            }

            if (session.IsPwmLogged)
            {
                double[] data = SmoothData(PwmData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("PowerOut"), data, "%", 1, AppData.Instance.GraphSettings.PowerOutColor));
            }

            if (session.IsVoltageLogged && session.IsCurrentLogged)
            {
                double[] data = SmoothData(CapData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("Capacity"), data, capUnit, capDecimals, AppData.Instance.GraphSettings.CapacityColor));
            }

            if (session.IsThrottle2Logged)
            {
                // Aux throttle is unsmoothed but keeps the default scale, so unlike Throttle it
                // can be autoscaled by 50.
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("AUXModeLabel"), Throttle2Data, "ms", 3, AppData.Instance.GraphSettings.AuxColor));
            }

            if (session.IsBECVoltageLogged)
            {
                double[] data = SmoothData(BECVoltageData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("BECVoltage"), data, "V", 2, AppData.Instance.GraphSettings.BecVoltageColor));
            }

            if (session.IsMotorTempLogged)
            {
                double[] data = SmoothData(MotorTempData, windowSize + 4);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("MotorTemperature"), data, tempUnit, 1, AppData.Instance.GraphSettings.MotorTempColor));
            }

            if (session.IsTimingLogged)
            {
                double[] data = SmoothData(TimingData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("MotorTiming"), data, " Deg", 1, AppData.Instance.GraphSettings.TimingColor));
            }

            if (session.IsAccelerationLogged)
            {
                double[] data = SmoothData(AccelData, windowSize);
                ret.Add(new DataSet(parent, dataSetIndex++, AppData.Instance.MultiLang.GetEntryByID("Acceleration"), data, "g", 1, AppData.Instance.GraphSettings.AccelerationColor, 10));
            }

            return ret;
        }

        private static double[] SmoothData(double[] data, int windowSize)
        {
            // Returns the same array instance when not smoothing, so the DataSet constructor's
            // in-place scaling then rewrites the caller's local array; a smoothed result is a new
            // array.
            if (windowSize <= 1)
            {
                return data;
            }
            else
            {
                return RollingAverage(data, windowSize);
            }
        }

        /// <summary>
        /// Centred moving average: each output is the mean of the inputs within halfWindow on
        /// either side, with the window cut short at the ends rather than padded. For example,
        /// window 5 over [2, 4, 6, 8, 10] gives halfWindow 2; index 0 averages 2, 4, 6 = 4, and
        /// index 2 averages all five = 6. An even windowSize rounds halfWindow down, and an empty
        /// array yields an empty result.
        /// </summary>
        public static double[] RollingAverage(double[] data, int windowSize)
        {
            int halfWindow = (windowSize - 1) / 2;
            double[] rollingAverage = new double[data.Length];

            for (int i = 0; i < data.Length; i++)
            {
                double sum = 0, num = 0;

                for (int j = i - halfWindow; j <= i + halfWindow; j++)
                {
                    if (j >= 0 && j < data.Length)
                    {
                        sum += data[j];
                        num += 1;
                    }
                }

                // num is at least 1 because j = i is always in range, so this never divides by
                // zero.
                rollingAverage[i] = sum / num;
            }

            return rollingAverage;
        }


        public SignalPlot Plot
        {
            get { return this._plot; }
        }

        public DataSetPanel Panel
        {
            get { return this._panel; }
        }

        public GraphViewerWindow Parent
        {
            get { return this._parent; }
        }

        public int Index
        {
            get { return this._index; }
        }

        /// <summary>
        /// The localised name followed by the unit in parentheses; a null or empty unit adds
        /// nothing, and units such as " RPM" keep their leading space inside the parentheses.
        /// </summary>
        public string Name
        {
            get { return (this._nameEntry.GetText()) + (_unit != null && _unit.Length > 0 ? "(" + this._unit + ")" : ""); }
        }

        public string RawName
        {
            get { return this._nameEntry.GetEnText(); }
        }

        /// <summary>
        /// The constructor uses this ID, not the displayed text, to pick the special range rules.
        /// </summary>
        public string NameID
        {
            get { return this._nameEntry.Id; }
        }

        public string Unit
        {
            get { return this._unit; }
        }

        public double[] Data
        {
            get { return this._data; }
        }

        /// <summary>
        /// Converts a plotted, scaled axis value back to original units, so 625 on a scale-50 axis
        /// reads 12.5.
        /// </summary>
        public string AxisLabel(double y)
        {
            return (y / this._scale).ToString();
        }

        /// <summary>
        /// Data must be non-empty, because Max and Min throw on an empty array. It is scaled in
        /// place and plotted directly, so the caller's array ends up holding scaled values. The
        /// index decides the parent's axis colour, range and visibility slot.
        /// </summary>
        public DataSet(GraphViewerWindow parent, int index, MultiLangEntry name, double[] data, string unit, int dec, Color graphColor, int scale = 1)
        {
            // set variables
            _parent = parent;
            _index = index;
            _nameEntry = name;
            _data = data;
            _unit = unit;
            _decimals = dec;
            _shown = true;
            _graphColor = graphColor;
            _scale = scale;

            // autoscale values
            if (_scale == 1 && (this._data.Max() - this._data.Min() < 5))
            {
                // Only unscaled data whose whole range is under 5 is magnified 50 times; a 0–3
                // swing becomes 0–150 on its axis. All the range rules below then act on these
                // scaled values.
                _scale = 50;
            }

            // scale all the data values
            for (int i = 0; i < _data.Length; i++)
            {
                // Every label divides by _scale again to recover original units, while Min, Max
                // and Average return scaled values.
                _data[i] = _data[i] * _scale;
            }

            // create a ScottPlot for this data
            this._plot = _parent.plotGraph.Plot.AddSignal(this._data, dataSampleRate: 1, color: graphColor);
            this._plot.LineWidth = AppData.Instance.GraphSettings.LineWeight;
            this._plot.MarkerSize = (float)(2 * this._plot.LineWidth);
            // Each data set draws against its own Y axis, two above its index, while the parent's
            // SetAxisColor, SetAxisRange and ShowAxis calls take the plain index.
            this._plot.YAxisIndex = index + 2;
            this._plot.Label = this._nameEntry.GetText();
            this._plot.UseParallel = true;
            this._parent.SetAxisColor(index, graphColor);

            // These are scaled values, so constants multiplied by _scale below are expressed in
            // original units.
            double min = this._data.Min();
            double max = this._data.Max();

            // round the graph range to make it look more clean
            if (this.NameID.Equals("BatteryRipple") || this.NameID.Equals("BatteryVoltage"))
            {
                // Voltage and ripple axes start at zero with 5% headroom; an all-zero series gets
                // a top of one original unit, that is _scale.
                min = 0;
                if (max == 0)
                {
                    max = _scale;
                }
                else
                {
                    max *= 1.05;
                }
            }
            else if (this.NameID.Equals("PowerOut"))
            {
                min = 0;
                // Power out is a percentage, so its axis is fixed from 0 to just over 100 original
                // units.
                max = 100.2 * _scale;
            }
            else if (this.NameID.Equals("Throttle"))
            {
                // Pads by 5% and then clamps to 0.75–2.25 original units. With scale 1000 and
                // readings from 1000 to 2000, the range is 950 to 2100.
                min *= 0.95;
                max *= 1.05;

                min = Math.Max(0.75 * _scale, min);
                max = Math.Min(2.25 * _scale, max);
            }
            else if (max == min)
            {
                // A flat line starts at zero. Its top is 10 for all zeros, the value plus 5% when
                // above 5, and 5 otherwise, so constant 3 gives 0–5 and constant 20 gives 0–21.
                min = 0;

                if (max == 0)
                {
                    max = 10;
                }
                else if (max > 5)
                {
                    max *= 1.05;
                }
                else
                {
                    max = 5;
                }
            }
            else if (max - min < 10)
            {
                // Narrow ranges are widened to about 10 units around their midpoint. If centring
                // would dip below zero for positive data, the axis starts at zero instead (1 to 6
                // gives 0 to 6.3). A range from zero with a top under 5 ends at 7, and otherwise
                // 12 to 18 gives 10 to 20.
                double avg = (max + min) / 2;
                if (min > 0 && avg - 5 < 0)
                {
                    min = 0;
                    max *= 1.05;
                }
                else if (min == 0 && max < 5)
                {
                    max = 7;
                }
                else
                {
                    min = avg - 5;
                    max = avg + 5;
                }
            }
            else
            {
                // Wide ranges are padded outward by 5% of each bound's magnitude, which also works
                // for negatives: -40 to 100 becomes -42 to 105.
                min = min - (Math.Abs(min) * 0.05);
                max = max + (Math.Abs(max) * 0.05);
            }

            // A bottom at or just above zero is pushed to -0.2, so a line at zero is drawn
            // slightly above the axis floor instead of on it.
            if (min >= 0 && min < 0.2)
            {
                min = -0.2;
            }

            this._boundMin = min;
            this._boundMax = max;

            this._parent.SetAxisRange(index, min, max);

            // The panel is created last because its constructor reads MinLabel, MaxLabel and
            // AverageLabel, which need the scaled data and _scale. The Visible setter also relies
            // on _panel existing.
            this._panel = new DataSetPanel(parent, this);
            this._parent.ShowAxis(this._index, true);
        }

        public int Scale
        {
            get { return this._scale; }
        }

        public double Min
        {
            // Returned in scaled units, unlike MinLabel, and rounded to the display decimals.
            get { return Math.Round(this._data.Min(), this._decimals); }
        }

        public String MinLabel
        {
            get
            {
                // Formats the original-unit value as a thousands-separated integer part, then the
                // rounded fraction with its leading zero stripped, then the unit; 1234.56 with 2
                // decimals and unit V gives "1,234" + ".56" + "V". The sign check covers values
                // between -1 and 0, where (int)v is 0 and the sign would be lost: -0.5 builds
                // "0.5V" and becomes "-0.5V".
                double v = this._data.Min() / this._scale;
                v = Math.Round(v, this._decimals);
                String ret = ((int)v).ToString("#,##0");
                if (Math.Abs(v % 1) > 0)
                {
                    ret += Math.Round(Math.Abs(v % 1), this._decimals).ToString().Substring(1);
                }
                ret += this._unit;
                if (v < 0 && !ret.Substring(0, 1).Equals("-"))
                {
                    ret = "-" + ret;
                }
                return ret;
            }
        }

        public String MaxLabel
        {
            get
            {
                // Same formatting as MinLabel, applied to the largest value.
                double v = this._data.Max() / this._scale;
                v = Math.Round(v, this._decimals);
                String ret = ((int)v).ToString("#,##0");
                if (Math.Abs(v % 1) > 0)
                {
                    ret += Math.Round(Math.Abs(v % 1), this._decimals).ToString().Substring(1);
                }
                ret += this._unit;
                if (v < 0 && !ret.Substring(0, 1).Equals("-"))
                {
                    ret = "-" + ret;
                }
                return ret;
            }
        }

        public String AverageLabel
        {
            get
            {
                // Same formatting as MinLabel, applied to the mean of all samples.
                double v = this._data.Average() / this._scale;
                v = Math.Round(v, this._decimals);
                String ret = ((int)v).ToString("#,##0");
                if (Math.Abs(v % 1) > 0)
                {
                    ret += Math.Round(Math.Abs(v % 1), this._decimals).ToString().Substring(1);
                }
                ret += this._unit;
                if (v < 0 && !ret.Substring(0, 1).Equals("-"))
                {
                    ret = "-" + ret;
                }
                return ret;
            }
        }

        public String LabelForPosition(int position)
        {
            // position is a sample index into _data and must lie between 0 and Length - 1; the
            // formatting matches MinLabel.
            double v = this._data[position] / this._scale;
            v = Math.Round(v, this._decimals);
            String ret = ((int)v).ToString("#,##0");
            if (Math.Abs(v % 1) > 0)
            {
                ret += Math.Round(Math.Abs(v % 1), this._decimals).ToString().Substring(1);
            }
            ret += this._unit;
            if (v < 0 && !ret.Substring(0, 1).Equals("-"))
            {
                ret = "-" + ret;
            }
            return ret;
        }

        public double Max
        {
            get { return Math.Round(this._data.Max(), this._decimals); }
        }

        public double Average
        {
            get { return Math.Round(this._data.Average(), this._decimals); }
        }

        public int Length
        {
            get { return this._data.Length; }
        }

        public bool Visible
        {
            get { return this._shown; }
            // Keeps the plot, the axis, the panel button and any cutoff line in step. Nothing is
            // redrawn here, so callers refresh the plot afterwards, as the panel's click handler
            // does.
            set
            {
                this._shown = value;
                this._plot.IsVisible = this._shown;
                this._parent.ShowAxis(this._index, this._shown);
                this._panel.UpdateButton();

                // also show the cutoffLine if it exists
                if (this.cutoffLine != null)
                {
                    this.cutoffLine.IsVisible = value;
                }
            }
        }

        public int Decimals
        {
            get { return this._decimals; }
        }

        public Color GraphColor
        {
            get { return this._graphColor; }
        }

        public double BoundMin
        {
            get { return this._boundMin; }
            set { this._boundMin = value; }
        }

        public double BoundMax
        {
            get { return this._boundMax; }
            set { this._boundMax = value; }
        }

        /// <summary>
        /// Optional horizontal line; when it is non-null, Visible shows and hides it together with
        /// the signal.
        /// </summary>
        public HLine cutoffLine;

        #region global_data_space

        private GraphViewerWindow _parent;
        private int _index;
        private MultiLangEntry _nameEntry;
        private String _unit;
        private int _decimals;
        private SignalPlot _plot;
        private Color _graphColor;
        /// <summary>
        /// Holds values already multiplied by _scale once the constructor has run.
        /// </summary>
        private double[] _data;
        private DataSetPanel _panel;
        private bool _shown;
        /// <summary>
        /// The factor _data was multiplied by; 1 means unscaled.
        /// </summary>
        private int _scale;

        private double _boundMin;
        private double _boundMax;

        public static readonly Random rand = new Random();
        #endregion
    }
}
