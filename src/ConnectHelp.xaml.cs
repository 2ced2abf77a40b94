/*
 * Fills a combo box with the demo controllers, sorted by name, and shows the chosen one's two help
 * steps (caption, text and image) in two panels. A button starts a demo session from the chosen
 * controller. The combo box is the only shared state. Each ComboBoxItem carries its DemoController
 * in Tag, and every handler reads the controller back from there. List rebuilding and the
 * selection handler run through the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using LanreTra.ProductData;
using LanreTra.UserData;

namespace LanreTra
{
    public partial class ConnectHelp : UserControl
    {
        public ConnectHelp()
        {
            InitializeComponent();
            // The list is filled right after InitializeComponent, when the named controls exist.
            // Selecting index 0 there raises DemoModeList_SelectionChanged, which fills both
            // panels at startup.
            UpdateConnectHelpList();
        }

        /// <summary>
        /// Sets the default localized headers and clears both texts. Then, if the selection carries
        /// a DemoController, it puts that controller's step captions and texts in their place.
        /// Unlike the selection handler, it leaves the two images as they are.
        /// </summary>
        public void Update()
        {
            demoModeHeader.Content = AppData.Instance.MultiLang.GetStringByID("DeviceyouaretryingtoLink");
            demoModeButton.Content = AppData.Instance.MultiLang.GetStringByID("demoCaption");
            connectDeviceHeader.Content = AppData.Instance.MultiLang.GetStringByID("Userselectsoftwareversion");
            customerSupportHeader.Content = AppData.Instance.MultiLang.GetStringByID("Userselectsoftwareversion");

            connectDeviceText.Text = "";
            customerSupportText.Text = "";

            if (demoModeList.SelectedItem != null)
            {
                DemoController dc = (demoModeList.SelectedItem as ComboBoxItem).Tag as DemoController;
                if (dc != null)
                {
                    connectDeviceHeader.Content = AppData.Instance.MultiLang.GetStringForKey(dc.Step1Caption);
                    connectDeviceText.Text = AppData.Instance.MultiLang.GetStringForKey(dc.Step1Text);

                    customerSupportHeader.Content = AppData.Instance.MultiLang.GetStringForKey(dc.Step2Caption);
                    customerSupportText.Text = AppData.Instance.MultiLang.GetStringForKey(dc.Step2Text);
                }
            }
        }

        /// <summary>
        /// Rebuilds the combo box from the DemoControllers dictionary values and tries to keep the
        /// current selection. An item counts as the same when its controller has the same Key.
        /// </summary>
        public void UpdateConnectHelpList()
        {
            List<DemoController> allDemoControllers = new List<DemoController>();
            foreach (DemoController t in AppData.Instance.DemoControllerManger.DemoControllers.Values)
            {
                allDemoControllers.Add(t);
            }
            // The sort is by Name only, so two controllers with the same name keep no defined
            // order between them.
            allDemoControllers = allDemoControllers.OrderBy(o => o.Name).ToList();

            // The items are changed on the dispatcher thread. If Application.Current is null, the
            // list is not rebuilt at all.
            Application.Current?.Dispatcher.Invoke(new Action(() => {
                ComboBoxItem curItem = null;
                if (demoModeList.SelectedItem != null)
                {
                    ComboBoxItem cbi = demoModeList.SelectedItem as ComboBoxItem;
                    if (cbi != null)
                        curItem = cbi;
                }
                // Clearing drops the selection, and the selection handler then sees a null
                // SelectedItem and does nothing. curItem still holds the old item, which is needed
                // for the Key match below.
                demoModeList.Items.Clear();
                foreach (DemoController p in allDemoControllers)
                {
                    ComboBoxItem cbI = new ComboBoxItem()
                    {
                        Content = p.Name,
                        Tag = p
                    };
                    demoModeList.Items.Add(cbI);
                    if (curItem != null && curItem.Tag != null)
                    {
                        if (curItem.Tag is DemoController dep && dep.Key == p.Key)
                            demoModeList.SelectedItem = cbI;
                    }
                }
                // Index 0 is picked only when nothing was selected before. If the old controller's
                // Key is no longer present, curItem is non-null, so the list is left with no
                // selection.
                if (curItem == null)
                    demoModeList.SelectedIndex = 0;
            }));
        }

        /// <summary>
        /// Shows the chosen controller's two steps. Captions and texts are looked up by their keys
        /// in MultiLang. Each image key is turned into hex data by GetHexForImageKey and then into
        /// an image by AppData.GetImage.
        /// </summary>
        private void DemoModeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (demoModeList.SelectedItem != null)
            {
                if (demoModeList.SelectedItem is ComboBoxItem cbi)
                {
                    if (cbi.Tag is DemoController dc && Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() => {
                            connectDeviceHeader.Content = AppData.Instance.MultiLang.GetStringForKey(dc.Step1Caption);
                            connectDeviceText.Text = AppData.Instance.MultiLang.GetStringForKey(dc.Step1Text);
                            connectDeviceImage.Source = AppData.GetImage(AppData.Instance.DemoControllerManger.GetHexForImageKey(dc.Step1ImageKey));
                            customerSupportHeader.Content = AppData.Instance.MultiLang.GetStringForKey(dc.Step2Caption);
                            customerSupportText.Text = AppData.Instance.MultiLang.GetStringForKey(dc.Step2Text);
                            customerSupportImage.Source = AppData.GetImage(AppData.Instance.DemoControllerManger.GetHexForImageKey(dc.Step2ImageKey));
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Starts a demo session for the chosen controller. The session is added to SessionList
        /// first, then the main view is updated, its header is clicked, and it becomes the display.
        /// With no selection, or no controller in Tag, nothing happens.
        /// </summary>
        private void DemoModeButton_Click(object sender, RoutedEventArgs e)
        {
            if (demoModeList.SelectedItem != null)
            {
                if (demoModeList.SelectedItem is ComboBoxItem cbi)
                {
                    if (cbi.Tag is DemoController dc)
                    {
                        Session s = new Session(dc);
                        AppData.Instance.SessionList.Add(s);
                        AppData.Instance.Main.Update();
                        AppData.Instance.Main.ClickSession(s.Header);
                        AppData.Instance.SetDisplay(s);
                    }
                }
            }
        }
    }
}
