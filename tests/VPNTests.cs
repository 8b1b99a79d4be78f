/*
 * Tests the VPN plug-in against the real machine state it reads: the all-users and per-user
 * rasphone.pbk phonebooks, the stored critical-data XML, and the VPNDefault and AutoDial
 * DefaultInternet registry values. The constructor saves each of these and resets them to two
 * known phonebooks with no defaults and no stored clients, and Dispose writes the saved copies
 * back. LIST opens a modal frmVPNConns, so tests arm When before calling it; When polls
 * Application.OpenForms from a timer that ticks inside the modal loop. Tests reach the forms'
 * private controls by reflection through Field.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyreZo;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyreZo.Tests
{
	class HostWindow : Form, IGUIPluginController
	{
	}

	/// <summary>Each test starts from its own phonebooks, default values and stored clients, and puts the old ones back.</summary>
	public class VPNTests : IDisposable
	{
		/// <summary>
		/// One VPN entry (rastapi, vpn) and one modem dial-up; GetVPNData returns both, but LIST
		/// shows only OfficeVPN.
		/// </summary>
		const string AllUsersBook = "[OfficeVPN]\r\nMEDIA=rastapi\r\nDEVICE=vpn\r\nPhoneNumber=vpn.office.example\r\n\r\n[Dialup]\r\nMEDIA=serial\r\nDEVICE=modem\r\nPhoneNumber=5551234\r\n\r\n";
		const string PerUserBook = "[HomeVPN]\r\nMEDIA=rastapi\r\nDEVICE=vpn\r\nPhoneNumber=home.example\r\n\r\n";
		/// <summary>
		/// GetValue and SetValue open both keys under HKEY_CURRENT_USER.
		/// </summary>
		const string PluginKey = @"Software\CyreZo", AutoDialKey = @"SOFTWARE\Microsoft\RAS AutoDial\Default";
		/// <summary>
		/// Index 0 is the all-users book and index 1 the per-user one; WriteBooks depends on this
		/// order.
		/// </summary>
		static readonly string[] Books = {
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Microsoft", "Network", "Connections", "Pbk", "rasphone.pbk"),
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Network", "Connections", "Pbk", "rasphone.pbk")};
		static readonly string StoredData = GUIFuncLib.DataHandler.FileName;
		/// <summary>
		/// Every file the constructor saves and Dispose restores, in the same order as savedFiles.
		/// </summary>
		static readonly string[] Files = Books.Concat(new[] { StoredData }).ToArray();

		readonly string[] savedFiles;
		readonly object savedDefault, savedAutoDial;
		/// <summary>
		/// Field initializers run before the constructor body, so this copy holds the clients from
		/// before it clears the list.
		/// </summary>
		readonly MelsatiaLib.ExternalVPN[] savedClients = Clients.ToArray();
		readonly VPN vpn = new VPN();
		readonly HostWindow host = new HostWindow();

		public VPNTests()
		{
			// null marks a file that did not exist, so Dispose deletes it again.
			savedFiles = Files.Select(f => File.Exists(f) ? File.ReadAllText(f) : null).ToArray();
			savedDefault = GetValue(PluginKey, "VPNDefault");
			savedAutoDial = GetValue(AutoDialKey, "DefaultInternet");
			// With both values deleted, SELECT_DEFAULT starts from "no default", and no listed row
			// is flagged IsDefault.
			SetValue(PluginKey, "VPNDefault", null);
			SetValue(AutoDialKey, "DefaultInternet", null);
			WriteBooks(AllUsersBook, PerUserBook);
			Clients.Clear();
			// Deleting the stored file lets a test check that no save happened.
			WriteFile(StoredData, null);
			vpn.SetControllerRef(host);
		}

		public void Dispose()
		{
			// Each file is restored, or deleted, from the text saved at the same index.
			for(int i = 0; i < Files.Length; i++)
				WriteFile(Files[i], savedFiles[i]);
			SetValue(PluginKey, "VPNDefault", savedDefault);
			SetValue(AutoDialKey, "DefaultInternet", savedAutoDial);
			// Cleared before AddRange so clients added by a test do not stay in the shared static
			// list.
			Clients.Clear();
			Clients.AddRange(savedClients);
			host.Dispose();
		}

		static System.Collections.Generic.List<MelsatiaLib.ExternalVPN> Clients
		{
			get { return GUIFuncLib.DataHandler.CriticalDetails.ExternalVPNAccountsData; }
		}

		static void WriteFile(string path, string text)
		{
			if(text == null)
				File.Delete(path);
			else
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, text);
			}
		}

		static void WriteBooks(string allUsers, string perUser)
		{
			WriteFile(Books[0], allUsers);
			WriteFile(Books[1], perUser);
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it, so a missing key reads as null instead of
		/// throwing.
		/// </summary>
		static object GetValue(string key, string name)
		{
			using(RegistryKey rk = Registry.CurrentUser.CreateSubKey(key))
				return rk.GetValue(name);
		}

		static void SetValue(string key, string name, object value)
		{
			using(RegistryKey rk = Registry.CurrentUser.CreateSubKey(key))
			{
				// With false, DeleteValue does not throw for an absent value, so restoring a value
				// that never existed does nothing.
				if(value == null)
					rk.DeleteValue(name, false);
				else
					rk.SetValue(name, value);
			}
		}

		/// <summary>
		/// Reads a private instance field by name. A wrong name makes GetField return null, and
		/// GetValue then throws NullReferenceException.
		/// </summary>
		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Set inside the timer callback on the UI thread during the modal loop, and read by List
		/// once PerformAct returns.
		/// </summary>
		static Exception failure;

		/// <summary>Runs act on the first open form that matches, once it shows, while the caller's modal
		/// dialog runs; a failure closes that form and is thrown when LIST returns.</summary>
		static void When<T>(Action<T> act, Func<T, bool> match = null) where T : Form
		{
			// A Windows Forms timer ticks through the message loop, so it still fires while a
			// modal dialog blocks the caller.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// Only visible forms match, so a form that is created but not yet shown is picked
				// up on a later tick.
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
				if(form != null)
				{
					// Disposed before act runs. act can itself block in a nested modal dialog, and
					// without this the timer would tick again and rerun it.
					timer.Dispose();
					try
					{
						act(form);
					}
					catch(Exception ex)
					{
						failure = ex;
						// Closing the form ends its modal loop so the test cannot hang; List then
						// rethrows the exception.
						form.Close();
					}
				}
			};
			timer.Start();
		}

		object[] List(Action<frmVPNConns> drive)
		{
			// Reset first because the static field would otherwise carry a failure over from an
			// earlier test.
			failure = null;
			// Armed before PerformAct, because the LIST call does not return until its dialog
			// closes.
			When(drive);
			object[] answer = vpn.PerformAct(VPN.ACTCODE, new object[] { "LIST" });
			if(failure != null)
				throw failure;
			return answer;
		}

		static DataTable Table(frmVPNConns form)
		{
			return (DataTable)Field<ZMAdvanceDataGrid>(form, "zmAdvanceDataGrid1").DataSource;
		}

		static void Choose(frmVPNConns form, string name)
		{
			ZMAdvanceDataGrid grid = Field<ZMAdvanceDataGrid>(form, "zmAdvanceDataGrid1");
			// Finds the row by its Connection Name and uses its table index as the grid row index;
			// an unknown name throws IndexOutOfRangeException.
			int index = Table(form).Rows.IndexOf(Table(form).Select("[Connection Name]='" + name + "'")[0]);
			// Making the row current is what the grid's ActiveRow reports when OK is clicked.
			grid.CurrentCell = grid[0, index];
			Field<ImgButton>(form, "btnOk").PerformClick();
		}

		static RasConnData Only(object[] answer)
		{
			Assert.Single(answer);
			return (RasConnData)answer[0];
		}

		RasConnData SelectDefault()
		{
			return Only(vpn.PerformAct(VPN.ACTCODE, new object[] { "SELECT_DEFAULT" }));
		}

		[Fact]
		public void SupportsItsOwnActCodeOnly()
		{
			// Checks the literal code, so a change to VPN.ACTCODE also breaks this test.
			Assert.True(vpn.IsActSupported(11105));
			Assert.False(vpn.IsActSupported(11106));
			Assert.Null(vpn.PerformAct(11106, new object[] { "LIST" }));
		}

		[Fact]
		public void UnknownQueryReturnsNull()
		{
			Assert.Null(vpn.PerformAct(VPN.ACTCODE, new object[] { "CONNECT" }));
		}

		[Fact]
		public void SelectDefaultWithNothingSavedSaysSo()
		{
			Assert.StartsWith("No Default VPN is found", SelectDefault().ConnectionName);
		}

		[Fact]
		public void SelectDefaultReturnsTheSavedPhonebookEntry()
		{
			// The saved name must match a phonebook section. HomeVPN comes from the per-user book,
			// and libras marks a phonebook entry.
			SetValue(PluginKey, "VPNDefault", "HomeVPN");
			RasConnData data = SelectDefault();
			Assert.Equal("HomeVPN", data.ConnectionName);
			Assert.Equal("vpn", data.DeviceName);
			Assert.Equal("home.example", data.PhoneNumber);
			Assert.Equal(VPNConnectionType.libras, data.conType);
		}

		[Fact]
		public void GetVPNDataReadsBothPhonebooksAndTheStoredClients()
		{
			// The leading blank line tests that the first section is still found. Results come in
			// order: all-users book, per-user book, stored clients; for a client, DeviceName holds
			// the dialer path.
			WriteBooks("\r\n" + AllUsersBook, PerUserBook);
			Clients.Add(new MelsatiaLib.ExternalVPN { ConnectionName = "TestClient", ExePath = "/opt/dialer" });
			RasConnData[] data = VPNHandler.Instance.GetVPNData().Where(d => d.ConnectionName != null).ToArray();
			Assert.Equal(new[] { "OfficeVPN", "Dialup", "HomeVPN", "TestClient" }, data.Select(d => d.ConnectionName));
			Assert.Equal("modem", data[1].DeviceName);
			Assert.Equal(VPNConnectionType.External, data[3].conType);
			Assert.Equal("/opt/dialer", data[3].DeviceName);
		}

		[Fact]
		public void GetVPNDataReadsThePerUserPhonebookAlone()
		{
			WriteBooks(null, PerUserBook);
			Assert.Contains(VPNHandler.Instance.GetVPNData(), d => d.ConnectionName == "HomeVPN" && d.PhoneNumber == "home.example");
		}

		[Fact]
		public void ListShowsTheVpnEntriesAndStoredClientsAndFlagsTheAutoDialDefault()
		{
			Clients.Add(new MelsatiaLib.ExternalVPN { ConnectionName = "TestClient", ExePath = "/opt/dialer" });
			// The AutoDial value decides the IsDefault flag. Dialup is left out as a non-VPN
			// entry, so three rows remain.
			SetValue(AutoDialKey, "DefaultInternet", "HomeVPN");
			DataTable table = null;
			// The form is closed without OK, so LIST returns null.
			Assert.Null(List(form => { table = Table(form); form.Close(); }));
			Assert.Equal(new[] { "OfficeVPN", "HomeVPN", "TestClient" }, table.Rows.Cast<DataRow>().Select(r => r["Connection Name"]));
			Assert.Equal("vpn.office.example", table.Rows[0]["Domain"]);
			Assert.Equal(new object[] { false, true, false }, table.Rows.Cast<DataRow>().Select(r => r["IsDefault"]));
		}

		[Fact]
		public void ListReturnsTheChosenEntryAndSavesItAsDefault()
		{
			// Choosing HomeVPN and clicking OK must also save it where SELECT_DEFAULT reads it.
			RasConnData chosen = Only(List(form => Choose(form, "HomeVPN")));
			Assert.Equal("HomeVPN", chosen.ConnectionName);
			Assert.Equal("home.example", SelectDefault().PhoneNumber);
		}

		[Fact]
		public void ListCancelledReturnsNull()
		{
			Assert.Null(List(form => Field<ImgButton>(form, "imgButtonCancel").PerformClick()));
			// Cancel must leave no default saved.
			Assert.StartsWith("No Default VPN is found", SelectDefault().ConnectionName);
		}

		[Fact]
		public void SetDefaultFromTheRowMenuWritesTheAutoDialDefault()
		{
			List(form =>
			{
				ZMAdvanceDataGrid grid = Field<ZMAdvanceDataGrid>(form, "zmAdvanceDataGrid1");
				// Row index 1 is HomeVPN, because no clients are stored and the rows follow
				// phonebook order.
				System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(0, 1, false);
				// On the second row, then below all rows, which must leave the default alone.
				foreach(int y in new[] { cell.Y + 5, grid.Height - 5 })
				{
					// OnMouseDown is protected, so a right button press at that point is raised by
					// reflection instead of a real mouse.
					typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 5, y, 0) });
					Field<MenuItem>(form, "menuItemDefault").PerformClick();
				}
				form.Close();
			});
			// Both checks must still give HomeVPN, so the press below all rows changed nothing.
			Assert.Equal("HomeVPN", GetValue(AutoDialKey, "DefaultInternet"));
			Assert.Equal("HomeVPN", VPNHandler.Instance.selectDefault().ConnectionName);
		}

		static void AddClient(frmVPNConns form, string name, string dialer)
		{
			// Armed before the click, because clicking btnExternalVPN blocks in the dialog's modal
			// loop.
			When<frmExternalVPN>(dialog =>
			{
				Field<TextBox>(dialog, "txtConnectionName").Text = name;
				Field<TextBox>(dialog, "txtVPNExe").Text = dialer;
				if(name == "" || dialer == "")
				{
					// An empty field is expected to raise a message first. A second driver closes
					// the first visible form whose type comes from the Windows Forms assembly
					// itself.
					When<Form>(message => message.Close(), message => message.GetType().Assembly == typeof(Form).Assembly);
				}
				Field<ImgButton>(dialog, "imgButtonOk").PerformClick();
				// Closes the dialog in case OK left it open after a rejected entry.
				dialog.Close();
			});
			Field<ImgButton>(form, "btnExternalVPN").PerformClick();
		}

		[Fact]
		public void ExternalClientAddedThroughItsDialogIsListedAndStored()
		{
			DataTable table = null;
			RasConnData chosen = Only(List(form =>
			{
				AddClient(form, "TestDialer", "/opt/dialer");
				table = Table(form);
				Choose(form, "TestDialer");
			}));
			Assert.Contains(table.Rows.Cast<DataRow>(), r => (string)r["Connection Name"] == "TestDialer");
			Assert.Equal(VPNConnectionType.External, chosen.conType);
			Assert.Equal("/opt/dialer", chosen.DeviceName);
			Assert.Contains(Clients, v => v.ConnectionName == "TestDialer");
			// The new client must reach the stored XML file as well as the in-memory list.
			Assert.Contains("<ConnectionName>TestDialer</ConnectionName>", File.ReadAllText(StoredData));
		}

		[Fact]
		public void ExternalClientWithoutNameOrDialerIsNotStored()
		{
			
			// Both entries are rejected, so the list stays empty and no stored file is written.
			List(form =>
			{
				AddClient(form, "", "/opt/dialer");
				AddClient(form, "TestNoDialer", "");
				form.Close();
			});
			Assert.Empty(Clients);
			Assert.False(File.Exists(StoredData));
		}
	}
}
