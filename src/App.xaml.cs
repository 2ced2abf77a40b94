/*
 * Holds plain data classes for telemetry samples, time spans and cutoff bars, plus the WPF
 * application class. The application class swaps the theme dictionary and keeps a shared font size
 * in application resources; the header size is derived from it.
 */
using System;
using System.Windows;

namespace LanreTra
{
	public class DataPoint
	{
		public double Throttle;
		public double Pwm;
		public double Voltage;
		public double Ripple;
		public double Current;
		public double Temperature;
		public double Speed;
		public double Throttle2;
		public double BecVoltage;
		public double MotorTemperature;
		public double MotorTiming;
        public double Acceleration;
		public bool Braking;

		public DataPoint(double thr, double pwm, double volt, double ripple, double cur, double temp, double commTime, double thr2, double becV, double mtrTemp, double motorTiming, double acceleration, bool braking)
		{
			Throttle = thr;
			Pwm = pwm;
			Voltage = volt;
			Ripple = ripple;
			Current = cur;
			Temperature = temp;
			// The commTime argument is stored in the Speed field.
			Speed = commTime;
			Throttle2 = thr2;
            BecVoltage = becV;
            MotorTemperature = mtrTemp;
			Braking = braking;
			MotorTiming = motorTiming;
			Acceleration = acceleration;
        }
	}

    public class SimpleTimeSpan
    {
        public double Start;
        public double Span;

        public SimpleTimeSpan(double start, double span)
        {
            Start = start;
            Span = span;
        }
    }

    public class CutoffBar
    {
        public double Start;
        public double Span;
        public double Value;
        public CutoffType Type;

        public CutoffBar(double start, double span, double value, CutoffType type)
        {
            Start = start;
            Span = span;
            Value = value;
            Type = type;
        }
    }

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {



		public ResourceDictionary ThemeDictionary
		{
			// Treats the first merged dictionary as the theme container, so at least one must be
			// merged or indexing throws.
			get { return Resources.MergedDictionaries[0]; }
		}

		public void ChangeTheme(Uri uri)
		{
			// Clearing before adding leaves only the new theme's dictionary nested inside the
			// container.
			ThemeDictionary.MergedDictionaries.Clear();
			ThemeDictionary.MergedDictionaries.Add(new ResourceDictionary() { Source = uri });
		}

		public static double GlobalFontSize
		{
			// The cast requires a GlobalFontSize resource that holds a double.
			get { return (double)App.Current.Resources["GlobalFontSize"]; }
			set { Application.Current.Resources["GlobalFontSize"] = value; }
		}

		public static double HeaderGlobalFontSize
		{
			// For example, a font size of 14 gives a header size of 16.
			get { return GlobalFontSize + 2; }
		}

		public void IncressFontSize()
		{
			// Grows in steps of 2, so 22 becomes 24 and further calls do nothing.
			if(GlobalFontSize < 24)
			{
				GlobalFontSize += 2;
			}
		}

		public void DecressFontSize()
		{
			// Shrinks in steps of 2, so 12 becomes 10 and further calls do nothing.
			if(GlobalFontSize > 10)
			{
				GlobalFontSize -= 2;
			}
		}
	}
}
