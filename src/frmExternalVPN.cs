/*
 * A dialog that collects a connection name and a dialer executable path and registers them as an
 * external VPN connection. The constructor takes the existing connection array. Ok validates both
 * fields, then builds a copy of that array with the new entry appended. It also adds a matching
 * account to the critical data, saves that data, and passes the extended array to frmVPNConns
 * before closing. Select Dialer fills the path box from a file dialog, and Cancel only closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CyreZo
{
	public class frmExternalVPN : MelsatiaGUILib.RoundForm
	{
		private flexInfoArcCaption flexInfoArcCaption1;
		private ImgButton imgButtonOk;
		private ImgButton imgButtonCancel;
		private System.Windows.Forms.TextBox txtConnectionName;
		private System.Windows.Forms.Label lblConName;
		private ImgButton imgButtonExeFilePath;
		private System.Windows.Forms.OpenFileDialog dlgOpenFile;
		private System.Windows.Forms.Label lblDialerPath;
		private System.Windows.Forms.TextBox txtVPNExe;
		/// <summary>
		/// Filled only on a successful Ok, with one more element than data.
		/// </summary>
		private RasConnData[] externalvpndata;
		private RasConnData[] data;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmExternalVPN(RasConnData[] rasdata)
		{
			InitializeComponent();
			// The array must not be null, because Ok reads data.Length to size and index the new
			// array.
			data=rasdata;
			GUIFuncLib.initDialogImages(this,true);			
			GUIFuncLib.initImgButton28(this.imgButtonExeFilePath);
			GUIFuncLib.initImgButton28(this.imgButtonOk);
			GUIFuncLib.initImgButton28(this.imgButtonCancel);
			// The chained assignment gives both labels and both text boxes the same skin data
			// font.
			this.lblConName.Font=this.txtConnectionName.Font=this.lblDialerPath.Font=this.txtVPNExe.Font=GUIFuncLib.ActiveSkin.FONTS_DATA;
			this.imgButtonExeFilePath.Caption="Select &Dialer";
			this.imgButtonOk.Caption="&Ok";
			this.imgButtonCancel.Caption="&Cancel";
			this.Icon=GUIFuncLib.ActiveSkin.IMAGES_ICON;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.flexInfoArcCaption1 = new CyreZo.flexInfoArcCaption();
			this.lblDialerPath = new System.Windows.Forms.Label();
			this.txtVPNExe = new System.Windows.Forms.TextBox();
			this.lblConName = new System.Windows.Forms.Label();
			this.txtConnectionName = new System.Windows.Forms.TextBox();
			this.imgButtonOk = new CyreZo.ImgButton();
			this.imgButtonExeFilePath = new CyreZo.ImgButton();
			this.imgButtonCancel = new CyreZo.ImgButton();
			this.dlgOpenFile = new System.Windows.Forms.OpenFileDialog();
			this.flexInfoArcCaption1.SuspendLayout();
			this.SuspendLayout();
			// 
			// flexInfoArcCaption1
			// 
			this.flexInfoArcCaption1.Controls.Add(this.lblDialerPath);
			this.flexInfoArcCaption1.Controls.Add(this.txtVPNExe);
			this.flexInfoArcCaption1.Controls.Add(this.lblConName);
			this.flexInfoArcCaption1.Controls.Add(this.txtConnectionName);
			this.flexInfoArcCaption1.HeaderCaptionImage = null;
			this.flexInfoArcCaption1.HeaderCaptionText = null;
			this.flexInfoArcCaption1.Location = new System.Drawing.Point(8, 8);
			this.flexInfoArcCaption1.Name = "flexInfoArcCaption1";
			this.flexInfoArcCaption1.Size = new System.Drawing.Size(328, 104);
			this.flexInfoArcCaption1.TabIndex = 0;
			// 
			// lblDialerPath
			// 
			this.lblDialerPath.AutoSize = true;
			this.lblDialerPath.Location = new System.Drawing.Point(8, 64);
			this.lblDialerPath.Name = "lblDialerPath";
			this.lblDialerPath.Size = new System.Drawing.Size(60, 16);
			this.lblDialerPath.TabIndex = 3;
			this.lblDialerPath.Text = GUIFuncLib.ActiveLang.getString(Common.Label_DialerPath);
			// 
			// txtVPNExe
			// 
			this.txtVPNExe.Location = new System.Drawing.Point(120, 64);
			this.txtVPNExe.Name = "txtVPNExe";
			this.txtVPNExe.Size = new System.Drawing.Size(192, 20);
			this.txtVPNExe.TabIndex = 2;
			this.txtVPNExe.Text = "";
			// 
			// lblConName
			// 
			this.lblConName.AutoSize = true;
			this.lblConName.Location = new System.Drawing.Point(8, 32);
			this.lblConName.Name = "lblConName";
			this.lblConName.Size = new System.Drawing.Size(95, 16);
			this.lblConName.TabIndex = 1;
			this.lblConName.Text = GUIFuncLib.ActiveLang.getString(Common.Label_ConnectionName);
			// 
			// txtConnectionName
			// 
			this.txtConnectionName.Location = new System.Drawing.Point(120, 32);
			this.txtConnectionName.Name = "txtConnectionName";
			this.txtConnectionName.Size = new System.Drawing.Size(192, 20);
			this.txtConnectionName.TabIndex = 0;
			this.txtConnectionName.Text = "";
			// 
			// imgButtonOk
			// 
			this.imgButtonOk.AutoSize = false;
			this.imgButtonOk.Caption = "";
			this.imgButtonOk.CaptionAlignment = false;
			this.imgButtonOk.CaptionAtBottom = false;
			this.imgButtonOk.ImageOff = null;
			this.imgButtonOk.ImageOn = null;
			this.imgButtonOk.Location = new System.Drawing.Point(181, 128);
			this.imgButtonOk.Name = "imgButtonOk";
			this.imgButtonOk.ShowFocusRect = false;
			this.imgButtonOk.Size = new System.Drawing.Size(90, 32);
			this.imgButtonOk.TabIndex = 2;
			this.imgButtonOk.Click += new System.EventHandler(this.imgButtonOk_Click);
			// 
			// imgButtonExeFilePath
			// 
			this.imgButtonExeFilePath.AutoSize = false;
			this.imgButtonExeFilePath.Caption = "";
			this.imgButtonExeFilePath.CaptionAlignment = false;
			this.imgButtonExeFilePath.CaptionAtBottom = false;
			this.imgButtonExeFilePath.ImageOff = null;
			this.imgButtonExeFilePath.ImageOn = null;
			this.imgButtonExeFilePath.Location = new System.Drawing.Point(24, 128);
			this.imgButtonExeFilePath.Name = "imgButtonExeFilePath";
			this.imgButtonExeFilePath.ShowFocusRect = false;
			this.imgButtonExeFilePath.Size = new System.Drawing.Size(140, 32);
			this.imgButtonExeFilePath.TabIndex = 1;
			this.imgButtonExeFilePath.Click += new System.EventHandler(this.imgButtonExeFilePath_Click);
			// 
			// imgButtonCancel
			// 
			this.imgButtonCancel.AutoSize = false;
			this.imgButtonCancel.Caption = "";
			this.imgButtonCancel.CaptionAlignment = false;
			this.imgButtonCancel.CaptionAtBottom = false;
			this.imgButtonCancel.ImageOff = null;
			this.imgButtonCancel.ImageOn = null;
			this.imgButtonCancel.Location = new System.Drawing.Point(288, 128);
			this.imgButtonCancel.Name = "imgButtonCancel";
			this.imgButtonCancel.ShowFocusRect = false;
			this.imgButtonCancel.Size = new System.Drawing.Size(88, 32);
			this.imgButtonCancel.TabIndex = 2;
			this.imgButtonCancel.Click += new System.EventHandler(this.imgButtonCancel_Click);
			// 
			// dlgOpenFile
			// 
			this.dlgOpenFile.AddExtension = false;
			this.dlgOpenFile.DefaultExt = "exe";
			this.dlgOpenFile.Title = "VPN executable file locator";
			// 
			// frmExternalVPN
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 168);
			this.Controls.Add(this.imgButtonExeFilePath);
			this.Controls.Add(this.imgButtonOk);
			this.Controls.Add(this.imgButtonCancel);
			this.Controls.Add(this.flexInfoArcCaption1);
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimizeBox = false;
			this.Name = "frmExternalVPN";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = GUIFuncLib.ActiveLang.getString(Common.FormTitle_ExternalVPNConnection);
			this.flexInfoArcCaption1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void imgButtonOk_Click(object sender, System.EventArgs e)
		{
			if(ValidateForm())
			{
				// For example, with 3 existing connections the new array has 4. Indexes 0 to 2 are
				// copied and the new entry is written at index 3.
				this.externalvpndata=new RasConnData[data.Length+1];
				data.CopyTo(externalvpndata,0);
				externalvpndata[data.Length].ConnectionName=txtConnectionName.Text;
				externalvpndata[data.Length].conType=VPNConnectionType.External;
				externalvpndata[data.Length].DeviceName=this.txtVPNExe.Text;
				externalvpndata[data.Length].PhoneNumber="";
				externalvpndata[data.Length].Domain="";

				MelsatiaLib.ExternalVPN extvpn;
				extvpn=new MelsatiaLib.ExternalVPN();
				extvpn.ConnectionName=txtConnectionName.Text;
				extvpn.ExePath=txtVPNExe.Text;
				GUIFuncLib.DataHandler.CriticalDetails.ExternalVPNAccountsData.Add(extvpn);
				// Saves after the Add so the stored data includes the new account.
				GUIFuncLib.DataHandler.UpdateCriticalData();
			
				// Only set on a validated Ok, so Cancel or a failed check leaves the property
				// untouched.
				frmVPNConns.ExternalVPNData= externalvpndata;
				this.Close();
			}
		}

		private void imgButtonExeFilePath_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.DialogResult dlgresult=this.dlgOpenFile.ShowDialog(this);
			if(dlgresult==System.Windows.Forms.DialogResult.OK)
			{
				// Cancelling the file dialog keeps whatever path was typed before.
				this.txtVPNExe.Text=this.dlgOpenFile.FileName;
			}
		}

		private void imgButtonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		///<summary>
		///This method validates controls in form
		///</summary>
		private bool ValidateForm()
		{
			bool cont=true;
			// Fields are checked in order, and the first empty one shows its message and stops.
			// Whitespace-only text passes.
			if(this.txtConnectionName.Text=="")
			{
				DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.EnterConnectionName),this,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				cont=false;
				return cont;
			}
			
			if(this.txtVPNExe.Text=="")
			{
				DisplayMessage.Show(GUIFuncLib.ActiveLang.getString(Common.SetTheDialerPath),this,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
				cont=false;
				return cont;
			}
			return cont;
		}
	}
}
