using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanreTra.ProductData;

namespace LanreTra.SettingComponents
{
    /// <summary>
    /// A help window for one setting, or for given help entries: the name, its help text and, for
    /// each option with help, the option title and its help text. The main window keeps it under
    /// WindowKey, and closing it removes that key.
    /// </summary>
    public partial class SettingHelp : Window
    {
        private readonly string _windowKey;

        /// <summary>
        /// Help for a setting: its title and help text, and the help of its displayed options.
        /// </summary>
        public SettingHelp(ControllerSettingValue setting, string windowKey)
            : this(setting.Base.Title, setting.Base.HelpText,
                   setting.DisplayedOptions.Where(o => o.HelpText != null).Select(o => new OptionHelp(o.Title, o.HelpText)).ToList(),
                   windowKey)
        {
        }

        /// <summary>
        /// Help for the given entries; helpText and options may be null.
        /// </summary>
        public SettingHelp(MultiLangEntry name, MultiLangEntry helpText, List<OptionHelp> options, string windowKey)
        {
            _windowKey = windowKey;
            InitializeComponent();
            Title = name?.GetText();
            tbName.Text = name?.GetText();
            tbHelpText.Text = helpText?.GetText();
            if (options != null)
            {
                foreach (var option in options)
                {
                    spOptions.Children.Add(new TextBlock { Text = option.Title?.GetText(), FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
                    spOptions.Children.Add(new TextBlock { Text = option.HelpText?.GetText(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(10, 0, 0, 6) });
                }
            }
        }

        public string WindowKey
        {
            get { return _windowKey; }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            AppData.Instance.Main.RemoveWindow(_windowKey);
        }
    }
}
