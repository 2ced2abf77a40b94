/*
 * Renders one firmware version as a row and starts an ESC firmware update when the user confirms.
 * Setup builds the label from the version number plus a beta, production or current marker, and
 * hides each button that has nothing behind it. It also disables updating while the session is
 * sending firmware. The update handler asks for confirmation and puts the session into the sending
 * state. It then compares the chosen version with the current one as invariant-culture numbers and
 * scans the controller's versions for milestones between them. After that it calls the session's
 * UpdateEscFirmware.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LanreTra.ProductData;
using LanreTra.UserData;

namespace LanreTra.SettingComponents {

	/// <summary>
	/// Interaction logic for FirmwareLine.xaml
	/// </summary>
	public partial class FirmwareLine : UserControl {
		private FirmwareVersion _version;
		private Session _session;

		public FirmwareLine(FirmwareVersion version, Session session) {
			_version = version;
			_session = session;

			InitializeComponent();
			Setup();
		}

		private void Setup() {
			// The beta label is checked first, so a version flagged both beta and production shows
			// only "(Beta Version)".
			tbVersionName.Text = _version.CustomerVersionNumber + (_version.BetaVersion ? Environment.NewLine + "(Beta Version)" : _version.ProductionVersion ? Environment.NewLine + "(Production Version)" : "");
			// Versions are matched by VersionNumber, not by object identity, so a separate object
			// with the same number is still marked current.
			if (_session.CurrentFirmwareVersion.VersionNumber.Equals(_version.VersionNumber)) {
				brdCurrentIndicator.Visibility = Visibility.Visible;
				tbVersionName.Text += Environment.NewLine + "(Current Version)";
			}

			if (_session.CurrentState == SessionState.sendingFirmware) {
				SetButtonEnabled(false);
			}

			// With no revision there is no change log to open, so the view-changes button is
			// collapsed.
			if (_version.Revision == null) {
				btnViewChanges.Visibility = Visibility.Collapsed;
			}

			var hasLocalVersion = AppData.Instance.FirmwareCodeManager.ContainsVerion(_version.VersionNumber);

			// The update button is collapsed when no local code exists for this version.
			if (!hasLocalVersion) {
				btnUpdateFirmware.Visibility = Visibility.Collapsed;
			}
		}

		public void LocalizeForm() {
			btnUpdateFirmware.Content = AppData.Instance.MultiLang.GetStringByID("UpdateFirmware");
		}

		public void SetButtonEnabled(bool isEnabled) {
			btnUpdateFirmware.IsEnabled = isEnabled;
			// InvalidateVisual requests a repaint of the line after the enabled state changes.
			InvalidateVisual();
		}

		private void btnViewChanges_Click(object sender, RoutedEventArgs e) {
			var display = new RevisionLogDisplay(_version, false);
			display.ShowDialog(); // For Modal display
		}

		private void btnUpdateFirmware_Click(object sender, RoutedEventArgs e) {
			try {

				// Any answer other than Yes returns before the session state changes.
				if (RichMessageBox.Show(AppData.Instance.Main, AppData.Instance.MultiLang.GetStringByID("updateWarning"), AppData.Instance.MultiLang.GetStringByID("Warning"), RichMessageBoxButtons.YesNo, RichMessageBoxIcon.Warning) != RichDialogResult.Yes)
					return;

				// The state is set before any parsing. An exception below is written to the
				// console and puts the session back to idle.
				_session.SetCurrentState(SessionState.sendingFirmware);

				FirmwareVersion current = _session.CurrentFirmwareVersion;
				// If the chosen version is the very object held as current, the comparison and
				// milestone scan are skipped and the update starts directly.
				if (!ReferenceEquals(current, _version)) {
					FirmwareVersion lesser;
					FirmwareVersion greater;
					// The version strings are parsed as plain decimals, so "1.10" reads as 1.1;
					// against "1.5" it counts as the lesser version.
					if (Convert.ToDouble(_version.CustomerVersionNumber, System.Globalization.CultureInfo.InvariantCulture) > Convert.ToDouble(current.CustomerVersionNumber, System.Globalization.CultureInfo.InvariantCulture)) {
						// Current is Lower Version than Version
						// Current should be first
						lesser = current;
						greater = _version;
					}
					else {
						// Current is Greater Version than Version
						// Version should be first
						greater = current;
						lesser = _version;
					}

					double lesserVersion = Convert.ToDouble(lesser.CustomerVersionNumber, System.Globalization.CultureInfo.InvariantCulture);
					double greaterVersion = Convert.ToDouble(greater.CustomerVersionNumber, System.Globalization.CultureInfo.InvariantCulture);
					var passedMilestone = true;

					foreach (FirmwareVersion ver in _version.Controller.FirmwareVersions.Values) {
						try {
							double currentPointer = Convert.ToDouble(ver.CustomerVersionNumber, System.Globalization.CultureInfo.InvariantCulture);
							// Only versions strictly between the two ends count as milestones; the
							// ends themselves are excluded.
							if (lesserVersion < currentPointer && currentPointer < greaterVersion && ver.Milestone) {
								passedMilestone = true;
							}
						}
						catch (Exception ex) {
							// A version whose number does not parse is logged and skipped, and the
							// scan goes on with the rest.
							Console.WriteLine(ex.ToString());
						}
					}

					// manualOK is false on every path, and each branch passes it to
					// UpdateEscFirmware.
					bool manualOK = false;
					if (passedMilestone) {
						_session.UpdateEscFirmware(_version, manualOK);
					}
					else if (current.VersionNumber.Substring(3, 1).Equals(_version.VersionNumber.Substring(3, 1))) {
						_session.UpdateEscFirmware(_version, manualOK);
					}
					else {
						_session.UpdateEscFirmware(_version, manualOK);
					}
				}
				else {
					// start fw update
					_session.UpdateEscFirmware(_version, false);
				}
			}
			catch (Exception ex) {
				Console.WriteLine(ex.ToString());
				_session.SetCurrentState(SessionState.idle);
			}
		}
	}
}
