/*
 * Modal dialog that lets the user pick a VPN connection from a RasConnData array and reports the
 * choice through the static VPN.objRasConnData. CreateGridSource binds only entries whose device
 * name contains "vpn" in any case, or that are external clients. OK or a double-click copies the
 * matching array entry out and saves its name as the application's VPNDefault registry value,
 * while the context menu writes the Windows AutoDial default instead. The External VPN Client
 * button opens frmExternalVPN and rebuilds the grid when the static ExternalVPNData has grown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;
using MelsatiaGUILib;

namespace CyreZo
{
	public class frmVPNConns : RoundForm
	{
		private flexInfoArcCaption flexInfoArcCaption1;
		private ZMAdvanceDataGrid zmAdvanceDataGrid1;
		private ImgButton btnOk;
		private ImgButton imgButtonCancel;
		private ImgButton btnExternalVPN;
		/// <summary>
		/// The connections behind the grid; rows are matched back to it by name, and it is replaced
		/// when ExternalVPNData comes back longer.
		/// </summary>
		private RasConnData[] data;
		private ZMContextMenu zmVPNContextMenu;
		private MenuItem menuItemDefault;
		/// <summary>
		/// Name of the row last right-clicked, or empty; set by the MouseDown handler and read by
		/// the Set Default menu item.
		/// </summary>
		private string m_contextVPNName;
		/// <summary>
		/// Static, so it outlives any one dialog; btnExternalVPN_Click reads it after
		/// frmExternalVPN closes.
		/// </summary>
		private static RasConnData[] externalvpndata;
		public static RasConnData[] ExternalVPNData
		{
			get	
			{
				return externalvpndata; 
			}
			set	
			{
				externalvpndata = value;
			}
		}
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public frmVPNConns()
		{
		}
		public frmVPNConns(RasConnData[] rasData)
		{
			// The controls must exist before the grid settings and CreateGridSource below run.
			InitializeComponent();
			data = rasData;
			GUIFuncLib.initDialogImages(this, true);
			
			GUIFuncLib.initImgButton28(btnOk);
			GUIFuncLib.initImgButton28(btnExternalVPN);
			GUIFuncLib.initImgButton28(imgButtonCancel);
			this.Icon = GUIFuncLib.ActiveSkin.IMAGES_ICON;
			zmAdvanceDataGrid1.BackColor = GUIFuncLib.ActiveSkin.COLORS_FILL_PANEL_HEADER_BACKGROUND;
			zmAdvanceDataGrid1.Font = GUIFuncLib.ActiveSkin.FONTS_DATA;
			
			zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeCell = SelectType.None;
			zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeCol = SelectType.None;
			zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeGroupByRow = SelectType.None;

			zmAdvanceDataGrid1.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
			zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeRow = SelectType.Single;
			zmAdvanceDataGrid1.DisplayLayout.Override.SelectedRowAppearance.BackColor=GUIFuncLib.ActiveSkin.COLORS_FILL_PANEL_HEADER_BACKGROUND;
			zmAdvanceDataGrid1.DisplayLayout.Override.SelectedRowAppearance.ForeColor=Color.Black;
			
			this.Text=GUIFuncLib.ActiveLang.getString(Common.FormTitle_AvailableVPNConnection);

			zmAdvanceDataGrid1.Font=GUIFuncLib.ActiveSkin.FONTS_DATA;
			btnOk.Caption="&Ok";
			imgButtonCancel.Caption="&Cancel";
			btnExternalVPN.Caption="&External VPN Client";
			CreateGridSource();
			if(zmAdvanceDataGrid1.Rows.Count>0)
				zmAdvanceDataGrid1.Rows[0].Selected=true;
			// Resetting the shared result here means a dialog closed without a match leaves
			// ConnectionName null, which VPN.PerformAct reads as no selection.
			VPN.objRasConnData=new RasConnData();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Connection Name");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Domain");
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this.flexInfoArcCaption1 = new flexInfoArcCaption();
			this.zmAdvanceDataGrid1 = new ZMAdvanceDataGrid();
			this.btnOk = new ImgButton();
			this.btnExternalVPN = new ImgButton();
			this.imgButtonCancel = new ImgButton();
			this.zmVPNContextMenu = new ZMContextMenu();
			this.menuItemDefault = new System.Windows.Forms.MenuItem();
			this.flexInfoArcCaption1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.zmAdvanceDataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// flexInfoArcCaption1
			// 
			this.flexInfoArcCaption1.Controls.Add(this.zmAdvanceDataGrid1);
			this.flexInfoArcCaption1.HeaderCaptionImage = null;
			this.flexInfoArcCaption1.HeaderCaptionText = null;
			this.flexInfoArcCaption1.Location = new System.Drawing.Point(8, 8);
			this.flexInfoArcCaption1.Name = "flexInfoArcCaption1";
			this.flexInfoArcCaption1.Size = new System.Drawing.Size(496, 360);
			this.flexInfoArcCaption1.TabIndex = 1;
			// 
			// zmAdvanceDataGrid1
			// 
			this.zmAdvanceDataGrid1.ContextMenu = this.zmVPNContextMenu;
			ultraGridColumn1.AutoEdit = false;
			ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
			ultraGridColumn1.Header.VisiblePosition = 0;
			ultraGridColumn1.Width = 189;
			ultraGridColumn2.AutoEdit = false;
			ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.ActivateOnly;
			ultraGridColumn2.Header.VisiblePosition = 1;
			ultraGridColumn2.Width = 286;
			ultraGridBand1.Columns.AddRange(new object[] {
															 ultraGridColumn1,
															 ultraGridColumn2});
			this.zmAdvanceDataGrid1.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
			this.zmAdvanceDataGrid1.DisplayLayout.MaxRowScrollRegions = 1;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.AllowColSizing = Infragistics.Win.UltraWinGrid.AllowColSizing.None;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.AllowRowFiltering = Infragistics.Win.DefaultableBoolean.False;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.CellPadding = 0;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.FixedRowIndicator = Infragistics.Win.UltraWinGrid.FixedRowIndicator.None;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
			appearance1.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
			this.zmAdvanceDataGrid1.DisplayLayout.Override.SelectedRowAppearance = appearance1;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeGroupByRow = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.zmAdvanceDataGrid1.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
			this.zmAdvanceDataGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.zmAdvanceDataGrid1.Location = new System.Drawing.Point(9, 8);
			this.zmAdvanceDataGrid1.Name = "zmAdvanceDataGrid1";
			this.zmAdvanceDataGrid1.Size = new System.Drawing.Size(476, 344);
			this.zmAdvanceDataGrid1.TabIndex = 1;
			this.zmAdvanceDataGrid1.DoubleClick += new System.EventHandler(this.zmAdvanceDataGrid1_DoubleClick);
			this.zmAdvanceDataGrid1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.zmAdvanceDataGrid1_MouseDown);
			// 
			// btnOk
			// 
			this.btnOk.AutoSize = false;
			this.btnOk.Caption = "";
			this.btnOk.CaptionAlignment = false;
			this.btnOk.CaptionAtBottom = false;
			this.btnOk.ImageOff = null;
			this.btnOk.ImageOn = null;
			this.btnOk.Location = new System.Drawing.Point(312, 384);
			this.btnOk.Name = "btnOk";
			this.btnOk.ShowFocusRect = false;
			this.btnOk.Size = new System.Drawing.Size(90, 24);
			this.btnOk.TabIndex = 2;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnExternalVPN
			// 
			this.btnExternalVPN.AutoSize = false;
			this.btnExternalVPN.Caption = "";
			this.btnExternalVPN.CaptionAlignment = false;
			this.btnExternalVPN.CaptionAtBottom = false;
			this.btnExternalVPN.ImageOff = null;
			this.btnExternalVPN.ImageOn = null;
			this.btnExternalVPN.Location = new System.Drawing.Point(152, 384);
			this.btnExternalVPN.Name = "btnExternalVPN";
			this.btnExternalVPN.ShowFocusRect = false;
			this.btnExternalVPN.Size = new System.Drawing.Size(150, 24);
			this.btnExternalVPN.TabIndex = 3;
			this.btnExternalVPN.Click += new System.EventHandler(this.btnExternalVPN_Click);
			// 
			// imgButtonCancel
			// 
			this.imgButtonCancel.AutoSize = false;
			this.imgButtonCancel.Caption = "";
			this.imgButtonCancel.CaptionAlignment = false;
			this.imgButtonCancel.CaptionAtBottom = false;
			this.imgButtonCancel.ImageOff = null;
			this.imgButtonCancel.ImageOn = null;
			this.imgButtonCancel.Location = new System.Drawing.Point(408, 384);
			this.imgButtonCancel.Name = "imgButtonCancel";
			this.imgButtonCancel.ShowFocusRect = false;
			this.imgButtonCancel.Size = new System.Drawing.Size(88, 24);
			this.imgButtonCancel.TabIndex = 3;
			this.imgButtonCancel.Click += new System.EventHandler(this.imgButtonCancel_Click);
			// 
			// zmVPNContextMenu
			// 
			this.zmVPNContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.menuItemDefault});
			// 
			// menuItemDefault
			// 
			this.menuItemDefault.Checked = true;
			this.menuItemDefault.Index = 0;
			this.menuItemDefault.Text = GUIFuncLib.ActiveLang.getString(Common.MenuItem_SetDefault);
			this.menuItemDefault.Click += new System.EventHandler(this.menuItemDefault_Click);
			// 
			// frmVPNConns
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 422);
			this.Controls.Add(this.btnExternalVPN);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.imgButtonCancel);
			this.Controls.Add(this.flexInfoArcCaption1);
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimizeBox = false;
			this.Name = "frmVPNConns";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "frmVPNConns";
			this.flexInfoArcCaption1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.zmAdvanceDataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds the grid's DataTable from data on each call. IsDefault is true for the row
		/// whose name equals the AutoDial DefaultInternet value; if that key is missing, the null
		/// key throws inside the inner try, the error is logged and no row is flagged. Entries with
		/// a null name, such as the spare array slots, are skipped.
		/// </summary>
		private void CreateGridSource()
		{
			try
			{
				
				string strDefaultVPN=string.Empty;
				DataTable dt=new DataTable();
				dt.Columns.Add("Connection Name",typeof(string));
				dt.Columns.Add("Domain",typeof(string));
				dt.Columns.Add("IsDefault",typeof(bool));
				DataRow row;
				//Added for Default VPN
				try
				{
					RegistryKey CSKey=Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\RAS AutoDial\Default");
					if(CSKey.GetValue("DefaultInternet")!=null)
						strDefaultVPN=CSKey.GetValue("DefaultInternet").ToString();
					CSKey.Close();
				}
				catch(Exception ex)
				{
					BugsHandler.Instance.Log(ex,"CyreZo");
				}
				//End
				foreach(RasConnData rasData in data)
				{
					if(rasData.ConnectionName!=null)
						if(rasData.DeviceName.ToLower().IndexOf("vpn")>=0 || rasData.conType==VPNConnectionType.External)
					{
						row=dt.NewRow();
						row["Connection Name"]=rasData.ConnectionName;
						row["Domain"]=rasData.PhoneNumber;
						if(strDefaultVPN==rasData.ConnectionName)
							row["IsDefault"]=true;
						else
							row["IsDefault"]=false;
						dt.Rows.Add(row);
					}
				}
				zmAdvanceDataGrid1.DataSource=dt;
			}
			catch(Exception ex)
			{
				BugsHandler.Instance.Log(ex,"CyreZo");
			}
		}

		private void imgButtonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Takes the first data entry whose name equals the active row's Connection Name cell; with
		/// no active row or no match, nothing is stored or saved and the dialog just closes.
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			if(data!=null && data.Length>0)
			{
				for(int count=0;count<data.Length;count++ )
				{
					if(zmAdvanceDataGrid1.ActiveRow!=null && data[count].ConnectionName==zmAdvanceDataGrid1.ActiveRow.Cells["Connection Name"].Value.ToString())
					{
						VPN.objRasConnData=data[count];
						// Saving the name lets VPNHandler.SelectDefaultVPN return this connection
						// on a later SELECT_DEFAULT request.
						SetDefaultVPN(data[count].ConnectionName);
						break;
					}
				}
			}
			this.Close();
		}

		private void zmAdvanceDataGrid1_DoubleClick(object sender, System.EventArgs e)
		{
			btnOk_Click(sender,e);
		}

		/// <summary>
		/// The grid is rebuilt only when ExternalVPNData is longer than the current array after the
		/// external dialog closes, e.g. 6 entries against 5.
		/// </summary>
		private void btnExternalVPN_Click(object sender, System.EventArgs e)
		{
			int tmpexternalgridlength=data.Length;
			try
			{
				frmExternalVPN objexternalvpn=new frmExternalVPN(data);
				objexternalvpn.ShowDialog(this);
				if(tmpexternalgridlength<frmVPNConns.ExternalVPNData.Length)
				{
					data=frmVPNConns.ExternalVPNData;
					this.CreateGridSource();
				}
					     
			}
			catch(Exception ex)
			{
					
				BugsHandler.Instance.Log(ex,"CyreZo");
			}
		}

		private void zmAdvanceDataGrid1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Cleared on every mouse down, so a right-click away from a row leaves no name for
				// the menu item to write.
				m_contextVPNName=string.Empty;
				if(e.Button==System.Windows.Forms.MouseButtons.Right)
				{
					// The hit test finds the grid element under the cursor; only a row element
					// yields a name, taken from its cell's OriginalValue.
					Infragistics.Win.UIElement UIE=zmAdvanceDataGrid1.DisplayLayout.UIElement.ElementFromPoint(new Point(e.X,e.Y));
					if(UIE!=null && UIE.SelectableItem!=null && UIE.SelectableItem.GetType()==typeof(Infragistics.Win.UltraWinGrid.UltraGridRow))
					{
						Infragistics.Win.UltraWinGrid.UltraGridRow row=(Infragistics.Win.UltraWinGrid.UltraGridRow)UIE.SelectableItem;
						m_contextVPNName=(string)row.Cells["Connection Name"].OriginalValue;
					}
				}
			}
			catch(Exception ex)
			{
				BugsHandler.Instance.Log(ex, "CyreZo");
			}
		}

		private void menuItemDefault_Click(object sender, System.EventArgs e)
		{
			try
			{
				// This writes the Windows AutoDial default, the value CreateGridSource marks, only
				// when the right-click hit a row; if the key does not exist, regKey is null and the
				// error is only logged.
				RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\RAS AutoDial\Default", true);
				if(m_contextVPNName!=string.Empty)
					regKey.SetValue("DefaultInternet",m_contextVPNName);
				regKey.Close();
			}
			catch(Exception ex)
			{
				BugsHandler.Instance.Log(ex,"CyreZo");
			}
		}
		/// <summary>
		/// Opens Software\CyreZo for writing. When the key is absent it is created, the key
		/// CreateSubKey returns is closed at once, and the key is reopened writable; failures are
		/// only logged.
		/// </summary>
		private void SetDefaultVPN(string strName)
		{
			try
			{
				RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\CyreZo",true);
				if(regKey==null)
				{
					Registry.CurrentUser.CreateSubKey(@"Software\CyreZo").Close();
					regKey = Registry.CurrentUser.OpenSubKey(@"Software\CyreZo",true);
				}
				regKey.SetValue("VPNDefault",strName);
				regKey.Close();
			}
			catch(Exception ex)
			{
				BugsHandler.Instance.Log(ex,"CyreZo");
			}
		}
	}
}
