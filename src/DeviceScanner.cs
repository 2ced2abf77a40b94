using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using LanreTra.UserData;
using USBExpress;

namespace LanreTra
{
    //*******************************************************

    /// <summary>
    /// Watches for links: once a second (on the UI thread) it looks for USB, HID and CDC links,
    /// opens a session for each new one that answers, and ends the session of a link that is no
    /// longer attached. Links are told apart by GetName().
    /// </summary>
    public class DeviceScanner
    {
        private DispatcherTimer _timer;

        /// <summary>
        /// Names of attached links that did not answer the validity probe. They are not probed
        /// again (each probe of a HID link opens it anew) until they are no longer attached.
        /// </summary>
        private readonly HashSet<string> _unanswered = new HashSet<string>();

        //**************************************************************
        /// <summary>
        /// Starts scanning about once a second. Call on the UI thread.
        /// </summary>
        public void Start()
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                _timer.Tick += Timer_Tick;
            }
            _timer.Start();

        }//Start

        //**************************************************************
        /// <summary>
        /// Stops scanning; sessions stay as they are.
        /// </summary>
        public void Stop()
        {
            _timer?.Stop();

        }//Stop

        //**************************************************************
        /// <summary>
        /// Scans, then shows the new sessions' tabs and starts them here on the UI thread
        /// (Session.Start builds their setting views and starts their polling).
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            List<Session> added = Scan();
            if (added.Count > 0)
            {
                AppData.Instance.Main?.Update();
            }
            foreach (Session session in added)
            {
                // A link found while no session is displayed is shown at once, as a demo session
                // is when it is opened; Start then shows its settings.
                if (AppData.Instance.Current == null)
                {
                    AppData.Instance.Main?.ClickSession(session.Header);
                    AppData.Instance.Current = session;
                }
                session.Start();
            }

        }//Timer_Tick

        //**************************************************************
        /// <summary>
        /// One pass. Each link kind is looked up on its own, and a kind whose lookup fails is left
        /// out: its sessions are neither ended nor added. A new link is opened and gets a session
        /// only if it answers the validity probe; one that does not is not probed again until it
        /// is attached anew.
        /// A session whose link went away is removed (RemoveDisplay stops it, closes the link and
        /// updates the main window). The new sessions are returned, and the timer's tick shows
        /// and starts them.
        /// </summary>
        /// <returns>The sessions opened in this pass</returns>
        public List<Session> Scan()
        {
            List<Session> added = new List<Session>();

            List<CommDevice> found = new List<CommDevice>();
            HashSet<Type> scannedKinds = new HashSet<Type>();

            try
            {
                found.AddRange(UsbDevice.GetDevices().Select(d => new UsbCommDevice(d)));
                scannedKinds.Add(typeof(UsbCommDevice));
            }
            catch (Exception)
            {
                // No USB lookup this pass.
            }

            try
            {
                found.AddRange(UsbHidCommDevice.GetHIDDevices());
                scannedKinds.Add(typeof(UsbHidCommDevice));
            }
            catch (Exception)
            {
                // No HID lookup this pass.
            }

            try
            {
                found.AddRange(CdcCommDevice.GetCDCDevices());
                scannedKinds.Add(typeof(CdcCommDevice));
            }
            catch (Exception)
            {
                // No CDC lookup this pass (CDC_Device reads the Windows registry).
            }

            HashSet<string> foundNames = new HashSet<string>(found.Select(d => d.GetName()));
            _unanswered.IntersectWith(foundNames);

            // Links that went away end their sessions; a link restarting after its own firmware
            // update keeps its session. Demo sessions have no link.
            foreach (Session session in AppData.Instance.SessionList.ToList())
            {
                CommDevice link = session.CommDevice;
                if (link != null && scannedKinds.Contains(link.GetType()) && !foundNames.Contains(link.GetName())
                    && session.CurrentState != SessionState.updatingLink)
                {
                    AppData.Instance.RemoveDisplay(session);
                }
            }

            HashSet<string> sessionNames = new HashSet<string>(AppData.Instance.SessionList
                .Where(s => s.CommDevice != null)
                .Select(s => s.CommDevice.GetName()));

            foreach (CommDevice commDevice in found)
            {
                if (sessionNames.Contains(commDevice.GetName()) || _unanswered.Contains(commDevice.GetName()))
                {
                    continue;
                }

                try
                {
                    commDevice.Open();
                    if (!commDevice.IsValid())
                    {
                        commDevice.Close();
                        _unanswered.Add(commDevice.GetName());
                        continue;
                    }
                }
                catch (CommException)
                {
                    continue;
                }

                Session session = new Session(commDevice);
                AppData.Instance.SessionList.Add(session);
                sessionNames.Add(commDevice.GetName());
                added.Add(session);
            }

            return added;

        }//Scan

    }//class DeviceScanner
}
