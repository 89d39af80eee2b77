using System;
using Briritor.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Quabemex;

namespace ExConfig
{
    public class frmProjectDifferencies : frmBasicDialog
    {
        string fsMessageLoad;
        private System.Windows.Forms.Panel pnlPanel;
        private System.Windows.Forms.Panel pnlLeft;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlRight;
        private System.Windows.Forms.Panel pnlLeftTop;
        private System.Windows.Forms.Panel pnlRightTop;
        private System.Windows.Forms.Label lblCurrentProject;
        private System.Windows.Forms.Label lblCentralProject;
        private System.Windows.Forms.Label lblCurrentData;
        private System.Windows.Forms.Label lblCentralData;
        private System.Windows.Forms.ListView lvwCurrent;
        private System.Windows.Forms.ListView lvwCentral;
        private System.Windows.Forms.ColumnHeader colCurrent;
        private System.Windows.Forms.ColumnHeader colCentral;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public void gPassData(string sAnotherProjectXml)
        {
            Icon = System.Drawing.SystemIcons.Application;
            colCentral.Text = "Data";
            colCurrent.Text = "Data";
            this.Text = fsMessageLoad;
            mDisplayCurrentProjectData();
            mDisplayAnotherProjectData(sAnotherProjectXml);
        }
        private void mDisplayCurrentProjectData()
        {
            lblCurrentData.Text = Globals.poProject.psModifiedDateTime;
            ListViewItem oItem;
            foreach(Devices.Device oDevice in Globals.poDevices)
            {
                oItem = new ListViewItem(oDevice.psName);
                lvwCurrent.Items.Add(oItem);
            }
        }
        private void mDisplayAnotherProjectData(string sProjectXml)
        {
            XmlDocument xmlDoc;
            xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.LoadXml(sProjectXml);
                lblCentralData.Text = "???";
                XmlNode oNodeProperties, oNodeProject;
                oNodeProperties = xmlDoc.DocumentElement[CProject.csXmlPropertiesNode];
                if(oNodeProperties != null)
                {
                    oNodeProject = oNodeProperties[CProject.csXmlProjectNode];
                    if(oNodeProject != null)
                    {
                        lblCentralData.Text = Lib.gsXmlNodeAttr(oNodeProject, CProject.csXmlModifiedNode, CProject.csXmlAttrDateTime);
                    }
                }

                XmlNode oNode;
                oNode = xmlDoc.DocumentElement[Devices.DeviceList.csDevicesRoot];
                if(oNode == null)
                    return;
                string s;
                ListViewItem oItem;
                foreach(XmlNode oNode2 in oNode)
                {
                    if(oNode2.Name != "device") continue;
                    s = Lib.gsXmlAttr(oNode2, "name");
                    if(s == null) continue;
                    oItem = new ListViewItem(s);
                    lvwCentral.Items.Add(oItem);
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// lokalisiert die Controls auf der Form
        /// </summary>
        protected override void mLocalize()
        {
            base.mLocalize();
            Localizer.gLocalize(135, 101, this);
            Localizer.gLocalize(135, 102, lblCurrentProject);
            Localizer.gLocalize(135, 103, lblCentralProject);
            fsMessageLoad = Localizer.gsText(1000, 176, fsMessageLoad);
        }
        /// <summary>
        /// InitializeComponent initiiert die Komponenten
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlPanel = new System.Windows.Forms.Panel();
            this.pnlRight = new System.Windows.Forms.Panel();
            this.lvwCentral = new System.Windows.Forms.ListView();
            this.colCentral = new System.Windows.Forms.ColumnHeader();
            this.pnlRightTop = new System.Windows.Forms.Panel();
            this.lblCentralData = new System.Windows.Forms.Label();
            this.lblCentralProject = new System.Windows.Forms.Label();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.lvwCurrent = new System.Windows.Forms.ListView();
            this.colCurrent = new System.Windows.Forms.ColumnHeader();
            this.pnlLeftTop = new System.Windows.Forms.Panel();
            this.lblCurrentData = new System.Windows.Forms.Label();
            this.lblCurrentProject = new System.Windows.Forms.Label();
            this.pnlPanel.SuspendLayout();
            this.pnlRight.SuspendLayout();
            this.pnlRightTop.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.pnlLeftTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(554, 352);
            this.btnCancel.Name = "btnCancel";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(474, 352);
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // pnlPanel
            // 
            this.pnlPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Left);
            this.pnlPanel.Controls.Add(this.pnlRight);
            this.pnlPanel.Controls.Add(this.splitter1);
            this.pnlPanel.Controls.Add(this.pnlLeft);
            this.pnlPanel.Location = new System.Drawing.Point(0, 0);
            this.pnlPanel.Name = "pnlPanel";
            this.pnlPanel.Size = new System.Drawing.Size(634, 344);
            this.pnlPanel.TabIndex = 7;
            // 
            // pnlRight
            // 
            this.pnlRight.Controls.Add(this.lvwCentral);
            this.pnlRight.Controls.Add(this.pnlRightTop);
            this.pnlRight.Dock = DockStyle.Fill;
            this.pnlRight.Location = new System.Drawing.Point(328, 0);
            this.pnlRight.Name = "pnlRight";
            this.pnlRight.Size = new System.Drawing.Size(306, 344);
            this.pnlRight.TabIndex = 2;
            // 
            // lvwCentral
            // 
            this.lvwCentral.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCentral});
            this.lvwCentral.Dock = DockStyle.Fill;
            this.lvwCentral.HideSelection = false;
            this.lvwCentral.Location = new System.Drawing.Point(0, 56);
            this.lvwCentral.MultiSelect = false;
            this.lvwCentral.Name = "lvwCentral";
            this.lvwCentral.Size = new System.Drawing.Size(306, 288);
            this.lvwCentral.TabIndex = 1;
            this.lvwCentral.View = System.Windows.Forms.View.Details;
            this.colCentral.Width = 302;
            // 
            // pnlRightTop
            // 
            this.pnlRightTop.Controls.Add(this.lblCentralData);
            this.pnlRightTop.Controls.Add(this.lblCentralProject);
            this.pnlRightTop.Dock = DockStyle.Top;
            this.pnlRightTop.Location = new System.Drawing.Point(0, 0);
            this.pnlRightTop.Name = "pnlRightTop";
            this.pnlRightTop.Size = new System.Drawing.Size(306, 56);
            this.pnlRightTop.TabIndex = 0;
            // 
            // lblCentralData
            // 
            this.lblCentralData.AutoSize = true;
            this.lblCentralData.FlatStyle = FlatStyle.Flat;
            this.lblCentralData.Location = new System.Drawing.Point(8, 32);
            this.lblCentralData.Name = "lblCentralData";
            this.lblCentralData.Size = new System.Drawing.Size(35, 16);
            this.lblCentralData.TabIndex = 1;
            this.lblCentralData.Text = "label2";
            // 
            // lblCentralProject
            // 
            this.lblCentralProject.AutoSize = true;
            this.lblCentralProject.FlatStyle = FlatStyle.Flat;
            this.lblCentralProject.Location = new System.Drawing.Point(8, 8);
            this.lblCentralProject.Name = "lblCentralProject";
            this.lblCentralProject.Size = new System.Drawing.Size(78, 16);
            this.lblCentralProject.TabIndex = 0;
            this.lblCentralProject.Text = "Central project";
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(320, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(8, 344);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // pnlLeft
            // 
            this.pnlLeft.Controls.Add(this.lvwCurrent);
            this.pnlLeft.Controls.Add(this.pnlLeftTop);
            this.pnlLeft.Dock = DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(320, 344);
            this.pnlLeft.TabIndex = 0;
            // 
            // lvwCurrent
            // 
            this.lvwCurrent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCurrent});
            this.lvwCurrent.Dock = DockStyle.Fill;
            this.lvwCurrent.Location = new System.Drawing.Point(0, 56);
            this.lvwCurrent.Name = "lvwCurrent";
            this.lvwCurrent.Size = new System.Drawing.Size(320, 288);
            this.lvwCurrent.TabIndex = 1;
            this.lvwCurrent.View = System.Windows.Forms.View.Details;
            this.colCurrent.Width = 316;
            // 
            // pnlLeftTop
            // 
            this.pnlLeftTop.Controls.Add(this.lblCurrentData);
            this.pnlLeftTop.Controls.Add(this.lblCurrentProject);
            this.pnlLeftTop.Dock = DockStyle.Top;
            this.pnlLeftTop.Location = new System.Drawing.Point(0, 0);
            this.pnlLeftTop.Name = "pnlLeftTop";
            this.pnlLeftTop.Size = new System.Drawing.Size(320, 56);
            this.pnlLeftTop.TabIndex = 0;
            // 
            // lblCurrentData
            // 
            this.lblCurrentData.AutoSize = true;
            this.lblCurrentData.FlatStyle = FlatStyle.Flat;
            this.lblCurrentData.Location = new System.Drawing.Point(8, 32);
            this.lblCurrentData.Name = "lblCurrentData";
            this.lblCurrentData.Size = new System.Drawing.Size(35, 16);
            this.lblCurrentData.TabIndex = 1;
            this.lblCurrentData.Text = "label1";
            // 
            // lblCurrentProject
            // 
            this.lblCurrentProject.AutoSize = true;
            this.lblCurrentProject.FlatStyle = FlatStyle.Flat;
            this.lblCurrentProject.Location = new System.Drawing.Point(8, 8);
            this.lblCurrentProject.Name = "lblCurrentProject";
            this.lblCurrentProject.Size = new System.Drawing.Size(79, 16);
            this.lblCurrentProject.TabIndex = 0;
            this.lblCurrentProject.Text = "Current project";
            // 
            // frmProjectDifferencies
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(634, 383);
            this.Controls.Add(this.pnlPanel);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.Name = "frmProjectDifferencies";
            this.Text = "Project Differencies";
            this.Controls.SetChildIndex(this.pnlPanel, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.pnlPanel.ResumeLayout(false);
            this.pnlRight.ResumeLayout(false);
            this.pnlRightTop.ResumeLayout(false);
            this.pnlLeft.ResumeLayout(false);
            this.pnlLeftTop.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region Click-Events
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        #endregion
    }
}
