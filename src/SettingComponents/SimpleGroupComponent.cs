using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Controls;
using LanreTra.ProductData;
using LanreTra.UserData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// A group box titled with the setting's title, holding the components of the setting's child
    /// settings ("SS"), built by the factory in Index order; children the factory has no control
    /// for are left out. Every call is passed on to the children. The group holds no bytes of its
    /// own: GetData is null and MemoryUpdate false, and each child's bytes are reached through
    /// GetSettingComponents, which lists the group and then every child component.
    /// </summary>
    public class SimpleGroupComponent : SettingComponent
    {
        private readonly ControllerSettingValue _setting;
        private readonly UserControl _control;
        private readonly GroupBox _groupBox;
        private readonly List<SettingComponent> _children;

        public SimpleGroupComponent(Session session, ControllerSettingValue setting)
        {
            _setting = setting;
            _setting.Component = this;
            _children = new List<SettingComponent>();
            var panel = new StackPanel();
            foreach (var child in _setting.Base.SubSettings.OrderBy(s => s.Index))
            {
                var component = SettingComponent.GetComponent(session, new ControllerSettingValue(child));
                if (component != null)
                {
                    _children.Add(component);
                    panel.Children.Add(component.GetDisplay());
                }
            }
            _groupBox = new GroupBox { Content = panel };
            _control = new UserControl { Content = _groupBox };
            _groupBox.Header = _setting.Base.Title.GetText();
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
            foreach (var child in _children)
            {
                child.Disable(disable);
            }
        }

        public override void LoadSetting(Props settings, bool remove)
        {
            foreach (var child in _children)
            {
                child.LoadSetting(settings, remove);
            }
        }

        public override void LocalizeForm()
        {
            _groupBox.Header = _setting.Base.Title.GetText();
            foreach (var child in _children)
            {
                child.LocalizeForm();
            }
        }

        public override void RealTimeSettingsUpdate()
        {
            foreach (var child in _children)
            {
                child.RealTimeSettingsUpdate();
            }
        }

        public override void SetDefault()
        {
            foreach (var child in _children)
            {
                child.SetDefault();
            }
        }

        public override void SetDisabledValue()
        {
            foreach (var child in _children)
            {
                child.SetDisabledValue();
            }
        }

        public override void SetFromMemoryArea(byte[] memoryArea)
        {
            foreach (var child in _children)
            {
                child.SetFromMemoryArea(memoryArea);
            }
        }

        public override void StoreSetting(Props settings)
        {
            foreach (var child in _children)
            {
                child.StoreSetting(settings);
            }
        }

        /// <summary>
        /// The children's lists joined with commas.
        /// </summary>
        public override string GetDisabledSettingKeyList()
        {
            return string.Join(",", _children.Select(c => c.GetDisabledSettingKeyList()).Where(k => !string.IsNullOrEmpty(k)));
        }

        /// <summary>
        /// True when any child takes part in real-time updates.
        /// </summary>
        public override bool RealTimeUpdate()
        {
            return _children.Any(c => c.RealTimeUpdate());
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
        /// Prints the group title in bold, then each child below it.
        /// </summary>
        public override float PrintSetting(PrintPageEventArgs e, Font printFont, float x, float y, float spacing)
        {
            e.Graphics.DrawString(_setting.Base.Title.GetText(), new Font(printFont, System.Drawing.FontStyle.Bold), Brushes.Black, x, y);
            y += printFont.Size + spacing;
            foreach (var child in _children)
            {
                y = child.PrintSetting(e, printFont, x, y, spacing);
            }
            return y;
        }

        public override List<SettingComponent> GetSettingComponents()
        {
            var components = new List<SettingComponent> { this };
            foreach (var child in _children)
            {
                components.AddRange(child.GetSettingComponents());
            }
            return components;
        }
    }
}
