// The host's part: a main window that loads the VPN plug-in, as the host's panel manager does,
// and calls its two queries.
using System;
using System.Drawing;
using System.Windows.Forms;
using CyreZo;

namespace Example
{
	/// <summary>
	/// Implements IGUIPluginController so the window can hand itself to the plug-in.
	/// </summary>
	public class MainWindow : Form, IGUIPluginController
	{
		readonly VPN plugin = new VPN();
		readonly Label result = new Label { Location = new Point(12, 50), Size = new Size(460, 100) };

		public MainWindow()
		{
			Text = "VPN plug-in host";
			ClientSize = new Size(700, 500);
			// The plug-in gets this window as its controller before any button exists, so every
			// query runs after SetControllerRef.
			plugin.SetControllerRef(this);
			AddButton("SELECT_DEFAULT", 12);
			AddButton("LIST", 150);
			Controls.Add(result);
		}

		void AddButton(string query, int left)
		{
			Button button = new Button { Text = query, Location = new Point(left, 12), Size = new Size(130, 28) };
			// query is captured per AddButton call, so each button sends its own caption as the
			// single argument under VPN.ACTCODE.
			button.Click += delegate { Show(plugin.PerformAct(VPN.ACTCODE, new object[] { query })); };
			Controls.Add(button);
		}

		void Show(object[] answer)
		{
			if(answer == null)
			{
				result.Text = "Nothing came back.";
				return;
			}
			// Only the first element is read, and the cast throws if it is not a RasConnData.
			RasConnData data = (RasConnData)answer[0];
			result.Text = "Name: " + data.ConnectionName + "\nPhone number: " + data.PhoneNumber
				+ "\nDevice: " + data.DeviceName + "\nType: " + data.conType;
		}

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainWindow());
		}
	}
}
