using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LanreTra
{
    /// <summary>
    /// A themed WPF message box: caption, an optional system icon, the text and one row of
    /// buttons. It is modal and returns the result of the button pressed.
    /// </summary>
    public static class RichMessageBox
    {
        /// <summary>
        /// Shows the box and waits for a button. Closing it with the X or Escape gives the result
        /// of the last button of the set (Cancel, No, Ignore, or OK for the OK-only box); Enter
        /// presses the first. "Open Website" returns OK. With an owner the box is centred on it,
        /// otherwise on the screen. It may be called from any thread: the box is shown on the
        /// owner's (or the application's) UI thread.
        /// </summary>
        public static RichDialogResult Show(Window owner, string text, string caption = "", RichMessageBoxButtons buttons = RichMessageBoxButtons.OK, RichMessageBoxIcon icon = RichMessageBoxIcon.None)
        {
            Dispatcher dispatcher = owner != null ? owner.Dispatcher : Application.Current.Dispatcher;
            if (!dispatcher.CheckAccess())
            {
                return (RichDialogResult)dispatcher.Invoke(new Func<RichDialogResult>(() => Show(owner, text, caption, buttons, icon)));
            }

            List<RichDialogResult> results = GetResults(buttons);
            RichDialogResult result = results[results.Count - 1];

            Window box = new Window
            {
                Title = caption,
                Owner = owner,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = owner == null,
                MinWidth = 300,
                MaxWidth = 600
            };
            box.SetResourceReference(Control.BackgroundProperty, "windowBackgroundBrush");
            box.SetResourceReference(Control.ForegroundProperty, "textColorBrush");
            box.SetResourceReference(Control.FontSizeProperty, "GlobalFontSize");

            DockPanel layout = new DockPanel { Margin = new Thickness(12) };

            StackPanel buttonRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0)
            };
            DockPanel.SetDock(buttonRow, Dock.Bottom);
            for (int i = 0; i < results.Count; i++)
            {
                RichDialogResult buttonResult = results[i];
                Button button = new Button
                {
                    Content = GetButtonText(buttons, buttonResult),
                    MinWidth = 80,
                    Margin = new Thickness(6, 0, 0, 0),
                    Padding = new Thickness(8, 2, 8, 2),
                    IsDefault = i == 0,
                    IsCancel = i == results.Count - 1
                };
                button.Click += (sender, e) =>
                {
                    result = buttonResult;
                    box.Close();
                };
                buttonRow.Children.Add(button);
            }
            layout.Children.Add(buttonRow);

            if (icon != RichMessageBoxIcon.None)
            {
                System.Windows.Controls.Image image = new System.Windows.Controls.Image
                {
                    Source = Imaging.CreateBitmapSourceFromHIcon(GetSystemIcon(icon).Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()),
                    Width = 32,
                    Height = 32,
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };
                DockPanel.SetDock(image, Dock.Left);
                layout.Children.Add(image);
            }

            layout.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });

            box.Content = layout;
            box.ShowDialog();
            return result;
        }

        /// <summary>
        /// The results of a button set, in the order the buttons appear.
        /// </summary>
        private static List<RichDialogResult> GetResults(RichMessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case RichMessageBoxButtons.OKCancel:
                    return new List<RichDialogResult> { RichDialogResult.OK, RichDialogResult.Cancel };
                case RichMessageBoxButtons.AbortRetryIgnore:
                    return new List<RichDialogResult> { RichDialogResult.Abort, RichDialogResult.Retry, RichDialogResult.Ignore };
                case RichMessageBoxButtons.YesNoCancel:
                    return new List<RichDialogResult> { RichDialogResult.Yes, RichDialogResult.No, RichDialogResult.Cancel };
                case RichMessageBoxButtons.YesNo:
                    return new List<RichDialogResult> { RichDialogResult.Yes, RichDialogResult.No };
                case RichMessageBoxButtons.RetryCancel:
                    return new List<RichDialogResult> { RichDialogResult.Retry, RichDialogResult.Cancel };
                case RichMessageBoxButtons.OpenWebsiteCancel:
                    return new List<RichDialogResult> { RichDialogResult.OK, RichDialogResult.Cancel };
                default:
                    return new List<RichDialogResult> { RichDialogResult.OK };
            }
        }

        /// <summary>
        /// The localized caption of a button: the string whose ID is the result's name ("OK",
        /// "Cancel", "Yes", ...), or "OpenWebsite" for the OK button of OpenWebsiteCancel.
        /// </summary>
        private static string GetButtonText(RichMessageBoxButtons buttons, RichDialogResult result)
        {
            string id = buttons == RichMessageBoxButtons.OpenWebsiteCancel && result == RichDialogResult.OK ? "OpenWebsite" : result.ToString();
            return AppData.Instance.MultiLang.GetStringByID(id);
        }

        /// <summary>
        /// The Windows system icon shown for each RichMessageBoxIcon.
        /// </summary>
        private static Icon GetSystemIcon(RichMessageBoxIcon icon)
        {
            switch (icon)
            {
                case RichMessageBoxIcon.Alert:
                    return SystemIcons.Exclamation;
                case RichMessageBoxIcon.Error:
                case RichMessageBoxIcon.Stopped:
                    return SystemIcons.Error;
                case RichMessageBoxIcon.Excluded:
                case RichMessageBoxIcon.No:
                    return SystemIcons.Hand;
                case RichMessageBoxIcon.Running:
                    return SystemIcons.Information;
                default:
                    return SystemIcons.Warning;
            }
        }
    }
}
