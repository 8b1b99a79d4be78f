/*
 * Calling the actions defined of this plug-in.
 * These actions can be called from the Panel manager or from other plugins but please make sure of the behaviour expected in the action
 */


using System;
using System.Windows.Forms;

namespace CyreZo
{
	/// <summary>
	/// libras marks entries read from the rasphone phonebooks; External marks configured external
	/// clients.
	/// </summary>
	public enum VPNConnectionType{libras=1,External=2};
	public enum VPNQueryEnums{SELECT_DEFAULT,LIST,INSTALL_PATH,CONNECTION_STATUS};
	/// <summary>
	/// Value type, so a default instance has null strings and callers test ConnectionName to tell
	/// whether anything was chosen.
	/// </summary>
	public struct RasConnData
	{
		public string ConnectionName;       //Name of the connection
		public string DeviceName;           //Name of the associated RAS Client
		public string PhoneNumber;          //Phone number 
		public string Password;             //Associated password
		public string Domain;
		public VPNConnectionType conType;            
		
	}

	#region IGUIPlugin Members
	public class VPN : IGUIPlugin, IGUIPluginExtension
	{
		public static int ACTCODE = 11105;
		/// <summary>
		/// Shared between the dialog and PerformAct: the dialog fills it and PerformAct reads it
		/// after ShowDialog returns.
		/// </summary>
		internal static RasConnData objRasConnData;
		VPNHandler handler;
		internal static IGUIPluginController vpnPluginController;
        internal static BugsHandler logHandler = null;

		public VPN()
		{
			logHandler=BugsHandler.Instance;
			handler = VPNHandler.Instance;
		}
		/// <summary>
		/// To get the action support for VPN Plugin
		/// </summary>
		public bool IsActSupported(int actCode)
		{
			bool isActSupported=false;
			try
			{
				if(actCode == ACTCODE)
					isActSupported = true;
			}
			catch(Exception ex)
			{
				logHandler.Log(ex,"CyreZo");
			}
			return isActSupported;
		}

		public object[] PerformAct(int actCode, object[] arguments)
		{
			object[] objReturn=null;

			try
			{
				if(IsActSupported(actCode))
				{
					// arguments[0] must hold the name of a VPNQueryEnums member; unknown text
					// makes Enum.Parse throw, which is logged, and null is returned.
					switch((VPNQueryEnums)Enum.Parse(typeof(VPNQueryEnums), arguments[0].ToString()))
					{	
						case VPNQueryEnums.SELECT_DEFAULT :
							objReturn=new object[]{handler.SelectDefaultVPN()};
							break;				
						case VPNQueryEnums.LIST:
							frmVPNConns objForm = new frmVPNConns(handler.GetVPNData());
							// The controller is cast to Form as the owner; a non-Form controller
							// throws and is logged.
							objForm.ShowDialog((Form)vpnPluginController);
							objForm.Dispose();
							// A cancelled dialog leaves ConnectionName null, and null is returned.
							if(objRasConnData.ConnectionName!=null)
							{
								objReturn=new object[]{objRasConnData};
							}
						break;					
						case VPNQueryEnums.INSTALL_PATH:
						break;	
						case VPNQueryEnums.CONNECTION_STATUS:
						break;		
					}
				}
			}
			catch(Exception ex)
			{
				logHandler.Log(ex,"CyreZo");
			}
			return objReturn;
		}
		/// <summary>
		/// This overload does no work: it returns null with an empty flag.
		/// </summary>
		public object[] PerformAct(int actCode, object[] arguments,out string flag)
		{
			flag="";
			return null;
		}

		public void SetControllerRef(IGUIPluginController refToController)
		{		
			try
			{
				if(refToController != null)
				{
					vpnPluginController = refToController;
				}
			}
			catch(Exception ex)
			{
				logHandler.Log(ex,"CyreZo");
			}
		}

		public void UnloadMenus()
		{}
		public GUIPluginMenus LoadMenus()
		{
			return null;
		}
	}
	#endregion
}
