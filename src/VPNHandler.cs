/*
 * Builds a list of dial-up and VPN connections from the all-users and per-user Windows
 * rasphone.pbk phonebooks, adds the external VPN clients held in GUIFuncLib's critical details,
 * and picks a default from that list. GetVPNData reads both phonebooks, turns each section bracket
 * into a "!!" marker and sizes the result array. TransformData then fills one RasConnData per
 * section, followed by the external entries. selectDefault and SelectDefaultVPN look up a name in
 * the registry and return the matching element of a fresh GetVPNData list; either one stores that
 * name, or a prompt text, in the shared defaultVPN field.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using Microsoft.Win32;

namespace CyreZo
{
	public class VPNHandler
	{
        private BugsHandler logHandler;
		private static readonly VPNHandler instance= new VPNHandler();
		
		public static VPNHandler Instance
		{
			get 
			{
				return instance;
			}
		}
		public VPNHandler()
		{
			logHandler=BugsHandler.Instance;
		}

		/// <summary>
		/// Returns the connection named by the Windows AutoDial DefaultInternet value. If that name
		/// is not in the list, an all-null RasConnData comes back. If several entries share the
		/// name, the last one wins, so a per-user entry beats an all-user entry of the same name.
		/// </summary>
		public RasConnData selectDefault()
		{
			RasConnData objSelectedRASConnData = new RasConnData();
			RasConnData[] data;
			RegistryKey rk=Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\RAS AutoDial\Default");
			if(rk!=null && rk.GetValue("DefaultInternet")!=null)
			{
				defaultVPN=rk.GetValue("DefaultInternet").ToString();
				data=GetVPNData();
				for(int cnt=0;cnt <data.Length;cnt++)
				{
					if(data[cnt].ConnectionName==defaultVPN)
						objSelectedRASConnData=data[cnt];
				}
			}
			else
			{
				// With no registry value, callers get the prompt text as ConnectionName and an
				// empty DeviceName instead of null.
				defaultVPN="No Default VPN is found. Click on Configure to set the default VPN";
				objSelectedRASConnData.ConnectionName=defaultVPN;
				objSelectedRASConnData.DeviceName="";
			}
			if(rk!=null)
				rk.Close();
			return objSelectedRASConnData;
		}
		/// <summary>
		/// Same lookup as selectDefault, but against the VPNDefault value under Software\CyreZo,
		/// which frmVPNConns.SetDefaultVPN writes when the user confirms a connection.
		/// </summary>
		public RasConnData SelectDefaultVPN()
		{
			RasConnData objSelectedRASConnData = new RasConnData();
			RasConnData[] data;
			RegistryKey rk=Registry.CurrentUser.OpenSubKey(@"Software\CyreZo");
			if(rk!=null && rk.GetValue("VPNDefault")!=null)
			{
				defaultVPN=rk.GetValue("VPNDefault").ToString();
				data=GetVPNData();
				for(int cnt=0;cnt <data.Length;cnt++)
				{
					if(data[cnt].ConnectionName==defaultVPN)
						objSelectedRASConnData=data[cnt];
				}
			}
			else
			{
				defaultVPN="No Default VPN is found. Click on Configure to set the default VPN";
				objSelectedRASConnData.ConnectionName=defaultVPN;
				objSelectedRASConnData.DeviceName="";
			}
			if(rk!=null)
				rk.Close();
			return objSelectedRASConnData;
		}
		
		/// <summary>
		/// phoneBook and reader are only scratch for GetVPNData; defaultVPN keeps the last name or
		/// prompt found by either default lookup.
		/// </summary>
		private string phoneBook;
		private TextReader reader;
		private string defaultVPN;
		public RasConnData[] GetVPNData()
		{			
			string phoneBookAllUser,phoneBookPrivate;
			int externalVPNCount=0;
			phoneBookAllUser=phoneBookPrivate=string.Empty;
			string[] Entries;
			// A single empty slot is returned when both phonebooks are empty or unreadable.
			RasConnData[] ConnData = new RasConnData[1];
			// Each phonebook is read in its own try, so a missing all-users file still lets the
			// per-user file load; the failed part is logged and stays empty.
			try
			{
				try
				{
					phoneBook = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Network\Connections\Pbk"), @"rasphone") + ".pbk";
					reader = new StreamReader(phoneBook);
					phoneBookAllUser = reader.ReadToEnd();
					reader.Close();
					// Every "[" becomes "!!" so the text can be split into sections; the closing
					// "]" stays and later marks the name line.
					phoneBookAllUser = phoneBookAllUser.Replace("[","!!");
				}
				catch (Exception ex)
				{
					this.logHandler.Log(ex,"CyreZo");
				}
				try
				{
					phoneBook = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Network\Connections\Pbk"), @"rasphone") + ".pbk";
					reader = new StreamReader(phoneBook);
					phoneBookPrivate = reader.ReadToEnd();
					reader.Close();
					phoneBookPrivate = phoneBookPrivate.Replace("[","!!");
				}
				catch (Exception ex)
				{
					this.logHandler.Log(ex,"CyreZo");
				}
			
				string entire = phoneBookAllUser + phoneBookPrivate;
				if(entire.Length>0)
				{
					Entries = Regex.Split(entire, "!!");
					// Example: two phonebook sections and one external client split into three
					// pieces ("" and then each section), giving an array of 3+1+1 = 5.
					externalVPNCount=GUIFuncLib.DataHandler.CriticalDetails.ExternalVPNAccountsData.Count;
					
					// Sized as split pieces, one spare slot and external clients; the piece before the
					// first section and the trailing slots stay default and are later skipped for
					// having null names.
					ConnData = new RasConnData[Entries.Length+1+externalVPNCount];//to adding external vpn data in the same array
					TransformData(ref ConnData,entire);
				}
			}
			catch (Exception ex)
			{
				this.logHandler.Log(ex,"CyreZo");
			}
			return ConnData;
		}
		/// <summary>
		/// Walks the same "!!" pieces, skipping empty ones, and scans each piece's CRLF lines. A
		/// line containing "]" sets the name with the bracket removed, and lines containing DEVICE
		/// or PhoneNumber set those fields after their key prefix is cut off. Each entry gets an
		/// empty password and the libras type. In the example above, entries land in 0 and 1 and
		/// the external client in 3.
		/// </summary>
		private void TransformData(ref RasConnData[] ConnData,string input)
		{
			string[] Entries,Lines;
			int cnt = 0;
			Entries = Regex.Split(input, "!!");
			foreach(string Entry in Entries)	
			{
				if(Entry.Length>0)
				{
					Lines = Regex.Split(Entry, "\r\n");
					foreach(string Line in Lines)	
					{
						if(Line.IndexOf("]")>=0)
						{
							ConnData[cnt].ConnectionName = Line.Replace("]","");
						}
						if(Line.IndexOf("DEVICE")>=0)
						{
							ConnData[cnt].DeviceName = Line.Replace("DEVICE=","");
						}
						if(Line.IndexOf("PhoneNumber")>=0)
						{
							ConnData[cnt].PhoneNumber = Line.Replace("PhoneNumber=","");
						}
						ConnData[cnt].Password="";
						ConnData[cnt].conType=VPNConnectionType.libras;
					}
					cnt++;
				}				
			}
			for(int count=0;count<GUIFuncLib.DataHandler.CriticalDetails.ExternalVPNAccountsData.Count;count++)
			{
				// External entries start at cnt+1, leaving one default slot after the phonebook
				// entries; the array's spare slot keeps the last index in range even when text
				// before the first section was counted as a piece.
				ConnData[cnt+1+count].ConnectionName=GUIFuncLib.DataHandler.CriticalDetails.ExternalVPNAccountsData[count].ConnectionName;
				ConnData[cnt+1+count].DeviceName=GUIFuncLib.DataHandler.CriticalDetails.ExternalVPNAccountsData[count].ExePath;
				ConnData[cnt+1+count].conType=VPNConnectionType.External;
				ConnData[cnt+1+count].PhoneNumber="";	
			}
		}
	}
}
