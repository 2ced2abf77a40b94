/*
 * Wraps one controller setting in a DataLogEnabled user control and passes every setting-lifecycle
 * call to that control: loading, storing, defaults, disabling, localizing, memory-area and
 * real-time updates, and printing. The constructor links the setting back to this component before
 * building the control. Each forward checks the control's type first and returns a neutral result
 * when the check fails.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Controls;
using LanreTra.ProductData;
using System.Drawing;

namespace LanreTra.SettingComponents
{
	public class DataLogEnabledComponent: SettingComponent
	{
		private readonly ControllerSettingValue _setting;
		private readonly UserControl _control;
		private int _datalogSize;

		public DataLogEnabledComponent(ControllerSettingValue setting)
		{
			_setting = setting;
			// Links the setting value back to this component so code holding only the setting can
			// reach its component.
			_setting.Component = this;
			// The control is given this component, so it can call back into it.
			_control = new DataLogEnabled(this);
		}

		public ControllerSettingValue Setting => _setting;

		public UserControl Display => _control;

		public int DatalogSize
		{
			get => _datalogSize;
			set => _datalogSize = value;
		}

		public override UserControl GetDisplay() { return _control; }

		public override ControllerSettingValue GetSetting() { return _setting; }

		public override void Disable(bool disable)
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.Disable(disable);
		}

		public override void LoadSetting(Props settings, bool remove)
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.LoadSetting(settings, remove);
		}

		public override void LocalizeForm()
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.LocalizeForm();
		}

		public override void RealTimeSettingsUpdate()
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.RealTimeSettingsUpdate();
		}

		public override void SetDefault()
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.SetDefault();
		}

		public override void SetDisabledValue()
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.SetDisabledValue();
		}

		public override void SetFromMemoryArea(byte[] memoryArea)
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.SetFromMemoryArea(memoryArea);
		}

		public override void StoreSetting(Props settings)
		{
			if (_control is DataLogEnabled dataLogEnabled)
				dataLogEnabled.StoreSetting(settings);
		}

		/// <summary>
		/// An empty string means this component reports no other setting keys to disable.
		/// </summary>
		public override string GetDisabledSettingKeyList() { return ""; }

		public override bool RealTimeUpdate()
		{
			return _control is DataLogEnabled dataLogEnabled && dataLogEnabled.RealTimeUpdate();
		}

		public override bool MemoryUpdate()
		{
			return _control is DataLogEnabled dataLogEnabled && dataLogEnabled.MemoryUpdate();
		}

		public override byte[] GetData()
		{
			if (_control is DataLogEnabled dataLogEnabled)
				return dataLogEnabled.GetData();
			// Reached only when the control is not a DataLogEnabled; callers then receive no data.
			return null;
		}

		/// <summary>
		/// Write-only: the frequency is passed straight to the control and not kept here.
		/// </summary>
		public double SetDataLogFrequency
		{
			set
			{
				if (_control is DataLogEnabled dataLogEnabled)
					dataLogEnabled.SetDataLogFrequency = value;
			}
		}

		public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
		{
			if (_control is DataLogEnabled dataLogEnabled)
				return dataLogEnabled.PrintSetting(e, printFont, x, y, spacing);
			// Returning y unchanged leaves the next printed line at the same vertical position.
			return y;
		}

		/// <summary>
		/// A one-item list holding only this component, so it lists no child components.
		/// </summary>
		public override List<SettingComponent> GetSettingComponents() { return new List<SettingComponent> { this }; }
	}
}
