/*
 * Edits one link between a source device part and a destination device part. gPassData stores the
 * link and its two parts and fills the function list with functions the source outputs and the
 * destination accepts that also pass gbCheckGenericRules; selecting one renders the parameters of
 * both devices, both parts and the function into pnlParams. While the dialog is open, foNewFunc
 * holds a clone when a function other than the link's current one is selected, and parameter edits
 * are stored into it or into the link. btnOK_Click re-checks rules and link limits, may switch
 * every link of the source part to the new function, validates required parameters and, for a new
 * link, lets both owners veto it before registering it in Globals.poLinkControler. Cancelling or
 * closing without OK rolls parameter values back through mRestoreValues, and every close saves the
 * form position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Briritor.Data;
using Quabemex;
using Devices;

namespace ExConfig
{
    public class frmEditLink : Quabemex.frmBasicDialog
    {
        /// <summary>
        /// Desktop section name under which the form position is saved and read.
        /// </summary>
        public const string csDesktopSection = "linkeditor";

        #region Controls
        private System.Windows.Forms.Label lblFunction;
        private System.Windows.Forms.ComboBox cmbFunction;
        private System.Windows.Forms.TextBox edtSrcName;
        private System.Windows.Forms.TextBox edtDstName;
        private System.Windows.Forms.PictureBox imgSrc;
        private System.Windows.Forms.PictureBox imgDst;
        /// <summary>
        /// The link being edited and its two ends, set by gPassData, which must run before the
        /// combo is filled, parameters are rendered or the link is saved.
        /// </summary>
        private Devices.DeviceLink foLink;
        private Devices.DevicePart foSrc;
        private Devices.DevicePart foDst;
        private System.Windows.Forms.Label lblDstName;
        private System.Windows.Forms.Label lblSrcName;
        private System.Windows.Forms.Button btnSrcProps;
        private System.Windows.Forms.Button btnDstProps;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel pnlParams;
        /// <summary>
        /// Clone of a function other than the link's current one, made when the user selects it;
        /// null while the link's own function is selected, so parameter edits then go to foLink.
        /// </summary>
        private Devices.DeviceFunction foNewFunc;
        #endregion
        /// <summary>
        /// Default message texts; mLocalize replaces all of them except fsMsgLinkNotAllowed, which
        /// keeps its literal text. The limit formats take the part name as {0} and the limit as
        /// {1}; the change message takes the function name as {0} and the blocking part name as
        /// {1}.
        /// </summary>
        private string fsMsgLinkFunctionChanged = "You selected other function, so this change function in other links from sensor.";
        private string fsMsgLinkExcess = "Excess of available link count [{0}] - (maximum {1})!";
        private string fsMsgInLinkExcess = "Excess of available inlink count [{0}] - (maximum {1})!";
        private string fsMsgOutLinkExcess = "Excess of available outlink count [{0}] - (maximum {1})!";
        private string fsMsgLinkCannotBeChanged = "Changing of link's function is not allowed.\r\nAt least one of linked devices [{1}] not support selected function [{0}]!";
        private string fsMsgLinkNotAllowed = "Link not allowed because not defined in generic rules.";

        public frmEditLink()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();     
        }

        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer layout: pnlParams is anchored on all sides and scrolls, as it receives the
        /// rendered parameters; the two property buttons are created hidden.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmEditLink));
			this.lblFunction = new System.Windows.Forms.Label();
			this.cmbFunction = new System.Windows.Forms.ComboBox();
			this.imgSrc = new System.Windows.Forms.PictureBox();
			this.imgDst = new System.Windows.Forms.PictureBox();
			this.edtSrcName = new System.Windows.Forms.TextBox();
			this.edtDstName = new System.Windows.Forms.TextBox();
			this.lblSrcName = new System.Windows.Forms.Label();
			this.lblDstName = new System.Windows.Forms.Label();
			this.btnSrcProps = new System.Windows.Forms.Button();
			this.btnDstProps = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(components);
			this.pnlParams = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(350, 416);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(270, 416);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblFunction
			// 
			this.lblFunction.AutoSize = true;
			this.lblFunction.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblFunction.Location = new System.Drawing.Point(8, 112);
			this.lblFunction.Name = "lblFunction";
			this.lblFunction.Size = new System.Drawing.Size(49, 16);
			this.lblFunction.TabIndex = 0;
			this.lblFunction.Text = "Function";
			// 
			// cmbFunction
			// 
			this.cmbFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFunction.Location = new System.Drawing.Point(8, 128);
			this.cmbFunction.Name = "cmbFunction";
			this.cmbFunction.Size = new System.Drawing.Size(416, 21);
			this.cmbFunction.TabIndex = 1;
			this.cmbFunction.SelectedIndexChanged += new System.EventHandler(this.cmbFunction_SelectedIndexChanged);
			// 
			// imgSrc
			// 
			this.imgSrc.Location = new System.Drawing.Point(376, 8);
			this.imgSrc.Name = "imgSrc";
			this.imgSrc.Size = new System.Drawing.Size(48, 48);
			this.imgSrc.TabIndex = 9;
			this.imgSrc.TabStop = false;
			// 
			// imgDst
			// 
			this.imgDst.Location = new System.Drawing.Point(376, 64);
			this.imgDst.Name = "imgDst";
			this.imgDst.Size = new System.Drawing.Size(48, 48);
			this.imgDst.TabIndex = 10;
			this.imgDst.TabStop = false;
			// 
			// edtSrcName
			// 
			this.edtSrcName.Location = new System.Drawing.Point(8, 24);
			this.edtSrcName.Name = "edtSrcName";
			this.edtSrcName.ReadOnly = true;
			this.edtSrcName.Size = new System.Drawing.Size(344, 20);
			this.edtSrcName.TabIndex = 6;
			this.edtSrcName.Text = "";
			// 
			// edtDstName
			// 
			this.edtDstName.Location = new System.Drawing.Point(8, 80);
			this.edtDstName.Name = "edtDstName";
			this.edtDstName.ReadOnly = true;
			this.edtDstName.Size = new System.Drawing.Size(344, 20);
			this.edtDstName.TabIndex = 8;
			this.edtDstName.Text = "";
			// 
			// lblSrcName
			// 
			this.lblSrcName.AutoSize = true;
			this.lblSrcName.Location = new System.Drawing.Point(8, 8);
			this.lblSrcName.Name = "lblSrcName";
			this.lblSrcName.Size = new System.Drawing.Size(71, 16);
			this.lblSrcName.TabIndex = 5;
			this.lblSrcName.Text = "Source name";
			// 
			// lblDstName
			// 
			this.lblDstName.AutoSize = true;
			this.lblDstName.Location = new System.Drawing.Point(8, 64);
			this.lblDstName.Name = "lblDstName";
			this.lblDstName.Size = new System.Drawing.Size(92, 16);
			this.lblDstName.TabIndex = 7;
			this.lblDstName.Text = "Destination name";
			// 
			// btnSrcProps
			// 
			this.btnSrcProps.Location = new System.Drawing.Point(32, 416);
			this.btnSrcProps.Name = "btnSrcProps";
			this.btnSrcProps.Size = new System.Drawing.Size(32, 32);
			this.btnSrcProps.TabIndex = 9;
			this.btnSrcProps.Visible = false;
			this.btnSrcProps.Click += new System.EventHandler(this.btnSrcProps_Click);
			// 
			// btnDstProps
			// 
			this.btnDstProps.Location = new System.Drawing.Point(72, 416);
			this.btnDstProps.Name = "btnDstProps";
			this.btnDstProps.Size = new System.Drawing.Size(32, 32);
			this.btnDstProps.TabIndex = 10;
			this.btnDstProps.Visible = false;
			this.btnDstProps.Click += new System.EventHandler(this.btnDstProps_Click);
			// 
			// pnlParams
			// 
			this.pnlParams.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlParams.AutoScroll = true;
			this.pnlParams.Location = new System.Drawing.Point(8, 160);
			this.pnlParams.Name = "pnlParams";
			this.pnlParams.Size = new System.Drawing.Size(414, 248);
			this.pnlParams.TabIndex = 2;
			// 
			// frmEditLink
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 447);
			this.Controls.Add(this.pnlParams);
			this.Controls.Add(this.btnDstProps);
			this.Controls.Add(this.btnSrcProps);
			this.Controls.Add(this.lblDstName);
			this.Controls.Add(this.lblSrcName);
			this.Controls.Add(this.edtDstName);
			this.Controls.Add(this.edtSrcName);
			this.Controls.Add(this.imgDst);
			this.Controls.Add(this.imgSrc);
			this.Controls.Add(this.cmbFunction);
			this.Controls.Add(this.lblFunction);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(440, 400);
			this.Name = "frmEditLink";
			this.Text = "Link Properties";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmEditLink_Closing);
			this.Load += new System.EventHandler(this.frmEditLinkProperties_Load);
			this.Activated += new System.EventHandler(this.frmEditLinkProperties_Activated);
			this.Controls.SetChildIndex(this.lblFunction, 0);
			this.Controls.SetChildIndex(this.cmbFunction, 0);
			this.Controls.SetChildIndex(this.imgSrc, 0);
			this.Controls.SetChildIndex(this.btnOK, 0);
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.imgDst, 0);
			this.Controls.SetChildIndex(this.edtSrcName, 0);
			this.Controls.SetChildIndex(this.edtDstName, 0);
			this.Controls.SetChildIndex(this.lblSrcName, 0);
			this.Controls.SetChildIndex(this.lblDstName, 0);
			this.Controls.SetChildIndex(this.btnSrcProps, 0);
			this.Controls.SetChildIndex(this.btnDstProps, 0);
			this.Controls.SetChildIndex(this.pnlParams, 0);
			this.ResumeLayout(false);

		}
        #endregion

        #region Localization, Rights, Editor
        /// <summary>
        /// Reads foLink.poFunction for the caption, so foLink must already be set when this runs;
        /// the caption appends the current function name in brackets only when the link already has
        /// a function.
        /// </summary>
        protected override void mLocalize()
        {
            base.mLocalize();
            string sEdit = Localizer.gsText(112, 104, Text);
            if (foLink.poFunction != null) Text = String.Format("{0} [{1}]", sEdit, foLink.poFunction.psName);
            else Text = sEdit;

            Localizer.gLocalize(112, 101, lblSrcName );
            Localizer.gLocalize(112, 102, lblDstName);
            Localizer.gLocalize(112, 103, lblFunction);

            string sProps = Localizer.gsText(111, 104);
            toolTip.SetToolTip(btnSrcProps, sProps);
            toolTip.SetToolTip(btnDstProps, sProps);

            // Message texts come from the shared catalog; both property buttons share one tooltip
            // text.
            this.fsMsgLinkFunctionChanged = Localizer.gsText(1000, 123);
			this.fsMsgLinkExcess = Localizer.gsText(1000, 129);
			this.fsMsgInLinkExcess = Localizer.gsText(1000, 138);
			this.fsMsgOutLinkExcess = Localizer.gsText(1000, 139);
			this.fsMsgLinkCannotBeChanged = Localizer.gsText(1000, 136);

        }
        /// <summary>
        /// Writes the current size and location into the active desktop and saves it at once;
        /// called from the Closing handler whatever the dialog result.
        /// </summary>
        private void mSaveDesktop()
        {
            Desktop oRes = Globals.goDesktops.poActive;
            oRes.gWritePosition(csDesktopSection, "formpos", new Position(Size, Location, 0));
            oRes.gSave();
        }
        /// <summary>
        /// Reads the stored position, falling back to the current size and location, and applies it
        /// when the form loads.
        /// </summary>
        private void mLoadDesktop()
        {
            Desktop oRes = Globals.goDesktops.poActive;
            Position formPos = oRes.goReadPosition(csDesktopSection, "formpos", new Position(Size, Location, 0), true);
            Location = formPos.goLocation();
            Size = formPos.goSize();
        }
        #endregion

        #region Apply Data

        /// <summary>
        /// Catalog number of this form; the same number is used for the captions in mLocalize.
        /// </summary>
        protected override int miGetCatalog()
        {
            return (112);
        }

        protected override void mInitRights()
        {
            
        }
        #endregion

        #region Apply functions
        /// <summary>
        /// Builds the combo from functions found both in the destination's in-functions and the
        /// source's out-functions and allowed by gbCheckGenericRules. Each entry is a deep clone
        /// bound to foLink with the destination's shared parameters substituted. The entry whose
        /// psId equals the current function is preselected, otherwise the first one; setting
        /// SelectedIndex raises SelectedIndexChanged, which renders that function's parameters.
        /// With no common allowed function the combo stays empty and nothing is selected.
        /// </summary>
        private void mFillComboWithFunctions(DevicePart oSrcPart, DevicePart oDstPart)
        {
            cmbFunction.BeginUpdate();
            try
            {
                cmbFunction.Items.Clear(); // bude se vkladat nove
                DeviceFunction oLinkFunc = null; // funkce aktualne nastavena na spoji
                // For a sensor source the current function is the controller's active function of
                // the source part; for modules and actuators it is the function on this link,
                // which is null for a new link.
                if (foSrc.gbIsSensor() )
                    oLinkFunc = Globals.poLinkControler.goGetSrcPartActiveFunction(foSrc);
                else
                {
                    if (foSrc.gbIsModule() ) oLinkFunc = foLink.poFunction;
                    if (foSrc.gbIsActuator()) oLinkFunc = foLink.poFunction;
                }

                // The outer loop follows the destination's in-function order, which decides the
                // combo order and which entry is the fallback at index 0. The break below stops at
                // the first matching out-function, so each in-function adds at most one entry.
                foreach (DeviceFunction oInFunc in oDstPart.poInFunctions)
                {
                    foreach (DeviceFunction oOutFunc in oSrcPart.poOutFunctions)
                    {
                        if (oOutFunc == oInFunc) 
                        {
                            if (! gbCheckGenericRules(oOutFunc.psId, foSrc, foDst) ) continue;

                            DeviceFunction oNewFunc = oOutFunc.gDeepClone(foLink); // naklonuju is_in parametry
                            oNewFunc.gReplaceSharedParams(oDstPart.poSharedParams);

                            int liIndex = cmbFunction.Items.Add(oNewFunc);
                            if (oLinkFunc!=null)
                            {
                                // Matched by psId rather than by object against the current
                                // function.
                                if ( oNewFunc.psId == oLinkFunc.psId) cmbFunction.SelectedIndex = liIndex;
                            }
                            break;
                        }
                    }

                }

                // If no entry matched the current function, the first one is selected so OK and
                // the parameter panel have a function; an empty combo keeps -1.
                if (cmbFunction.SelectedIndex == -1) 
                {
                    if (cmbFunction.Items.Count > 0) cmbFunction.SelectedIndex = 0;
                }
            }
            finally 
            {
                cmbFunction.EndUpdate();
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Shows both ends of oLink and offers the functions they allow; the selected one renders
        /// its parameters.
        /// </summary>
        public void gPassData(DeviceLink oLink)
        {
            foLink = oLink;
            foSrc = oLink.poSrcPart;
            foDst = oLink.poDstPart;
            edtSrcName.Text = String.Format("{0} - {1}", oLink.poSrc.psName, foSrc.psName);
            edtDstName.Text = String.Format("{0} - {1}", oLink.poDst.psName, foDst.psName);
            imgSrc.Image = IconManagers.oLarge[foSrc.piIconLargeIndex];
            imgDst.Image = IconManagers.oLarge[foDst.piIconLargeIndex];
            mFillComboWithFunctions(foSrc, foDst);
        }

        /// <summary>
        /// Number of functions offered; zero when the two parts share no function that passes the
        /// generic rules.
        /// </summary>
        public int giFunctionsCount()
        {
            return (cmbFunction.Items.Count);
        }
        /// <summary>
        /// Checks whether adding foLink would exceed oPart's out, in or total link limits, warning
        /// and returning false at the first breach. The added link counts as one more out-link when
        /// oPart is the source and one more in-link otherwise. Example: a source part with 2
        /// existing out-links and piMaxOutLinkCount 2 gives liOutCount 3 &gt; 2, so the out-link
        /// warning is shown.
        /// </summary>
        public bool mbCheckLinkCount(DevicePart oPart, bool bIsSource)
        {
            // A link already registered in the controller skips all limits, so editing an existing
            // link never fails here.
            if (Globals.poLinkControler.gbLinkExist(foLink) ) return (true); // link existuje, takze NEprovadim kontroly
		
            int liOutCount = Globals.poLinkControler.giOutPartLinkCount(oPart);
            if (bIsSource) liOutCount = liOutCount + 1;

            if (liOutCount > oPart.piMaxOutLinkCount)
            {
                Messages.MsgWarning(String.Format(fsMsgOutLinkExcess,  oPart.psName, oPart.piMaxOutLinkCount) );
                return (false);
            }
		
            int liInCount = Globals.poLinkControler.giInPartLinkCount(oPart);
            if (! bIsSource) liInCount = liInCount + 1;		
            if (liInCount > oPart.piMaxInLinkCount)
            {
                Messages.MsgWarning(String.Format(fsMsgInLinkExcess,  oPart.psName, oPart.piMaxInLinkCount) );
			
                return (false);
            }
		
            // The sum includes the added link on its side: with 1 out-link and 2 existing in-links
            // on a destination, 1 + 3 against piMaxLinkCount 3 fails.
            if ((liInCount + liOutCount) > oPart.piMaxLinkCount)
            {
                Messages.MsgWarning(String.Format(fsMsgLinkExcess,  oPart.psName, oPart.piMaxLinkCount) );
                return (false);
            }

            return (true);
        }
        /// <summary>
        /// Decides whether a link from oSrc to oDst with function sFunctionId is allowed by that
        /// function's generic rules; with no rule set for the function the answer is false. If oSrc
        /// already has links with this function, each one whose destination has a different generic
        /// type must appear with oDst as the two targets of a rule whose source is oSrc's generic
        /// type, in either order; links to oDst's own type are skipped. Only when oSrc has no such
        /// link does one rule with oSrc's type as source and oDst's type as either target suffice.
        /// </summary>
        public static bool gbCheckGenericRules(string sFunctionId, DevicePart oSrc, DevicePart oDst)
        {
            // 1. najdi generic pravidla pro funkci
            CGenericRuleFunction genRules = GenericPackDefs.poGenericRules.goFindByFunctionId(sFunctionId);
            if (genRules == null) return (false); // pro funkci nejsou povolena ani ta nejzakladnejsi pravidla

            // 2. najdi zarizeni ve spojich se src sensorem, kteri jsou jineho typu, nez toto
            bool lbFindedSensor = false; // pokud neexistuji, pak je to novy sensor
            // Example: a source of type A already linked with this function to a part of type B
            // and a new destination of type C need a rule with source A and targets (C, B) or (B,
            // C), else the result is false.
            foreach(DeviceLink srcLink in Globals.poLinkControler.poList) 
            {
                if (srcLink.poFunction.psId == sFunctionId && srcLink.poSrcPart == oSrc)
                {
                    // 2.1. -------------------------------------------------------------------------------
                    lbFindedSensor = true; // sensor jiz existuje
                    if (srcLink.poDstPart.psGenericType == oDst.psGenericType)  continue;

                    // 2.2 najdi generic pravidlo, kde jsou tyto dva devicu targety -----------------------
                    bool lbFindedGenericRule = false;
                    foreach(CGenericRule rule in genRules)
                    {
                        if (rule.poSource.psId == oSrc.psGenericType)
                        {
                            if (rule.poTarget1.psId == oDst.psGenericType && rule.poTarget2.psId == srcLink.poDstPart.psGenericType)
                            {
                                lbFindedGenericRule = true;
                                break;
                            }
                            else if (rule.poTarget2.psId == oDst.psGenericType && rule.poTarget1.psId == srcLink.poDstPart.psGenericType)
                            {
                                lbFindedGenericRule = true;
                                break;
                            }
                        }
                    }

                    if (! lbFindedGenericRule) 
                        return (false);
                }
            }
            // Reached with lbFindedSensor true only when every existing link passed, including
            // when all of them go to oDst's generic type.
            if (lbFindedSensor) return (true); // sensor existuje a vsechny jeho spoje odpovidaji generic pravidlum

            // 3. sensor je novy, takze musi existovat generic pravidlo pro src a dst
            foreach(CGenericRule rule in genRules)
            {
                // For a source without existing links of this function, one rule naming oDst's
                // type as either target is enough.
                if (rule.poSource.psId == oSrc.psGenericType)
                {
                    if (rule.poTarget1.psId == oDst.psGenericType || rule.poTarget2.psId == oDst.psGenericType) return (true);
                }
            }

            return (false); // pravidlo neexistuje
        }
        #endregion


        #region Event Handlers
        /// <summary>
        /// Validates and applies the selection in this order: generic rules, link limits on both
        /// ends, a function-change check over all links of the source, required parameters, owner
        /// veto for a new link, then registration and refresh. With nothing selected none of this
        /// runs and the dialog still closes with OK.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if (cmbFunction.SelectedIndex >= 0)
            {

                DeviceFunction oFunction = (DeviceFunction)cmbFunction.Items[cmbFunction.SelectedIndex];
                if (!gbCheckGenericRules(oFunction.psId, foSrc, foDst) )
                {
                    Messages.MsgWarning(fsMsgLinkNotAllowed);
                    return;
                }
                

                // The source counts the new link as an out-link, the destination as an in-link;
                // both pass at once for a link already in the controller.
                if (! mbCheckLinkCount(foSrc, true) ) return;
                if (! mbCheckLinkCount(foDst, false)) return;

                bool lbChanged = false;
                // Compared with the selected function to see whether the source's function
                // changes; a free-output source skips the whole check and lbChanged stays false,
                // so its other links keep their functions.
                DeviceFunction oLinkFunc = Globals.poLinkControler.goGetSrcPartActiveFunction(foSrc); // funkce aktualne nastavena na spoji

                // kontrola, jestli vsechny DEVICES pracuji s timto typem outputu
                // posledni operaci, protoze chci mit i ostatni softwarove vymoznosti
                if (oLinkFunc != null && oLinkFunc.psId != oFunction.psId)
                {
                    string lsError = null;
                    if (!foSrc.pbFreeOutput)  
                    {
                        
 
                        DevicePart oFinedPart, oTmp;
                        // Each existing link from this source must find the new function among the
                        // source's out-functions and its destination's in-functions; the first
                        // part lacking it is named in the warning and nothing is changed.
                        foreach(DeviceLink link in Globals.poLinkControler.poList) 
                        {
                            oTmp = link.poSrcPart;
                            oFinedPart = link.poDstPart;
                            if (foSrc != oTmp) 
                                continue;
                            if(oFinedPart == null || oTmp == null)
                                continue;
                            if (!oTmp.poOutFunctions.gbFunctionExist(oFunction))
                            {	
                                lsError = oTmp.psName;                                                                
                                break;
                            }
                            if(!oFinedPart.poInFunctions.gbFunctionExist(oFunction))
                            {
                                lsError = oFinedPart.psName;
                                break;
                            }

                        }
                        if (lsError!=null)
                        {
                            Messages.MsgWarning(String.Format(fsMsgLinkCannotBeChanged,  oFunction.psName, lsError) );
                            return;
                        }
			
                        // Counts the links already starting at this source; a new link is not
                        // counted since it is added to the controller only further below.
                        int liLinkCount = 0;
                        foreach(DeviceLink link in Globals.poLinkControler.poList) 
                            if (link.poSrcPart == foSrc) liLinkCount++;

                        if (liLinkCount > 0)
                        {
                            // The confirmation is skipped only when exactly one link starts at the
                            // source and this link already has a function; otherwise the user must
                            // confirm that all links change.
                            if (liLinkCount != 1 || foLink.poFunction == null) // zobrazuj dotaz pouze v tom pripade , pokus je vice output linku
                                if (! Messages.MsgYN(fsMsgLinkFunctionChanged)) return;
                        }

                        lbChanged = true;
                    }
                }
                

                // 1.2 zapis hodnot ----------------------------------------------------------------------------
                bool lbFirstCreateLink = foLink.poFunction == null;
                // foNewFunc is put on the link temporarily so the required-parameter check runs on
                // the function the user edited.
                bool lbNewFunct = foNewFunc != null;
                DeviceFunction oOldFunc = foLink.poFunction;
                if (lbNewFunct) foLink.poFunction = foNewFunc;

                // kontrola jestli jsou vsechny obligatnorni parametry linku a funkce zadany
                Control crlError = null;
                // On a missing required parameter the reported control gets focus if it can, the
                // previous function (null for a new link) is put back, and the dialog stays open.
                if (! foLink.poFunction.poUsedParams.gbCheckEnteredParams(out crlError) )
                {
                    if (crlError != null)
                    {
                        if (crlError.CanFocus) crlError.Focus();
                    }
                        
                    if (lbFirstCreateLink) foLink.poFunction = null;
                    else foLink.poFunction = oOldFunc;
                    return; // zadany parametr neni definovany, takze hlasim chybu
                }

                // novy link se nemusi defaultne vyprazdnit
                if (lbChanged)
                {
                    // Gives each link of the source its own deep clone of the selected combo item
                    // with relocated parameters; when foLink is in the list this also replaces
                    // foLink.poFunction, so the lines below work on that fresh clone.
                    foreach(DeviceLink link in Globals.poLinkControler.poList) 
                    {
                        if (link.poSrcPart == foSrc)
                        {
                        
                            DeviceFunction oNewFunc = oFunction.gDeepClone(link);
                            oNewFunc.gAppendRelocateParams(foSrc, link.poDstPart);
                             link.poFunction = oNewFunc;
                            
                        }
                    }
                }

                // The panel is attached so the parameter list can reach the rendered controls;
                // gChangeFromControl runs only when a different function was selected, then the
                // entered values are stored for foLink.
                foLink.poFunction.poUsedParams.poParamsPanel = pnlParams;
                if (lbNewFunct) foLink.poFunction.poUsedParams.gChangeFromControl(foLink);
                foLink.poFunction.poUsedParams.gStoreEnteredParams(false, foLink);
                

                // For a new link either owner can veto the insert; a veto rolls parameter values
                // back and leaves the dialog open with the link unregistered.
                if (lbFirstCreateLink)
                {
                    if (! foSrc.poOwner.gbLinkBeforeInsert(foLink) ||
                        ! foDst.poOwner.gbLinkBeforeInsert(foLink))
                    {
                        mRestoreValues();
                        return;
                    }
                }

                // Only after both owners accepted are their after-insert hooks run and the link
                // added to the controller.
                if (lbFirstCreateLink) 
                {
                    foLink.poSrcPart.poOwner.gLinkAfterInsert(foLink);
                    foLink.poDstPart.poOwner.gLinkAfterInsert(foLink);
                    Globals.poLinkControler.giAddLink(foLink);
                }

                // Both parts refresh their active state against the controller's links.
                foLink.poSrcPart.gActiveUpdate(Globals.poLinkControler);
                foLink.poDstPart.gActiveUpdate(Globals.poLinkControler);
                mChanged();
            }

            DialogResult = DialogResult.OK;
            Close();
        }
        /// <summary>
        /// Renders five parameter lists into pnlParams in the order source device, source part,
        /// function, destination device, destination part. loPos starts at (0, 5) and is passed by
        /// ref, so each list continues below the previous one. Source lists receive oFunc.psId in
        /// one argument slot, destination lists in the other and the function list in neither. Part
        /// parameters are first activated for oFunc.
        /// </summary>
        private void mDoRenderParams(DeviceLink oLink, DeviceFunction oFunc)
        {
            Point loPos = new Point(0, 5);
            Device oSrcDev = oLink.poSrc;
            Device oDstDev = oLink.poDst; 
            DevicePart oSrcPart = oLink.poSrcPart;
            DevicePart oDstPart = oLink.poDstPart;

            mActivateParams(oSrcPart, oFunc);
            mActivateParams(oDstPart, oFunc);

            oSrcDev.poUsedParams.gRenderToControl(pnlParams, null, new EventHandler(Param_Changed), false, false, ref loPos, null, oFunc.psId, foLink); 
            oSrcPart.poUsedParams.gRenderToControl(pnlParams, null, new EventHandler(Param_Changed), false, false, ref loPos, null, oFunc.psId, foLink); 
            oFunc.poUsedParams.gRenderToControl(pnlParams, null, new EventHandler(Param_Changed), false, false, ref loPos, null, null, foLink); 
            oDstDev.poUsedParams.gRenderToControl(pnlParams, null, new EventHandler(Param_Changed), false, false, ref loPos, oFunc.psId, null, foLink); 
            oDstPart.poUsedParams.gRenderToControl(pnlParams, null, new EventHandler(Param_Changed), false, false, ref loPos, oFunc.psId, null, foLink); 


            // Dependency enabling runs on the same list Param_Changed stores into: foNewFunc when
            // a different function is selected, else the link.
            IParamList iPar = (foNewFunc ==null ? (IParamList)foLink : (IParamList)foNewFunc);
            iPar.poUsedParams.gEnableParamsByDependencyControl();
        }
        /// <summary>
        /// Every parameter of the part becomes active, except those bound as fbShow, which stay
        /// active only when their out- or in-function id equals oFunc's. Example: an fbShow
        /// parameter with psOutFunction "x" is inactive while function "y" is rendered.
        /// </summary>
        private void mActivateParams(DevicePart oPart, DeviceFunction oFunc)
        {
            foreach(DeviceParam oParam in oPart.poUsedParams)
            {
                oParam.pbActive = true;

                if (oParam.peFunctionBind  != DeviceParamFunctionBind.fbShow) continue;

                oParam.pbActive = (oParam.psOutFunction == oFunc.psId || oParam.psInFunction == oFunc.psId);

            }
        }
        private void frmEditLinkProperties_Load(object sender, System.EventArgs e)
        {
            mLoadDesktop();
 
        }

        private void btnSrcProps_Click(object sender, System.EventArgs e)
        {
            foSrc.gbEdit(new CDevicePartEditorCfg(true, false));
        }

        private void btnDstProps_Click(object sender, System.EventArgs e)
        {
            foDst.gbEdit(new CDevicePartEditorCfg(true, false));
        }

		private void cmbFunction_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Reset first, so an empty selection leaves foNewFunc null and disables OK.
            foNewFunc = null;
            btnOK.Enabled = (cmbFunction.SelectedIndex >= 0);

            if (cmbFunction.SelectedIndex < 0) return;

            DeviceFunction oFunction = (DeviceFunction)cmbFunction.Items[cmbFunction.SelectedIndex];

            pnlParams.Controls.Clear();
            // Reselecting the link's current function renders the link's own function object; any
            // other function gets a fresh deep clone bound to foLink with the destination's shared
            // parameters and relocated parameters, kept in foNewFunc. Each change clears the panel
            // and drops the previous clone.
            if (foLink.poFunction != null && oFunction.psId == foLink.poFunction.psId)
            {
                mDoRenderParams(foLink, foLink.poFunction);
            }
            else
            {
                foNewFunc = oFunction.gDeepClone(foLink);
                foNewFunc.gReplaceSharedParams(foDst.poSharedParams);
                foNewFunc.gAppendRelocateParams(foSrc, foDst);
                mDoRenderParams(foLink, foNewFunc);
            }

            mChanged();
		}

        private void frmEditLinkProperties_Activated(object sender, System.EventArgs e)
        {
            if (cmbFunction.CanFocus) cmbFunction.Focus();
        }


		#region Parameters
		private void edtFunctionParam_TextChanged(object sender, System.EventArgs e)
		{
            mChanged();
		}
        /// <summary>
        /// Attached to every rendered parameter control: marks the form changed, stores the entered
        /// values into foNewFunc or the link, then re-evaluates which parameters their dependencies
        /// enable.
        /// </summary>
        private void Param_Changed(object sender, System.EventArgs e)
        {
            mChanged();

            IParamList iPar = (foNewFunc ==null ? (IParamList)foLink : (IParamList)foNewFunc);
            iPar.poUsedParams.gStoreEnteredParams(true, null);

            iPar.poUsedParams.gEnableParamsByDependencyControl();

        }

		private void edtParamScript_TextChanged(object sender, System.EventArgs e)
		{
            mChanged();
		
		}
		#endregion

        /// <summary>
        /// Rolls back parameter values of the link's function and both parts, then refreshes both
        /// parts' active state; used on owner veto, Cancel and closing without OK.
        /// </summary>
        private void mRestoreValues()
        {
            if (foLink.poFunction != null) foLink.poFunction.poUsedParams.gRestoreValues();
            foDst.poUsedParams.gRestoreValues();
            foSrc.poUsedParams.gRestoreValues();

            foLink.poSrcPart.gActiveUpdate(Globals.poLinkControler);
            foLink.poDstPart.gActiveUpdate(Globals.poLinkControler);
        }
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            mRestoreValues();
        }

        /// <summary>
        /// Closing without OK restores values, so after Cancel they are restored here as well as in
        /// btnCancel_Click; the position is saved on every close.
        /// </summary>
        private void frmEditLink_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (DialogResult != DialogResult.OK) mRestoreValues();
            mSaveDesktop();
        }
        #endregion
    }
}
