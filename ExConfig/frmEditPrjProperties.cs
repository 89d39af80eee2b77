/*
 * Shows the properties of one CProject in a dialog and lets the user edit them: name, description
 * and the installer's contact details, with the creation and modification stamps and the project
 * mode shown read-only. The caller hands over the project with gPassData before showing the form.
 * Load copies the project's values into the text boxes. OK checks that the name is not blank,
 * writes the edited boxes back into that same project object and closes with DialogResult.OK.
 * Cancel writes nothing back. Each editable box reports edits through mChanged, and mLocalize
 * replaces the texts from catalog 122.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Briritor.Data;
using Quabemex;

namespace ExConfig
{
    public class frmEditPrjProperties : frmBasicDialog
    {
        private TextBox edtUrl;
        private Label lblUrl;
        private TextBox edtMail;
        private Label lblMail;
        private TextBox edtFax;
        private Label lblFax;
        private TextBox edtPhone;
        private Label lblPhone;
        private TextBox edtContact;
        private Label lblContact;
        private TextBox edtCity;
        private Label lblCity;
        private TextBox edtZipCode;
        private Label lblZipCode;
        private TextBox edtStreet;
        private Label lblStreet;
        private TextBox edtManufacturer;
        private Label lblManufacturer;
        private TabControl tabProject;
        private TabPage tsInstaller;
        private TextBox edtProjectMode;
        private Label lblProjectMode;
        private TextBox edtDescription;
        private Label lblDescription;
        private TextBox edtName;
        private Label lblName;
        private TextBox edtCreatedUser;
        private Label lblCreateUser;
        private TextBox edtCreatedDateTime;
        private Label lblCreatedDateTime;
        private TextBox edtModifiedUser;
        private Label lblModifiedUser;
        private TextBox edtModifiedDatetime;
        private Label lblModifiedDate;

        public const string csXMLProjectPropertiesNode = "properties";
        private IContainer components;

        /// <summary>
        /// Static, so every instance shares these mode captions; mLocalize overwrites them with
        /// localized text each time a dialog is localized.
        /// </summary>
        private static string fsProjectModeDemo = "demo";
        private static string fsProjectModeReal = "real";
        /// <summary>
        /// Format string for the overwrite question in msGetFileName, with {0} taking the file
        /// name; it is only filled from catalog 1000 in mLocalize.
        /// </summary>
        private static string fsMsgFileExist;

        /// <summary>
        /// Activated fires every time the form regains focus, so this flag limits the
        /// first-activation setup to a single run.
        /// </summary>
        private bool fbActivated;

        private bool fbNewProject;
        private bool fbReadOnly;

        /// <summary>
        /// The caller's project object itself; mSaveToProject writes into it directly, so nothing
        /// is copied back on OK.
        /// </summary>
        private CProject foProject;

        public frmEditPrjProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the form loads, because the Load handler reads foProject; a null
        /// project would fail there. bReadOnly only touches the user-editable boxes, because the
        /// stamp and mode boxes are already read-only from InitializeComponent.
        /// </summary>
        public void gPassData(bool bNewProject, CProject oProject, bool bReadOnly)
        {
            //   Passed have to be saved because we dont want to discard wehn
            //   called Cancel
            foProject = oProject;
            fbNewProject = bNewProject;
            fbReadOnly = bReadOnly;

            edtName.ReadOnly = bReadOnly;
            edtDescription.ReadOnly = bReadOnly;
            edtManufacturer.ReadOnly = bReadOnly;
            edtUrl.ReadOnly = bReadOnly;
            edtStreet.ReadOnly = bReadOnly;
            edtCity.ReadOnly = bReadOnly;
            edtZipCode.ReadOnly = bReadOnly;
            edtMail.ReadOnly = bReadOnly;
            edtContact.ReadOnly = bReadOnly;
            edtPhone.ReadOnly = bReadOnly;
            edtFax.ReadOnly = bReadOnly;
        }
        #region Become
        /// <summary>
        /// Designer layout: the top area holds name, mode, stamps and description, and the
        /// Installer tab holds the contact boxes. Most contact boxes share the
        /// edtPhone_TextChanged_1 handler.
        /// </summary>
        private void InitializeComponent()
        {
            tabProject = new TabControl();
            tsInstaller = new TabPage();
            edtUrl = new TextBox();
            lblUrl = new Label();
            edtMail = new TextBox();
            lblMail = new Label();
            edtFax = new TextBox();
            lblFax = new Label();
            edtPhone = new TextBox();
            lblPhone = new Label();
            edtContact = new TextBox();
            lblContact = new Label();
            edtCity = new TextBox();
            lblCity = new Label();
            edtZipCode = new TextBox();
            lblZipCode = new Label();
            edtStreet = new TextBox();
            lblStreet = new Label();
            edtManufacturer = new TextBox();
            lblManufacturer = new Label();
            edtModifiedUser = new TextBox();
            lblModifiedUser = new Label();
            edtModifiedDatetime = new TextBox();
            lblModifiedDate = new Label();
            edtCreatedUser = new TextBox();
            lblCreateUser = new Label();
            edtCreatedDateTime = new TextBox();
            lblCreatedDateTime = new Label();
            edtProjectMode = new TextBox();
            lblProjectMode = new Label();
            edtDescription = new TextBox();
            lblDescription = new Label();
            edtName = new TextBox();
            lblName = new Label();

            tabProject.SuspendLayout();
            tsInstaller.SuspendLayout();
            SuspendLayout();
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(376, 488);
            btnCancel.Name = "btnCancel";
            btnCancel.TabIndex = 16;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(296, 488);
            btnOK.Name = "btnOK";
            btnOK.TabIndex = 15;
            btnOK.Click += new System.EventHandler(btnOK_Click);
            // 
            // tabProject
            // 
            tabProject.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabProject.Controls.Add(tsInstaller);
            tabProject.Location = new System.Drawing.Point(4, 240);
            tabProject.Name = "tabProject";
            tabProject.SelectedIndex = 0;
            tabProject.Size = new System.Drawing.Size(448, 240);
            tabProject.TabIndex = 14;
            // 
            // tsInstaller
            // 
            tsInstaller.Controls.Add(edtUrl);
            tsInstaller.Controls.Add(lblUrl);
            tsInstaller.Controls.Add(edtMail);
            tsInstaller.Controls.Add(lblMail);
            tsInstaller.Controls.Add(edtFax);
            tsInstaller.Controls.Add(lblFax);
            tsInstaller.Controls.Add(edtPhone);
            tsInstaller.Controls.Add(lblPhone);
            tsInstaller.Controls.Add(edtContact);
            tsInstaller.Controls.Add(lblContact);
            tsInstaller.Controls.Add(edtCity);
            tsInstaller.Controls.Add(lblCity);
            tsInstaller.Controls.Add(edtZipCode);
            tsInstaller.Controls.Add(lblZipCode);
            tsInstaller.Controls.Add(edtStreet);
            tsInstaller.Controls.Add(lblStreet);
            tsInstaller.Controls.Add(edtManufacturer);
            tsInstaller.Controls.Add(lblManufacturer);
            tsInstaller.Location = new System.Drawing.Point(4, 22);
            tsInstaller.Name = "tsInstaller";
            tsInstaller.Size = new System.Drawing.Size(440, 214);
            tsInstaller.TabIndex = 1;
            tsInstaller.Text = "Installer";
            // 
            // edtUrl
            // 
            edtUrl.Location = new System.Drawing.Point(220, 24);
            edtUrl.Name = "edtUrl";
            edtUrl.Size = new System.Drawing.Size(212, 20);
            edtUrl.TabIndex = 3;
            edtUrl.Text = "";
            edtUrl.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblUrl
            // 
            lblUrl.AutoSize = true;
            lblUrl.Location = new System.Drawing.Point(220, 8);
            lblUrl.Name = "lblUrl";
            lblUrl.Size = new System.Drawing.Size(27, 16);
            lblUrl.TabIndex = 2;
            lblUrl.Text = "URL";
            lblUrl.Click += new System.EventHandler(lblUrl_Click);
            // 
            // edtMail
            // 
            edtMail.Location = new System.Drawing.Point(8, 144);
            edtMail.Name = "edtMail";
            edtMail.Size = new System.Drawing.Size(208, 20);
            edtMail.TabIndex = 11;
            edtMail.Text = "";
            edtMail.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblMail
            // 
            lblMail.AutoSize = true;
            lblMail.Location = new System.Drawing.Point(8, 128);
            lblMail.Name = "lblMail";
            lblMail.Size = new System.Drawing.Size(25, 16);
            lblMail.TabIndex = 10;
            lblMail.Text = "Mail";
            // 
            // edtFax
            // 
            edtFax.Location = new System.Drawing.Point(220, 184);
            edtFax.Name = "edtFax";
            edtFax.Size = new System.Drawing.Size(212, 20);
            edtFax.TabIndex = 17;
            edtFax.Text = "";
            edtFax.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblFax
            // 
            lblFax.AutoSize = true;
            lblFax.Location = new System.Drawing.Point(220, 168);
            lblFax.Name = "lblFax";
            lblFax.Size = new System.Drawing.Size(23, 16);
            lblFax.TabIndex = 16;
            lblFax.Text = "Fax";
            // 
            // edtPhone
            // 
            edtPhone.Location = new System.Drawing.Point(8, 184);
            edtPhone.Name = "edtPhone";
            edtPhone.Size = new System.Drawing.Size(208, 20);
            edtPhone.TabIndex = 15;
            edtPhone.Text = "";
            edtPhone.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblPhone
            // 
            lblPhone.AutoSize = true;
            lblPhone.Location = new System.Drawing.Point(8, 168);
            lblPhone.Name = "lblPhone";
            lblPhone.Size = new System.Drawing.Size(37, 16);
            lblPhone.TabIndex = 14;
            lblPhone.Text = "Phone";
            // 
            // edtContact
            // 
            edtContact.Location = new System.Drawing.Point(220, 144);
            edtContact.Name = "edtContact";
            edtContact.Size = new System.Drawing.Size(212, 20);
            edtContact.TabIndex = 13;
            edtContact.Text = "";
            edtContact.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblContact
            // 
            lblContact.AutoSize = true;
            lblContact.Location = new System.Drawing.Point(220, 128);
            lblContact.Name = "lblContact";
            lblContact.Size = new System.Drawing.Size(43, 16);
            lblContact.TabIndex = 12;
            lblContact.Text = "Contact";
            // 
            // edtCity
            // 
            edtCity.Location = new System.Drawing.Point(220, 64);
            edtCity.Name = "edtCity";
            edtCity.Size = new System.Drawing.Size(212, 20);
            edtCity.TabIndex = 7;
            edtCity.Text = "";
            edtCity.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblCity
            // 
            lblCity.AutoSize = true;
            lblCity.Location = new System.Drawing.Point(220, 48);
            lblCity.Name = "lblCity";
            lblCity.Size = new System.Drawing.Size(24, 16);
            lblCity.TabIndex = 6;
            lblCity.Text = "City";
            // 
            // edtZipCode
            // 
            edtZipCode.Location = new System.Drawing.Point(220, 104);
            edtZipCode.Name = "edtZipCode";
            edtZipCode.Size = new System.Drawing.Size(104, 20);
            edtZipCode.TabIndex = 9;
            edtZipCode.Text = "";
            edtZipCode.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblZipCode
            // 
            lblZipCode.AutoSize = true;
            lblZipCode.Location = new System.Drawing.Point(220, 88);
            lblZipCode.Name = "lblZipCode";
            lblZipCode.Size = new System.Drawing.Size(48, 16);
            lblZipCode.TabIndex = 8;
            lblZipCode.Text = "Zip code";
            // 
            // edtStreet
            // 
            edtStreet.Location = new System.Drawing.Point(8, 64);
            edtStreet.Name = "edtStreet";
            edtStreet.Size = new System.Drawing.Size(208, 20);
            edtStreet.TabIndex = 5;
            edtStreet.Text = "";
            edtStreet.TextChanged += new System.EventHandler(edtPhone_TextChanged_1);
            // 
            // lblStreet
            // 
            lblStreet.AutoSize = true;
            lblStreet.Location = new System.Drawing.Point(8, 48);
            lblStreet.Name = "lblStreet";
            lblStreet.Size = new System.Drawing.Size(34, 16);
            lblStreet.TabIndex = 4;
            lblStreet.Text = "Street";
            // 
            // edtManufacturer
            // 
            edtManufacturer.Location = new System.Drawing.Point(8, 24);
            edtManufacturer.Name = "edtManufacturer";
            edtManufacturer.Size = new System.Drawing.Size(208, 20);
            edtManufacturer.TabIndex = 1;
            edtManufacturer.Text = "";
            edtManufacturer.TextChanged += new System.EventHandler(edtManufacturer_TextChanged);
            // 
            // lblManufacturer
            // 
            lblManufacturer.AutoSize = true;
            lblManufacturer.Location = new System.Drawing.Point(8, 8);
            lblManufacturer.Name = "lblManufacturer";
            lblManufacturer.Size = new System.Drawing.Size(102, 16);
            lblManufacturer.TabIndex = 0;
            lblManufacturer.Text = "Manufacturer name";
            // 
            // edtModifiedUser
            // 
            edtModifiedUser.BackColor = System.Drawing.SystemColors.Control;
            edtModifiedUser.Location = new System.Drawing.Point(172, 116);
            edtModifiedUser.Name = "edtModifiedUser";
            edtModifiedUser.ReadOnly = true;
            edtModifiedUser.Size = new System.Drawing.Size(276, 20);
            edtModifiedUser.TabIndex = 11;
            edtModifiedUser.Text = "";
            // 
            // lblModifiedUser
            // 
            lblModifiedUser.AutoSize = true;
            lblModifiedUser.Location = new System.Drawing.Point(172, 100);
            lblModifiedUser.Name = "lblModifiedUser";
            lblModifiedUser.Size = new System.Drawing.Size(28, 16);
            lblModifiedUser.TabIndex = 10;
            lblModifiedUser.Text = "User";
            // 
            // edtModifiedDatetime
            // 
            edtModifiedDatetime.BackColor = System.Drawing.SystemColors.Control;
            edtModifiedDatetime.Location = new System.Drawing.Point(8, 116);
            edtModifiedDatetime.Name = "edtModifiedDatetime";
            edtModifiedDatetime.ReadOnly = true;
            edtModifiedDatetime.Size = new System.Drawing.Size(160, 20);
            edtModifiedDatetime.TabIndex = 9;
            edtModifiedDatetime.Text = "";
            // 
            // lblModifiedDate
            // 
            lblModifiedDate.AutoSize = true;
            lblModifiedDate.Location = new System.Drawing.Point(8, 100);
            lblModifiedDate.Name = "lblModifiedDate";
            lblModifiedDate.Size = new System.Drawing.Size(47, 16);
            lblModifiedDate.TabIndex = 8;
            lblModifiedDate.Text = "Modified";
            // 
            // edtCreatedUser
            // 
            edtCreatedUser.BackColor = System.Drawing.SystemColors.Control;
            edtCreatedUser.Location = new System.Drawing.Point(172, 72);
            edtCreatedUser.Name = "edtCreatedUser";
            edtCreatedUser.ReadOnly = true;
            edtCreatedUser.Size = new System.Drawing.Size(276, 20);
            edtCreatedUser.TabIndex = 7;
            edtCreatedUser.Text = "";
            // 
            // lblCreateUser
            // 
            lblCreateUser.AutoSize = true;
            lblCreateUser.Location = new System.Drawing.Point(172, 56);
            lblCreateUser.Name = "lblCreateUser";
            lblCreateUser.Size = new System.Drawing.Size(42, 16);
            lblCreateUser.TabIndex = 6;
            lblCreateUser.Text = "Creator";
            // 
            // edtCreatedDateTime
            // 
            edtCreatedDateTime.BackColor = System.Drawing.SystemColors.Control;
            edtCreatedDateTime.Location = new System.Drawing.Point(8, 72);
            edtCreatedDateTime.Name = "edtCreatedDateTime";
            edtCreatedDateTime.ReadOnly = true;
            edtCreatedDateTime.Size = new System.Drawing.Size(160, 20);
            edtCreatedDateTime.TabIndex = 5;
            edtCreatedDateTime.Text = "";
            // 
            // lblCreatedDateTime
            // 
            lblCreatedDateTime.AutoSize = true;
            lblCreatedDateTime.Location = new System.Drawing.Point(8, 56);
            lblCreatedDateTime.Name = "lblCreatedDateTime";
            lblCreatedDateTime.Size = new System.Drawing.Size(44, 16);
            lblCreatedDateTime.TabIndex = 4;
            lblCreatedDateTime.Text = "Created";
            // 
            // edtProjectMode
            // 
            edtProjectMode.Location = new System.Drawing.Point(300, 32);
            edtProjectMode.Name = "edtProjectMode";
            edtProjectMode.ReadOnly = true;
            edtProjectMode.Size = new System.Drawing.Size(148, 20);
            edtProjectMode.TabIndex = 3;
            edtProjectMode.Text = "";
            // 
            // lblProjectMode
            // 
            lblProjectMode.AutoSize = true;
            lblProjectMode.Location = new System.Drawing.Point(300, 16);
            lblProjectMode.Name = "lblProjectMode";
            lblProjectMode.Size = new System.Drawing.Size(71, 16);
            lblProjectMode.TabIndex = 2;
            lblProjectMode.Text = "Project mode";
            // 
            // edtDescription
            // 
            edtDescription.Location = new System.Drawing.Point(8, 156);
            edtDescription.Multiline = true;
            edtDescription.Name = "edtDescription";
            edtDescription.ScrollBars = ScrollBars.Both;
            edtDescription.Size = new System.Drawing.Size(440, 72);
            edtDescription.TabIndex = 13;
            edtDescription.Text = "";
            edtDescription.TextChanged += new System.EventHandler(edtDescription_TextChanged);
            // 
            // lblDescription
            // 
            lblDescription.AutoSize = true;
            lblDescription.Location = new System.Drawing.Point(8, 140);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new System.Drawing.Size(61, 16);
            lblDescription.TabIndex = 12;
            lblDescription.Text = "Description";
            // 
            // edtName
            // 
            edtName.Location = new System.Drawing.Point(8, 32);
            edtName.Name = "edtName";
            edtName.Size = new System.Drawing.Size(288, 20);
            edtName.TabIndex = 1;
            edtName.Text = "";
            edtName.TextChanged += new System.EventHandler(edtName_TextChanged);
            // 
            // lblName
            // 
            lblName.AutoSize = true;
            lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lblName.Location = new System.Drawing.Point(8, 15);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(35, 16);
            lblName.TabIndex = 0;
            lblName.Text = "Name";
            // 
            // frmEditPrjProperties
            // 
            this.AcceptButton = null;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(458, 516);
            this.Controls.Add(tabProject);
            this.Controls.Add(edtModifiedUser);
            this.Controls.Add(lblModifiedUser);
            this.Controls.Add(edtModifiedDatetime);
            this.Controls.Add(lblModifiedDate);
            this.Controls.Add(edtCreatedUser);
            this.Controls.Add(lblCreateUser);
            this.Controls.Add(edtCreatedDateTime);
            this.Controls.Add(lblCreatedDateTime);
            this.Controls.Add(edtProjectMode);
            this.Controls.Add(lblProjectMode);
            this.Controls.Add(edtDescription);
            this.Controls.Add(lblDescription);
            this.Controls.Add(edtName);
            this.Controls.Add(lblName);
            this.Name = "frmEditPrjProperties";
            this.Text = "Project Properties";
            base.KeyDown += new System.Windows.Forms.KeyEventHandler(frmEditPrjProperties_KeyDown);
            base.Closing += new System.ComponentModel.CancelEventHandler(frmEditPrjProperties_Closing);
            base.Load += new System.EventHandler(frmEditPrjProperties_Load);
            base.Activated += new System.EventHandler(frmEditPrjProperties_Activated);
            this.Controls.SetChildIndex(this.lblName, 0);
            this.Controls.SetChildIndex(this.edtName, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.edtDescription, 0);
            this.Controls.SetChildIndex(this.lblProjectMode, 0);
            this.Controls.SetChildIndex(this.edtProjectMode, 0);
            this.Controls.SetChildIndex(this.lblCreatedDateTime, 0);
            this.Controls.SetChildIndex(this.edtCreatedDateTime, 0);
            this.Controls.SetChildIndex(this.lblCreateUser, 0);
            this.Controls.SetChildIndex(this.edtCreatedUser, 0);
            this.Controls.SetChildIndex(this.lblModifiedDate, 0);
            this.Controls.SetChildIndex(this.edtModifiedDatetime, 0);
            this.Controls.SetChildIndex(this.lblModifiedUser, 0);
            this.Controls.SetChildIndex(this.edtModifiedUser, 0);
            this.Controls.SetChildIndex(this.tabProject, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            tabProject.ResumeLayout(false);
            tsInstaller.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Copies only the editable fields; the stamps and the project mode are never written back.
        /// The manufacturer box maps to poInstaller.psName.
        /// </summary>
        void mSaveToProject()
        {
            foProject.psName = edtName.Text;
            foProject.psDescription = edtDescription.Text;

            foProject.poInstaller.psCity = edtCity.Text;
            foProject.poInstaller.psContact = edtContact.Text;
            foProject.poInstaller.psFax = edtFax.Text;
            foProject.poInstaller.psMail = edtMail.Text;
            foProject.poInstaller.psName = edtManufacturer.Text;
            foProject.poInstaller.psPhone = edtPhone.Text;
            foProject.poInstaller.psUrl = edtUrl.Text;
            foProject.poInstaller.psZipCode = edtZipCode.Text;
            foProject.poInstaller.psStreet = edtStreet.Text;

        }

        /// <summary>
        /// Asks for a project file path under the program's PRJ folder. It returns null when the
        /// dialog is cancelled, when the user declines to replace an existing file, or when the
        /// existence check throws.
        /// </summary>
        private string msGetFileName()
        {
            string fsFilter = Localizer.gsText(117, 102);

            using (SaveFileDialog fodPrgFile = new SaveFileDialog())
            {
                fodPrgFile.InitialDirectory = CInstallationDir.psExePath + "PRJ\\";
                fodPrgFile.CheckFileExists = false;
                fodPrgFile.CheckPathExists = false;
                // The overwrite prompt is turned off here because the existence check below asks
                // its own localized yes/no question.
                fodPrgFile.OverwritePrompt = false;
                fodPrgFile.Filter = fsFilter;
                fodPrgFile.FilterIndex = 0;

                System.Windows.Forms.DialogResult r = fodPrgFile.ShowDialog();

                if (r == DialogResult.OK)
                {
                    string sFileName = fodPrgFile.FileName;
                    // A name without an extension gets ".prj" appended, so "demo" becomes
                    // "demo.prj"; a name such as "demo.xml" keeps its extension.
                    if (System.IO.Path.GetExtension(sFileName) == "")
                        sFileName += ".prj";

                    try
                    {
                        if (System.IO.File.Exists(sFileName))
                            if (!Messages.MsgYN(string.Format(fsMsgFileExist, sFileName)))
                                return null;
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }

                    return sFileName;
                }

                return null;
            }
        }

        /// <summary>
        /// Setting Text here raises TextChanged on each box and so calls mChanged while the values
        /// are still unedited.
        /// </summary>
        void mLoadFromProject()
        {
            edtName.Text = foProject.psName;
            edtDescription.Text = foProject.psDescription;


            edtCreatedDateTime.Text = foProject.psCreatedDateTime;
            // The creator name is trimmed before display; the modifier name is shown as stored.
            edtCreatedUser.Text = foProject.psCreatedBy.Trim();

            edtModifiedDatetime.Text = foProject.psModifiedDateTime;
            edtModifiedUser.Text = foProject.psModifiedBy;
            // The pbDemoProject flag picks between the two localized captions; the box shows text
            // only and cannot change the mode.
            edtProjectMode.Text = foProject.pbDemoProject ? fsProjectModeDemo : fsProjectModeReal;

            edtCity.Text = foProject.poInstaller.psCity;
            edtContact.Text = foProject.poInstaller.psContact;
            edtFax.Text = foProject.poInstaller.psFax;
            edtMail.Text = foProject.poInstaller.psMail;
            edtManufacturer.Text = foProject.poInstaller.psName;
            edtPhone.Text = foProject.poInstaller.psPhone;
            edtUrl.Text = foProject.poInstaller.psUrl;
            edtZipCode.Text = foProject.poInstaller.psZipCode;
            edtStreet.Text = foProject.poInstaller.psStreet;
        }

        #region << super >>
        /// <summary>
        /// Localize
        /// </summary>
        protected override void mLocalize()
        {
            base.mLocalize();

            Localizer.gLocalize(122, 101, this);

            Localizer.gLocalize(122, 602, lblName);
            Localizer.gLocalize(122, 603, lblDescription);
            Localizer.gLocalize(122, 604, lblProjectMode);

            Localizer.gLocalize(122, 402, lblCreatedDateTime);
            Localizer.gLocalize(122, 403, lblCreateUser);

            Localizer.gLocalize(122, 502, lblModifiedDate);
            Localizer.gLocalize(122, 503, lblModifiedUser);

            Localizer.gLocalize(122, 801, tsInstaller);
            Localizer.gLocalize(122, 802, lblManufacturer);
            Localizer.gLocalize(122, 803, lblUrl);
            Localizer.gLocalize(122, 804, lblCity);
            Localizer.gLocalize(122, 805, lblStreet);
            Localizer.gLocalize(122, 806, lblContact);
            Localizer.gLocalize(122, 807, lblPhone);
            Localizer.gLocalize(122, 808, lblMail);
            Localizer.gLocalize(122, 809, lblFax);
            Localizer.gLocalize(122, 811, lblZipCode);


            fsProjectModeDemo = Localizer.gsText(122, 702);
            fsProjectModeReal = Localizer.gsText(122, 701);

            // Catalog 1000 rather than this form's 122, so the overwrite question comes from a
            // shared catalog.
            fsMsgFileExist = Localizer.gsText(1000, 165, fsMsgFileExist);
        }

        /// <summary>
        /// Must match the catalog number used in mLocalize, 122.
        /// </summary>
        protected override int miGetCatalog()
        {
            return 122;
        }

        /// <summary>
        /// No rights-based locking here; the only read-only switch is the bReadOnly argument of
        /// gPassData.
        /// </summary>
        protected override void mInitRights()
        {
            //   Do nothing !!!
        }
        #endregion

        private void frmEditPrjProperties_Load(object sender, System.EventArgs e)
        {
            mLoadFromProject();
        }

        private bool mbCheckForm()
        {
            // A name made only of spaces counts as empty and keeps the dialog open.
            if (edtName.Text.Trim() == "")
            {
                // Passes the label's current, localized text so the message names the field as the
                // user sees it.
                Messages.MsgEmptyField(lblName.Text);
                return false;
            }

            return true;
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if (!mbCheckForm())
                return;

            mSaveToProject();

            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        #region screen handling
        private void frmEditPrjProperties_Activated(object sender, System.EventArgs e)
        {
            if (fbActivated)
                return;

            fbActivated = true;

            // WinForms raises Activated after Load, so OK is disabled after the loaded values have
            // already raised TextChanged.
            btnOK.Enabled = false;

            if (edtName.CanFocus)
                edtName.Focus();
        }
        private void edtName_TextChanged(object sender, System.EventArgs e)
        {
            mChanged();
        }

        private void edtDescription_TextChanged(object sender, System.EventArgs e)
        {
            mChanged();
        }

        private void frmEditPrjProperties_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Return submits the form from any control except the multiline description, where
            // Return must insert a new line. The call skips the button itself, so the name check
            // in btnOK_Click is what guards it.
            if (e.KeyCode == System.Windows.Forms.Keys.Return && !edtDescription.Focused)
                btnOK_Click(null, null);
        }

        /// <summary>
        /// Empty, so Cancel discards the edits simply by never calling mSaveToProject.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
        }

        private void frmEditPrjProperties_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion

        #region change indicators
        /// <summary>
        /// Shared TextChanged handler for the URL, mail, fax, phone, contact, city, zip code and
        /// street boxes.
        /// </summary>
        private void edtPhone_TextChanged_1(object sender, System.EventArgs e)
        {
            mChanged();
        }
        #endregion

        private void edtManufacturer_TextChanged(object sender, System.EventArgs e)
        {
            mChanged();
        }

        private void lblUrl_Click(object sender, System.EventArgs e)
        {

        }
    }
}
