/*
 * Builds a settings-tree entry that shows only a title. The constructor links the setting back to
 * this component, wraps a Label in a UserControl and fills it through LocalizeForm, which later
 * calls reuse to refresh the text after a language change. Printing draws the same title in bold
 * and moves down one line. GetSettingComponents lists only this component, so a parent group adds
 * it as a single leaf.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Controls;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// A read-only label showing the setting's title. It holds no value, so memory, real-time,
    /// default and profile calls change nothing and GetData returns null.
    /// </summary>
    public class SimpleLabelComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control;
        private readonly Label _label;

        public SimpleLabelComponent(ControllerSettingValue setting)
        {
            _setting = setting;
            _setting.Component = this;
            _label = new Label();
            _control = new UserControl { Content = _label };
            // LocalizeForm writes to _label, so it must run after _label is assigned; called
            // earlier, it would throw a NullReferenceException.
            LocalizeForm();
        }

        public ControllerSettingValue Setting => _setting;

        public UserControl Display => _control;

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
            // Disabling only greys out the label text, because there is no value to replace with a
            // disabled one.
            _label.IsEnabled = !disable;
        }

        public override void LoadSetting(Props settings, bool remove)
        {
        }

        public override void LocalizeForm()
        {
            _label.Content = _setting.Base.Title.GetText();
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
        }

        public override string GetDisabledSettingKeyList()
        {
            // Returns an empty string rather than null, so a group's joined list drops it through
            // its IsNullOrEmpty filter instead of adding a stray comma.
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

        /// <summary>
        /// Prints the label text in bold on one line.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            e.Graphics.DrawString(_setting.Base.Title.GetText(), new Font(printFont, System.Drawing.FontStyle.Bold), Brushes.Black, x, y);
            // The result is where the next line starts: with y 100, font size 10 and spacing 4,
            // the next setting prints at 114.
            return y + printFont.Size + spacing;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            return new List<SettingComponent> { this };
        }
    }
}
