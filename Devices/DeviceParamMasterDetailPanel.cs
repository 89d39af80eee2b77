/*
 * Shows a master and a detail drop-down list side by side with a label above each, and limits the
 * detail list to the details linked to the chosen master. The owning DeviceParamMasterDetail calls
 * gCreateControls first, then gFillComboBoxMaster and gFillComboDetail, then the label setters.
 * Each selection change raises peChanged and passes the new choice to that parameter through
 * gParameterControlChanged. A master change also refills the detail list and picks its first
 * entry.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;
using Microsoft.Win32;


namespace Devices
{
	public class DeviceParamMasterDetailPanel : System.Windows.Forms.Panel
	{
		private System.Windows.Forms.ComboBox cmbMaster;
		private System.Windows.Forms.ComboBox cmbDetail;
		private System.Windows.Forms.Label lblMaster;
		private System.Windows.Forms.Label lblDetail;
		/// <summary>
		/// Detail items handed over by gFillComboBoxMaster, which gFillComboDetail filters by the
		/// chosen master.
		/// </summary>
		private SortedList foDetails;
		/// <summary>
		/// Parameter that receives every selection through gParameterControlChanged; set by
		/// gCreateControls.
		/// </summary>
		private DeviceParamMasterDetail foParamLocalCopy;
		public EventHandler peChanged;

		public DeviceParamMasterDetailPanel()
		{
		}

		/// <summary>
		/// Selects the item whose sId equals sSelected; with no match the combo stays unselected.
		/// Setting SelectedIndex raises cmbMaster_SelectedIndexChanged, which already fills the
		/// detail list, and goCreateControl then fills it again with the stored detail id.
		/// </summary>
		public void gFillComboBoxMaster(SortedList oList, string sSelected, SortedList oDetails)
		{
			this.cmbMaster.Items.Clear();
			foDetails = oDetails;
			foreach(ParamItemEx2 oItem in oList.Values)
			{
				this.cmbMaster.Items.Add(oItem);
				if(oItem.sId == sSelected)
					this.cmbMaster.SelectedIndex = cmbMaster.Items.Count-1;
			}			
		}

		/// <summary>
		/// Clears the list and leaves it empty when no master is chosen. With no detail of id
		/// sSelectedId, nothing is selected.
		/// </summary>
		public void gFillComboDetail(string sSelectedId)
		{
			this.cmbDetail.Items.Clear();
			ParamItemEx2 oMaster = (ParamItemEx2)cmbMaster.SelectedItem;
			if(oMaster == null) return;
			string[] sMasters = oMaster.sLink.Split(';');
			// for each Detaileintrag
			foreach(ParamItemEx2 oDetail in foDetails.Values)
			{
				string[] sDetailLinks = oDetail.sLink.Split(';');
				foreach(string sLink in sDetailLinks)
					if(Array.IndexOf(sMasters, sLink)>=0)
					{
						this.cmbDetail.Items.Add(oDetail);
						if(oDetail.sId == sSelectedId)
							this.cmbDetail.SelectedIndex = cmbDetail.Items.Count-1;
						// Stops at the first matching link, so a detail appears at most once even
						// when several of its links match.
						break;
					}
			}			
		}

		/// <summary>
		/// Raises peChanged, clears the stored detail id, then refills the details. When none got
		/// selected it picks the first, which raises cmbDetail_SelectedIndexChanged and stores that
		/// detail.
		/// </summary>
		private void cmbMaster_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Changed(sender, e);
			ParamItemEx2 oItem = (ParamItemEx2)cmbMaster.Items[cmbMaster.SelectedIndex];
			foParamLocalCopy.gParameterControlChanged(this, null);
			if(oItem == null) return;
			gFillComboDetail("");
			if(cmbDetail.Items.Count>0 && cmbDetail.SelectedIndex == -1) 
				this.cmbDetail.SelectedIndex = 0;
		}
		private void cmbDetail_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Changed(sender, e);
			ParamItemEx2 oItem = (ParamItemEx2)cmbDetail.Items[cmbDetail.SelectedIndex];
			foParamLocalCopy.gParameterControlChanged(this, oItem);
		}
		/// <summary>
		/// Empty strings stand for no selection in either combo.
		/// </summary>
		public void gGetData(out string sMaster, out string sDetail)
		{
			sMaster = "";
			sDetail = "";
			ParamItemEx2 oItem;

			if(cmbMaster.SelectedIndex>-1)
			{
				oItem = (ParamItemEx2) cmbMaster.Items[cmbMaster.SelectedIndex];
				if(oItem != null) sMaster = oItem.sId;
			}

			if(cmbDetail.SelectedIndex>-1)
			{
				oItem = (ParamItemEx2) cmbDetail.Items[cmbDetail.SelectedIndex];
				if(oItem != null) sDetail = oItem.sId;
			}
		}
		private void Changed(object sender, System.EventArgs e)
		{
			if(peChanged != null)
				peChanged(this, e);
		}

		/// <summary>
		/// Each half of iWidth holds one combo and its label: for the default 400 both are 192
		/// wide, the master at x 0 and the detail at x 204, with labels at y 4 and combos at y 20.
		/// A nonzero piForceWidth replaces 400.
		/// </summary>
		public void gCreateControls(bool bFirst, bool bForceReadOnly, DeviceParamMasterDetail oLocalCopyParam)
		{
			foParamLocalCopy = oLocalCopyParam;
			int iWidth = 400;
			if(foParamLocalCopy.piForceWidth != 0)
				iWidth = foParamLocalCopy.piForceWidth;
			this.cmbMaster = new ComboBox();
			this.cmbDetail = new ComboBox();
			this.lblMaster = new System.Windows.Forms.Label();
			this.lblDetail = new System.Windows.Forms.Label();
			// Paired with ResumeLayout(false) below, so the controls are placed without a layout
			// pass for each setting.
			SuspendLayout();
			// this.cmbMaster
			this.cmbMaster.Location = new System.Drawing.Point(0, 20);
			this.cmbMaster.Name = "cmbDevice";
			this.cmbMaster.Size = new System.Drawing.Size(iWidth/2-8, 21);
			this.cmbMaster.TabIndex = 1;
			// Attached before any filling, so the selections made by gFillComboBoxMaster already
			// run this handler.
			this.cmbMaster.SelectedIndexChanged += new System.EventHandler(cmbMaster_SelectedIndexChanged);
			this.cmbMaster.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbMaster.Enabled = ! bForceReadOnly;
			// lblMaster
			lblMaster.AutoSize = true;
			lblMaster.FlatStyle = FlatStyle.Flat;
			lblMaster.Location = new System.Drawing.Point(0, 4);
			lblMaster.Name = "lblMaster";
			lblMaster.Size = new System.Drawing.Size(iWidth/2-8, 16);
			lblMaster.TabIndex = 0;
			this.lblDetail.AutoSize = true;
			this.lblDetail.FlatStyle = FlatStyle.Flat;
			this.lblDetail.Location = new System.Drawing.Point((int)(iWidth/2+4), 4);
			this.lblDetail.Name = "lblDetail";
			this.lblDetail.Size = new System.Drawing.Size(iWidth/2-8, 16);
			this.lblDetail.TabIndex = 2;
			// this.cmbDetail
			this.cmbDetail.Location = new System.Drawing.Point((int)(iWidth/2+4), 20);
			this.cmbDetail.Name = "cmbDetail";
			this.cmbDetail.Size = new System.Drawing.Size(iWidth/2-8, 20);
			this.cmbDetail.TabIndex = 3;
			this.cmbDetail.Text = "";
			this.cmbDetail.SelectedIndexChanged += new System.EventHandler(cmbDetail_SelectedIndexChanged);
			this.cmbDetail.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbDetail.Enabled = ! bForceReadOnly;
			// DeviceParamMasterDetailPanel
			this.Controls.Add(this.cmbDetail);
			this.Controls.Add(this.cmbMaster);
			this.Controls.Add(this.lblDetail);
			this.Controls.Add(this.lblMaster);
			ResumeLayout(false);
		}
		private void mLocalize()
		{
		}
		/// <summary>
		/// A null text leaves the label unchanged.
		/// </summary>
		public void gSetMasterLabel(string sText)
		{
			if(sText == null && sText != "")
				return;
			this.lblMaster.Text = sText;
		}
		public void gSetDetailLabel(string sText)
		{
			if(sText == null && sText != "")
				return;
			this.lblDetail.Text = sText;
		}
}
}
