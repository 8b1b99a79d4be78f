// Stand-in for the host application's own library (not to be had here): its error log, skin,
// language strings, message box and the critical data that it keeps on disk.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MelsatiaLib
{
	/// <summary>An external VPN client: a name and the dialer program that connects it.</summary>
	public class ExternalVPN
	{
		public string ConnectionName;
		public string ExePath;
	}
}

namespace CyreZo
{
	public class BugsHandler
	{
		public static readonly BugsHandler Instance = new BugsHandler();

		public void Log(Exception ex, string source)
		{
			Console.Error.WriteLine(source + ": " + ex);
		}
	}

	/// <summary>Ids of the language strings.</summary>
	public enum Common
	{
		Label_DialerPath, Label_ConnectionName, FormTitle_ExternalVPNConnection, EnterConnectionName,
		SetTheDialerPath, FormTitle_AvailableVPNConnection, MenuItem_SetDefault
	}

	public static class DisplayMessage
	{
		public static DialogResult Show(string text, IWin32Window owner, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, Application.ProductName, buttons, icon);
		}
	}

	/// <summary>The host's data that survives a restart.</summary>
	public class CriticalData
	{
		public List<MelsatiaLib.ExternalVPN> ExternalVPNAccountsData = new List<MelsatiaLib.ExternalVPN>();
	}

	public static class GUIFuncLib
	{
		public static void initDialogImages(Form form, bool dialog)
		{
			if(dialog)
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
		}

		public static void initImgButton28(ImgButton button)
		{
			button.Font = ActiveSkin.FONTS_DATA;
		}

		public static class ActiveSkin
		{
			public static Font FONTS_DATA = new Font(FontFamily.GenericSansSerif, 8.25F);
			public static Icon IMAGES_ICON = SystemIcons.Application;
			public static Color COLORS_FILL_PANEL_HEADER_BACKGROUND = Color.FromArgb(220, 232, 245);
		}

		public static class ActiveLang
		{
			static readonly Dictionary<Common, string> strings = new Dictionary<Common, string>
			{
				{Common.Label_DialerPath, "Dialer Path"},
				{Common.Label_ConnectionName, "Connection Name"},
				{Common.FormTitle_ExternalVPNConnection, "External VPN Connection"},
				{Common.EnterConnectionName, "Please enter the connection name."},
				{Common.SetTheDialerPath, "Please set the dialer path."},
				{Common.FormTitle_AvailableVPNConnection, "Available VPN Connections"},
				{Common.MenuItem_SetDefault, "Set Default"}
			};

			public static string getString(Common id)
			{
				return strings[id];
			}
		}

		/// <summary>Keeps the critical data in a file under the user's application data.</summary>
		public static class DataHandler
		{
			public static readonly string FileName = Path.Combine(Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyreZo"), "CriticalData.xml");
			static readonly XmlSerializer serializer = new XmlSerializer(typeof(CriticalData));
			static CriticalData criticalDetails;

			public static CriticalData CriticalDetails
			{
				get
				{
					if(criticalDetails == null)
					{
						if(File.Exists(FileName))
							using(Stream stream = File.OpenRead(FileName))
								criticalDetails = (CriticalData)serializer.Deserialize(stream);
						else
							criticalDetails = new CriticalData();
					}
					return criticalDetails;
				}
			}

			public static void UpdateCriticalData()
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FileName));
				using(Stream stream = File.Create(FileName))
					serializer.Serialize(stream, CriticalDetails);
			}
		}
	}
}
