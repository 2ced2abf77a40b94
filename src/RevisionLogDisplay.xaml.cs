/*
 * Window that shows firmware revision notes, either for one FirmwareVersion or as a list of every
 * version of a controller. The FirmwareVersion constructor starts in single-version mode unless
 * completeHistory is set, and btnViewComplete toggles the mode; the UserController constructor
 * hides that button and always shows the full list. Both constructors hide btnUpdateLanreTra,
 * localize the fixed labels, then fill the document through PopulateForm, which runs again on each
 * toggle.
 */
using LanreTra.ProductData;
using LanreTra.SettingComponents;
using LanreTra.UserData;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace LanreTra
{
    /// <summary>
    /// Interaction logic for RevisionLogDisplay.xaml
    /// </summary>
    public partial class RevisionLogDisplay : Window
    {
        private FirmwareVersion _version;
        private UserController _controller;
        private bool _completeHistory;
        public RevisionLogDisplay(FirmwareVersion version, bool completeHistory = false)
        {
            _version = version;
            _completeHistory = completeHistory;
            InitializeComponent();
            btnUpdateLanreTra.Visibility = Visibility.Collapsed;
            LocalizeForm();
            this.PopulateForm();
        }

        public RevisionLogDisplay(UserController controller, bool completeHistory = false)
        {
            _controller = controller;
            _completeHistory = completeHistory;
            InitializeComponent();
            btnUpdateLanreTra.Visibility = Visibility.Collapsed;
            btnViewComplete.Visibility = Visibility.Collapsed;
            LocalizeForm();
            PopulateForm();
        }

        /// <summary>
        /// A set _version takes precedence over _controller; with neither set the document stays
        /// empty. Single-version mode shows "No Logged Changes" when the revision, its text or the
        /// result of GetText() is null.
        /// </summary>
        private void PopulateForm()
        {
            if (_version != null)
            {
                if (_completeHistory)
                {
                    this.ViewAllVersionsForController(_version.Controller);
                }
                else
                {
                    rtbHistory.Document.Blocks.Clear();
                    this.tbTitle.Text = _version.CustomerVersionNumber + ":";
                    this.tbTitle.FontWeight = System.Windows.FontWeights.Bold;
                    this.rtbHistory.Document.Blocks.Add(new Paragraph(new Run(_version.Revision?.Text?.GetText() ?? "No Logged Changes")));
                }
            }
            else if (_controller != null)
            {
                ViewAllVersionsForController(_controller.BaseController);
            }
        }

        /// <summary>
        /// Rebuilds the document with one paragraph per version, in the collection's enumeration
        /// order: bold version number, then one status (broken before beta before production, none
        /// if no flag is set), the release date only when non-empty, and the revision text.
        /// </summary>
        private void ViewAllVersionsForController(Controller ctrl)
        {
            this.tbTitle.Text = ctrl.Name + " Versions";
            this.tbTitle.FontWeight = System.Windows.FontWeights.Bold;
            this.rtbHistory.Document.Blocks.Clear();
            foreach (FirmwareVersion fv in ctrl.FirmwareVersions.Values)
            {
                Paragraph p = new Paragraph();
                p.Inlines.Add(new Run(fv.CustomerVersionNumber + " - ") { FontWeight = FontWeights.Bold });
                if (fv.BrokenVersion)
                {
                    p.Inlines.Add(new Run("Broken - No Longer Available"));
                }
                else if (fv.BetaVersion)
                {
                    p.Inlines.Add(new Run("Beta Version"));
                }
                else if (fv.ProductionVersion)
                {
                    p.Inlines.Add(new Run("Production Version"));
                }
                if ((fv.ReleaseDate != null) && (fv.ReleaseDate.Length > 0))
                {
                    p.Inlines.Add(new Run(Environment.NewLine + "Released: " + fv.ReleaseDate));
                }
                if (fv.Revision?.Text == null)
                {
                    p.Inlines.Add(new Run(Environment.NewLine + "No Logged Changes"));
                }
                else
                {
                    // Only a null Revision or Text falls back above; whatever GetText() returns is
                    // appended as is.
                    p.Inlines.Add(new Run(Environment.NewLine + fv.Revision.Text.GetText()));
                }
                this.rtbHistory.Document.Blocks.Add(p);
            }
        }
        /// <summary>
        /// Looks up the fixed labels by string ID in the shared multi-language table; the title and
        /// status texts built in the methods above are fixed English and not looked up.
        /// </summary>
        private void LocalizeForm()
        {
            this.lblTitleBar.Content = AppData.Instance.MultiLang.GetStringByID("RevisionHistory");
            this.btnViewComplete.Content = AppData.Instance.MultiLang.GetStringByID("ViewCompleteHistory");
            this.btnOk.Content = AppData.Instance.MultiLang.GetStringByID("OK");
        }

        private void closeWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TitleBarBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so the check keeps other buttons from
            // reaching it.
            if (e.LeftButton == MouseButtonState.Pressed)
                Window.GetWindow(this).DragMove();
        }

        private void btnViewComplete_Click(object sender, RoutedEventArgs e)
        {
            // Only reachable from the FirmwareVersion constructor, since the other constructor
            // hides this button.
            _completeHistory = !_completeHistory;
            this.PopulateForm();
        }

        private void btnUpdateLanreTra_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Second close handler with the same effect as closeWindow_MouseLeftButtonUp.
        /// </summary>
        private void closeWindow_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
