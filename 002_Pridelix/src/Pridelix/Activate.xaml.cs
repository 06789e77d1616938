/*
 * Runs the license activation window, which has an online path and a second, machine-bound path.
 * The online path sends the MD5 hash of the entered key, the mac value and the user name through
 * FirstMarker.bbe and hands any non-null reply to Activation.Activate. The second path combines
 * two values read through WMI with the current year and day of year, and stores the reply in the
 * registry only if it equals an MD5 hash computed locally. Both paths disable the inputs first and
 * close the window when they finish, whatever the outcome.
 */
using Core;

namespace Pridelix
{
    /// <summary>
    /// Interaction logic for Activate.xaml
    /// </summary>
    public sealed partial class Activate : System.Windows.Window
    {
        private string mac;
        private string licenseKey;

        public bool activated = true;

        public Activate(string mac, bool trialPossible)
        {
            InitializeComponent();
            this.mac = mac;
            // If a trial is possible, the offline button only gets a caption. Otherwise the
            // current activation status is checked, the button shows the days left, and the button
            // is disabled so the second path cannot be started.
            if (trialPossible)
            {
                offlineButton.Content = StringResources.fc(125112);
            }
            else
            {
                Activation activation = new Activation(mac);
                bool l = activation.CheckActivation(true);
                offlineButton.Content = activation.DaysLeft + StringResources.fc(125153);
                offlineButton.IsEnabled = false;
            }
            bool l1 = keyTextBox.Focus();
        }

        private static string activationUrl = StringResources.fc(125176);

        /// <summary>
        /// The key is hashed with About.getMd5Hash before it is put into the request string, so the
        /// raw key is not part of that string. The request passes 60000 and 0 to FirstMarker.bbe,
        /// and a null result is treated as failure.
        /// </summary>
        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            activateButton.IsEnabled = false;
            keyTextBox.IsEnabled = false;
            nameTextBox.IsEnabled = false;
            licenseKey = keyTextBox.Text;
            string activationKey = FirstMarker.bbe(activationUrl + StringResources.fc(124270) + About.getMd5Hash(licenseKey) + StringResources.fc(124283) + mac + StringResources.fc(124294) + nameTextBox.Text, 60000, 0);
            // A non-null reply is passed on together with the raw key and name. The window still
            // closes afterwards, with no message shown on this branch.
            if (activationKey != null)
            {
                Activation activation = new Activation(mac);
                activation.Activate(activationKey, licenseKey, nameTextBox.Text);
            }
            else
            {
                System.Windows.MessageBoxResult m = System.Windows.MessageBox.Show(StringResources.fc(124307), StringResources.fc(3988), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            Close();
        }

        /// <summary>
        /// Pressing Enter in a text box runs the same handler as the activate button, including
        /// disabling the inputs and closing the window.
        /// </summary>
        private void textBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key == System.Windows.Input.Key.Return) || (e.Key == System.Windows.Input.Key.Return))
            {
                button1_Click(sender, e);
            }
        }

        private void button2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            activateButton.IsEnabled = false;
            keyTextBox.IsEnabled = false;
            offlineButton.IsEnabled = false;
            nameTextBox.IsEnabled = false;

            var mbs = new System.Management.ManagementClass(StringResources.fc(124505));
            string motherBoardNumber = string.Empty;
            // Only the first instance returned by the WMI class query is read. If there is none,
            // the string stays empty and only the second value makes up the code.
            using (var instances = mbs.GetInstances().GetEnumerator())
            {
                if (instances.MoveNext())
                {
                    motherBoardNumber = instances.Current.Properties[StringResources.fc(124536)].Value.ToString();
                }
            }
            string id = StringResources.fc(124559);

            System.Management.ManagementObject wmi = new System.Management.ManagementObject(StringResources.fc(124562) + id + StringResources.fc(124619));
            wmi.Get();
            var macAddress = wmi[StringResources.fc(124624)].ToString();
            string code2 = motherBoardNumber + macAddress;
            // Year and day of year are joined without padding, so day 45 adds "45" and day 5 adds
            // only "5". A reply is accepted only if it was computed for the same local day as this
            // string.
            string text = StringResources.fc(1313) + System.DateTime.Now.Year.ToString() + System.DateTime.Now.DayOfYear.ToString() + StringResources.fc(1330) + code2 + StringResources.fc(124661);
            string activationKey = FirstMarker.bbe(activationUrl + StringResources.fc(124674) + code2, 60000, 0);
            if (activationKey != null)
            {
                // The reply is stored under the current user's key at
                // PridelixSettings.pridelixPath only when it matches the local hash. A mismatch
                // and a null reply each show their own error message.
                if (activationKey == About.getMd5Hash(text))
                {
                    Microsoft.Win32.Registry.CurrentUser.CreateSubKey(PridelixSettings.pridelixPath).SetValue(StringResources.fc(1361), activationKey);
                }
                else
                {
                    System.Windows.MessageBoxResult l = System.Windows.MessageBox.Show(StringResources.fc(124689), StringResources.fc(3988), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
            else
            {
                System.Windows.MessageBoxResult l1 = System.Windows.MessageBox.Show(StringResources.fc(124829), StringResources.fc(3988), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            Close();
        }
    }
}
