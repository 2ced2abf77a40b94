/*
 * Wraps an ESC firmware display as a setting component. The constructor resets the session's
 * firmware lines, links the setting back to this component and then builds the display. Loading,
 * storing and localizing are forwarded to that display. The other overrides do nothing or return
 * empty values, so this component reports no data for real-time or memory updates and prints
 * nothing.
 */
using LanreTra.ProductData;
using LanreTra.UserData;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LanreTra.SettingComponents;

public class ESCFirmwareSettingComponent : SettingComponent
{
    private readonly ControllerSettingValue _setting;
    private readonly UserControl _control;
    private readonly Session _session;

    /// <summary>
    /// Constructor stores the session and setting, resets the session's firmware lines
    /// and creates the firmware display control.
    /// </summary>
    /// <param name="session">The current user session.</param>
    /// <param name="setting">Controller settings defintion data.</param>
    public ESCFirmwareSettingComponent(Session session, ControllerSettingValue setting)
    {
        _session = session;
        _session.ResetFirmwareLines();
        _setting = setting;
        // This back-reference lets code that holds only the setting reach this component.
        _setting.Component = this;
        _control = new EscFirmwareDisplay(this);
    }

    public ControllerSettingValue Setting
    {
        get
        {
            return _setting;
        }
    }

    public UserControl Display
    {
        get
        {
            return _control;
        }
    }

    public Session Session
    {
        get
        {
            return _session;
        }
    }

    public override UserControl GetDisplay()
    {
        return _control;
    }

    public override ControllerSettingValue GetSetting()
    {
        return _setting;
    }

    public override void Disable(bool disable)
    {
    }

    public override void LoadSetting(Props settings, bool remove)
    {
        // _control is readonly and is only ever set to an EscFirmwareDisplay in the constructor,
        // so the forward always takes place.
        if (_control is EscFirmwareDisplay display)            
        {
            display.LoadSetting(settings, remove);
        }

    }

    public override void LocalizeForm()
    {
        if (_control is EscFirmwareDisplay display)            
        {
            display.LocalizeForm();
        }

    }

    public override void RealTimeSettingsUpdate()
    {
    }

    public override void SetDefault()
    {
    }

    public override void SetDisabledValue()
    {
    }

    public override void SetFromMemoryArea(byte[] memoryArea)
    {
    }

    public override void StoreSetting(Props settings)
    {
        if (_control is EscFirmwareDisplay display)
        {
            display.StoreSetting(settings);
        }
    }

    public override string GetDisabledSettingKeyList()
    {
        // The empty string reports that no setting keys are disabled by this component.
        return "";
    }

    public override bool RealTimeUpdate()
    {
        return false;
    }

    public override bool MemoryUpdate()
    {
        return false;
    }

    public override byte[] GetData()
    {
        return null;
    }

    public override float PrintSetting(System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Font printFont, float x, float y, float spacing)
    {
        // Returning y unchanged means the next printed setting starts at the same vertical
        // position.
        return y;
    }

    public override List<SettingComponent> GetSettingComponents()
    {
        // The list holds only this component, because it has no child components.
        return new List<SettingComponent> { this };
    }
}
