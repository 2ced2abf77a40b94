/*
 * A WPF dialog that collects how a motor drives its gearing (pinion and main gear teeth, a typed
 * ratio, or direct drive), plus the motor kV and pole count, pre-filled from constructor
 * arguments. The text-change handlers parse the kV and ratio boxes into fields. They store -1 and
 * turn the text red when the input fails to parse or exceeds its maximum. BtnOk_Click will not
 * close the window while either value is negative. Editing any gearing input checks that method's
 * radio button, and GearRatio derives the ratio from whichever method is checked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LanreTra.SettingComponents
{
	/// <summary>
	/// Interaction logic for MotorAndGearingForm.xaml
	/// </summary>
	public partial class MotorAndGearingForm : Window
	{
		private double _gearRatio;
		private string _windowKey;
		private DialogResult _result;
		public DialogResult Result
		{
			get { return _result; }

		}
		/// <summary>
		/// Gearing is chosen in this order: direct drive when oto is set, then pinion and main gear
		/// when both counts are positive, then the specified ratio when it is positive, and
		/// otherwise the pinion method with its default values.
		/// </summary>
		public MotorAndGearingForm(double ratio, int pinion, int mainGear, bool oto, int motorKV, int numPole, int maxKV, double maxGearRatio, string windowKey)
		{
			int pinionMin = 6, pinionMax = 100;
			int mainGearMin = 20, mainGearMax = 250;
			_windowKey = windowKey;
			_maxKV = maxKV;
			_maxGearRatio = maxGearRatio;
			this.InitializeComponent();
			nudPinion.Minimum = pinionMin;
			nudPinion.Maximum = pinionMax;
			nudMainGear.Minimum = mainGearMin;
			nudMainGear.Maximum = mainGearMax;
			nudPoleCount.Value = 2;
			nudPoleCount.Minimum = 2;
			nudPoleCount.Maximum = 100;
			nudPoleCount.Increment = 2;
			if (oto)
			{
				//None/OTO
				rbNoGear.IsChecked = true;
			}
			else if ((pinion > 0) && (mainGear > 0))
			{
				// Pinion/Main Gear
				rbPinion.IsChecked = true;
				nudPinion.Value = pinion;
				nudMainGear.Value = mainGear;
			}
			else if (ratio > 0.00)
			{
				//Specified ratio
				rbSpec.IsChecked = true;
				// GearRatio reads _gearRatio in specified mode, and only TbxGearRatio_TextChanged
				// assigns it, so the ratio shown here reaches GearRatio through that handler; for
				// example, 2.5 becomes 2.5.
				tbxGearRatio.Text = ratio.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				rbPinion.IsChecked = true;
			}
			// In the same way, setting this text is what parses the starting kV into _motorKv.
			tbxMotorKV.Text = motorKV.ToString();
			// Zero, negative and odd counts fall back to 2; for example, 7 becomes 2 and 14 stays
			// 14.
			if ((numPole < 1) || ((numPole % 2) == 1))
			{
				nudPoleCount.Value = 2;
			}
			else
			{
				nudPoleCount.Value = numPole;
			}
			// Collapses the alternative-method row and shrinks the window by 120 so that no empty
			// space remains.
			gridRowAltMethod.Height = new GridLength(0);
			this.Height -= 120;
			Localize();
		}
		public void Localize()
		{
			var multiLang = AppData.Instance.MultiLang;
			lblTitleBar.Content = multiLang.GetEntryByID("MotorandGearingInformation").GetText();
			gbGearingInfo.Header = multiLang.GetEntryByID("GearingInformation").GetText();
			tbGearInfoHeader.Text = multiLang.GetEntryByID("GearMethods").GetText();
			rbPinion.Content = multiLang.GetEntryByID("PinionMainGear").GetText();
			lblTeethPinion.Content = multiLang.GetEntryByID("teethonPinion").GetText();
			lblTeethMainGear.Content = multiLang.GetEntryByID("teethonMainGear").GetText();
			rbSpec.Content = multiLang.GetEntryByID("SpecifiedGearRatio").GetText();
			lblGearRatio.Content = multiLang.GetEntryByID("to1gearratio").GetText();
			rbNoGear.Content = multiLang.GetEntryByID("NoGearingDirectDrive").GetText();
			gbMotorInfo.Header = multiLang.GetEntryByID("MotorInformation").GetText();
			lblMotorKV.Content = multiLang.GetEntryByID("kVofMotor").GetText();
			lblMotorPole.Content = multiLang.GetEntryByID("motorPoles").GetText();
			tbPoleCountIns.Text = multiLang.GetEntryByID("label6").GetText();
			tbCantFindInfo.Text = multiLang.GetEntryByID("label7").GetText();
			gbAltMethod.Header = multiLang.GetEntryByID("AlternativeMethod").GetText();
			tbUnableToDetermine.Text = multiLang.GetEntryByID("label1").GetText();
			tbProcedWithAlt.Text = multiLang.GetEntryByID("UseAltMethod").GetText();
			btnOpenAlternateMethod.Content = multiLang.GetEntryByID("NotKnowPole").GetText();
		}
		/// <summary>
		/// Lets the custom title bar drag the window with the left button.
		/// </summary>
		private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if (Window.GetWindow(this) != null)
				{
					Window.GetWindow(this).DragMove();
				}
			}
		}
		/// <summary>
		/// After confirmation, a successful alternate-method dialog switches to the specified-ratio
		/// method, and a TestResult of -1 resets the pole count to 2.
		/// </summary>
		private void BtnOpenAlternateMethod_Click(object sender, RoutedEventArgs e)
		{
			RichDialogResult res = RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("MGconfirm"),AppData.Instance.MultiLang.GetStringByID("MGinfo"), RichMessageBoxButtons.OKCancel, RichMessageBoxIcon.Error);
			if (res.Equals(RichDialogResult.Cancel))
			{
				return;
			}
			var form = new AltMethodInstructions();
			form.ShowDialog();
			if (form.Result == System.Windows.Forms.DialogResult.OK)
			{
				rbSpec.IsChecked = true;
				if (form.TestResult == -1)
				{
					nudPoleCount.Value = 2;
				}
			}
		}
		private void BtnOk_Click(object sender, RoutedEventArgs e)
		{
			// _motorKv is negative while the kV text is empty, unparseable or above _maxKV.
			if (_motorKv < 0)
			{
				RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("kvErr1") + _maxKV.ToString() + AppData.Instance.MultiLang.GetStringByID("kvErr2"), AppData.Instance.MultiLang.GetStringByID("InvalidValue"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
				return;
			}
			// In specified mode, a ratio entry that is rejected yields -1 here; the pinion counts
			// have minimums of 6 and 20, so that path stays positive.
			if (GearRatio < 0)
			{
				RichMessageBox.Show(this, AppData.Instance.MultiLang.GetStringByID("GRErr1") + _maxGearRatio.ToString() + AppData.Instance.MultiLang.GetStringByID("kvErr2"), AppData.Instance.MultiLang.GetStringByID("InvalidValue"), RichMessageBoxButtons.OK, RichMessageBoxIcon.Error);
				return;
			}
			// OK is set only here, after both checks pass; the other close paths set Cancel.
			_result = LanreTra.DialogResult.OK;
			this.Close();
		}

		private void BtnCancel_Click(object sender, RoutedEventArgs e)
		{
			_result = LanreTra.DialogResult.Cancel;
			this.Close();
		}

		private void CloseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			_result = LanreTra.DialogResult.Cancel;
			this.Close();
		}
		public int Pinion
		{
			get
			{
				try
				{
					// The cast throws when the nullable Value is empty, and the catch then reports
					// 1.
					return (int)(nudPinion.Value);
				}
				catch (Exception)
				{
					return 1;
				}
			}
		}
		public int MainGear
		{
			get
			{
				try
				{
					return (int)(nudMainGear.Value);
				}
				catch (Exception)
				{
					return 1;
				}
			}
		}
		public int PoleCount
		{
			get
			{
				try
				{
					// An empty pole count reports 2, the smallest allowed even count.
					return (int)(nudPoleCount.Value);
				}
				catch (Exception)
				{
					return 2;
				}
			}
		}
		/// <summary>
		/// Main gear teeth divided by pinion teeth; for example, 50 and 10 give 5.0. Direct drive,
		/// or a missing tooth count, gives 1.
		/// </summary>
		public double GearRatio
		{
			get
			{
				if (rbPinion.IsChecked == true)
				{
					if ((nudPinion != null) && (nudPinion.Value.HasValue) &&
						(nudMainGear != null) && (nudMainGear.Value.HasValue))
					{
						return ((double)(nudMainGear.Value.Value) / (double)(nudPinion.Value.Value));
					}
					return 1.00;
				}
				if (rbSpec.IsChecked == true)
				{
					return _gearRatio;
				}
				return 1;
			}
		}

		/// <summary>
		/// Stays -1 until the kV box holds a valid value.
		/// </summary>
		private int _motorKv = -1;
		private int _maxKV = 10000;
		private double _maxGearRatio = 10.0;
		public int MotorKV
		{
			get { return _motorKv; }
		}
		public string WindowKey
		{
			get { return _windowKey; }
		}

		/// <summary>
		/// Convert.ToInt32 parses with the current culture; for example, with a maximum of 10000,
		/// "3500" turns blue and "12000" turns red.
		/// </summary>
		private void TbxMotorKV_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				_motorKv = System.Convert.ToInt32(tbxMotorKV.Text);
				if (_motorKv > _maxKV)
				{
					throw new Exception();
				}
				tbxMotorKV.Foreground = new SolidColorBrush(Color.FromRgb(80, 165, 217));
			}
			catch (Exception)
			{
				// -1 marks text that does not parse as an integer, including empty text, and a
				// value above the maximum; BtnOk_Click refuses any negative value.
				_motorKv = -1;
				tbxMotorKV.Foreground = (Brushes.Red);
			}
		}

		private void TbxGearRatio_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Typing a ratio selects the specified-ratio method, so GearRatio uses this value.
			rbSpec.IsChecked = true;
			try
			{
				// Invariant culture makes "2.5" parse the same way in every locale, which matches
				// how the constructor formats the ratio.
				_gearRatio = System.Convert.ToDouble(tbxGearRatio.Text, System.Globalization.CultureInfo.InvariantCulture);
				if (_gearRatio > _maxGearRatio)
				{
					throw new Exception();
				}
				tbxGearRatio.Foreground = new SolidColorBrush(Color.FromRgb(80, 165, 217));
			}
			catch (Exception)
			{
				_gearRatio = -1;
				tbxGearRatio.Foreground = (Brushes.Red);
			}
		}

		private void NudPinion_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Changing either tooth count selects the pinion method, so the ratio follows
			// whichever gearing input was edited last.
			rbPinion.IsChecked = true;
		}

		private void NudMainGear_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			rbPinion.IsChecked = true;
		}

		private void RadioButton_Loaded(object sender, RoutedEventArgs e)
		{
			// Tints every ellipse in the radio button's visual tree, which gives it the accent
			// colour.
			foreach (Ellipse ellipse in FindVisualChildren<Ellipse>(sender as RadioButton))
			{
				ellipse.Fill = new SolidColorBrush(Color.FromRgb(80, 165, 217));
			}
		}

		/// <summary>
		/// Walks the tree depth first, yielding each match before that match's own descendants; a
		/// null root yields nothing.
		/// </summary>
		public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj == null)
			{
				yield break;
			}
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
			{
				DependencyObject ithChild = VisualTreeHelper.GetChild(depObj, i);
				if (ithChild == null) { continue; }
				if (ithChild is T t) { yield return t; }
				foreach (T childOfChild in FindVisualChildren<T>(ithChild)) { yield return childOfChild; }
			}
		}

		/// <summary>
		/// Removes this dialog from the main window's registry under the key it was given.
		/// </summary>
		private void Window_Closing(object sender, EventArgs e)
		{
			AppData.Instance.Main.RemoveWindow(_windowKey);
		}
	}
}
