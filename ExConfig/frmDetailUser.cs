/*
 * Shows the users stored in the XML file SYS\access.sys under the executable's directory in a
 * sortable, searchable list. It lets the user add, edit and delete users and reset or change
 * passwords. Delete and edit re-read the file through ZipHandler, change one user element and save
 * the whole document back; add, edit and delete then clear and reload the list and reselect a row
 * by login. Admin status from UserInformation decides, during construction, which menu items are
 * created and which buttons are shown; the selection and popup handlers then enable the rest. Each
 * change first checks its action right through CApplication.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Devices;
using Briritor.Common;
using Briritor.Data;
using Quabemex;
using Quabemex.Components;

namespace ExConfig
{
	/// <summary>
	/// Summary description for frmDetailUser.
	/// </summary>
	public class frmDetailUser : Quabemex.frmBasic
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lvwUsers;
		private System.Windows.Forms.ColumnHeader colLastName;
		private System.Windows.Forms.ColumnHeader colFirstName;
		private System.Windows.Forms.ColumnHeader colLogin;
		private System.Windows.Forms.ContextMenu popUsers;
		private Quabemex.Components.IconMenuItem miAddUser;
		private Quabemex.Components.IconMenuItem miEditUser;
		private Quabemex.Components.IconMenuItem miResetPassword;
		private Quabemex.Components.IconMenuItem miChangePassword;
		private Quabemex.Components.IconMenuItem miDeleteUser;
		private Quabemex.Components.IconMenuItem miSorting;
		private Quabemex.Components.IconMenuItem miSearching;
		private Quabemex.Components.IconMenuItem miSearch;
		private Quabemex.Components.IconMenuItem miSearchNext;
		private Quabemex.Components.IconMenuItem miSearchPrevious;
		public System.Windows.Forms.Panel pnlContainer;
		/// <summary>
		/// Login that gAddUser, mResetPassword and the change-password handler select after their
		/// dialogs succeed; it is public and static and is not assigned anywhere in this class.
		/// </summary>
		public static string sNewUser;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnInsert;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Button btnResetPassword;
		private System.Windows.Forms.Button btnChangePassword;

		/// <summary>
		/// Owning main form, used only to refresh its status bar after an accepted edit.
		/// </summary>
		private frmMain foParent;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Message templates passed to String.Format. mLocalize replaces them with localized text,
		/// which may use only {0}, plus {1} for the saving error, or Format throws.
		/// </summary>
		private string fsMessageCannotDeleteUser = "You can not delete user [{0}] becouse this user is active.";
		private string fsMessageCannotDeleteAdmin = "User [{0}] can not be deleted.";
		private string fsMessageDeleteUserConfirmation = "Do you really want to delete user [{0}]?";
		private string fsMessageSavingError = "XML file [{0}] saving error.\r\n {1}";
		/// <summary>
		/// The parent is stored and the designer controls are created before mInitializeContainer,
		/// which fills the list and builds the menus from those controls.
		/// </summary>
		public frmDetailUser(frmMain oParent)
		{
			foParent = oParent;
			InitializeComponent();

			mInitializeContainer();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Appends one row per child of the root element without clearing the list first, so
		/// callers clear it before reloading. Each attribute goes into the slot at its column's
		/// collection index: login 0, last name 1, first name 2. The row Text is therefore the
		/// login, and a missing attribute leaves its slot null.
		/// </summary>
		private void mLoadUsers()
		{
			string Data=ZipHandler.gsLoad(CInstallationDir.psExePath+"SYS\\access.sys");
			XmlDocument XmlUsers=new XmlDocument();
			XmlUsers.LoadXml(Data);
			XmlElement docRoot = XmlUsers.DocumentElement;
			XmlAttribute surname; 
			XmlAttribute firstname; 
			XmlAttribute login;
			ListViewItem oItem;
			for (int i=0;i < docRoot.ChildNodes.Count;i++)
			{
				string[] asItems=new string[lvwUsers.Columns.Count];
				surname=docRoot.ChildNodes[i].Attributes["surname"];
				if (surname!=null)
					asItems[lvwUsers.Columns.IndexOf(colLastName)]=surname.Value;
				
				firstname=docRoot.ChildNodes[i].Attributes["firstname"];
				if (firstname!=null)
					asItems[lvwUsers.Columns.IndexOf(colFirstName)]=firstname.Value;
	
				login=docRoot.ChildNodes[i].Attributes["login"];
				if (login!=null)
					asItems[lvwUsers.Columns.IndexOf(colLogin)]=login.Value;

				oItem = new ListViewItem();
				// Slot 0 becomes the item text and the remaining slots become subitems in order,
				// which matches the column collection.
				oItem.Text=asItems[0];
				for (int j=1;j<asItems.Length;j++)
				{
					oItem.SubItems.Add(asItems[j]);					
				}
				lvwUsers.Items.Add(oItem);
			}
		}

		/// <summary>
		/// Selects the first row whose login cell equals sLogin exactly (case-sensitive) and stops
		/// there. If nothing matches, nothing is selected.
		/// </summary>
		private void mSelectUser(string sLogin)
		{
			for (int i=0;i<lvwUsers.Items.Count;i++)
			{
				if (lvwUsers.Items[i].SubItems[lvwUsers.Columns.IndexOf(colLogin)].Text==sLogin)
				{
					lvwUsers.Items[i].Selected=true;
					break;
				}
			}
		}
		private void mInitializeContainer()
		{
			// The sorter must be set before loading so items are ordered by CColumnSorter as they
			// are added.
			lvwUsers.ListViewItemSorter = new CColumnSorter();

			// Loading, menu building and button layout run in this order. mArrangeButtons ends by
			// applying the enabled states for the current selection.
			mLoadUsers();
			mBuildMenu();
			mArrangeButtons();
			
			// Registered after mBuildMenu because mLocalize reads the menu items that mBuildMenu
			// creates.
			Localizer.gRegister(new Localizer.EventLocalizerMethod(mLocalize), LocalizePriority.lpDependOnIndependent);
		}
		/// <summary>
		/// Non-admins see only Edit and Change Password, which are moved to the right edge with
		/// 5-pixel gaps.
		/// </summary>
		private void mArrangeButtons()
		{
			btnInsert.Visible = UserInformation.pbAdmin; 
			btnResetPassword.Visible = UserInformation.pbAdmin; 
			btnRemove.Visible = UserInformation.pbAdmin; 

			if (!UserInformation.pbAdmin)
			{
				// Example: with a client width of 728 and a button width of 125, Change Password
				// moves to x = 598, and Edit, at the default button width of 75, moves to 598 - 75
				// - 5 = 518.
				int iX = ClientRectangle.Width - btnChangePassword.Width - 5;
				btnChangePassword.Location = new Point(iX, btnChangePassword.Location.Y);
				btnEdit.Location = new Point(iX - btnEdit.Width - 5, btnEdit.Location.Y);
			}

			// The handler ignores its arguments, so passing nulls works here to set the initial
			// enabled state.
			lvwUsers_SelectedIndexChanged(null, null);

		}
		/// <summary>
		/// miAddUser, miDeleteUser and miResetPassword are created only for administrators and stay
		/// null otherwise, so every later use of them sits behind a pbAdmin check. The Search
		/// parent item and Search... share miSearching_Click.
		/// </summary>
		private void mBuildMenu()
		{
			miEditUser = new IconMenuItem("Edit User...", new EventHandler(miEditUser_Click), Globals.poIcons.poIconEdit, null);
			miEditUser.DefaultItem = true;

			popUsers.MenuItems.Add(miEditUser);
			
			if( UserInformation.pbAdmin )
			{
				miAddUser = new IconMenuItem("Add User...", new EventHandler(miAddUser_Click), Globals.poIcons.poIconInsert, null, Shortcut.Ins);
				miDeleteUser = new IconMenuItem("Delete User", new EventHandler(miDeleteUser_Click), Globals.poIcons.poIconDelete, null, Shortcut.Del);

				popUsers.MenuItems.Add(miAddUser);
				popUsers.MenuItems.Add(miDeleteUser);

				miResetPassword = new IconMenuItem("Reset password", new EventHandler(miResetPassword_Click), Globals.poIcons.poIconPassword, null);
				popUsers.MenuItems.Add(miResetPassword);
			}
				
			popUsers.MenuItems.Add(new IconMenuItem("-", null, null, null));

			miChangePassword = new IconMenuItem("Change Password...", new EventHandler(miChangePassword_Click), Globals.poIcons.poIconPassword, null);

			popUsers.MenuItems.Add(miChangePassword);
			popUsers.MenuItems.Add(new IconMenuItem("-", null, null, null));

		
			miSorting = new IconMenuItem("Sort", new EventHandler(miSorting_Click), Globals.poIcons.poIconSort);
			popUsers.MenuItems.Add(miSorting);

			miSearching = new IconMenuItem("Search", new EventHandler(miSearching_Click), Globals.poIcons.poIconFind);
			miSearch = new IconMenuItem("Search...", new EventHandler(miSearching_Click), Globals.poIcons.poIconFind, null, Shortcut.CtrlF);
			miSearchNext = new IconMenuItem("Search next", new EventHandler(miSearchingNext_Click), Globals.poIcons.poIconFindNext, null, Shortcut.F3);
			miSearchPrevious = new IconMenuItem("Search previous", new EventHandler(miSearchingPrevious_Click), Globals.poIcons.poIconFindPrev, null, Shortcut.ShiftF3);

			miSearching.MenuItems.Add(miSearch);
			miSearching.MenuItems.Add(miSearchNext);
			miSearching.MenuItems.Add(miSearchPrevious);

			popUsers.MenuItems.Add(miSearching);
		}
		/// <summary>
		/// Checks run in order: action right, selection, own login, the protected admin login, then
		/// confirmation. Each refusal returns focus to the list when it can take it.
		/// </summary>
		private void mDeleteUser()
		{
			if( !CApplication.poApp.gbActionAccess(EnumActionAccess.aacUserDelete) )
				return;

			if (lvwUsers.SelectedItems.Count==0)
				return;
			string sLogin=lvwUsers.SelectedItems[0].SubItems[lvwUsers.Columns.IndexOf(colLogin)].Text;
			if (UserInformation.psLogin==sLogin)
			{
				Messages.MsgWarning(String.Format(fsMessageCannotDeleteUser, sLogin));
				if (lvwUsers.CanFocus) lvwUsers.Focus();
				return;
			}
			if (sLogin=="admin")
			{
				Messages.MsgWarning(String.Format(fsMessageCannotDeleteAdmin, sLogin));
				if (lvwUsers.CanFocus) lvwUsers.Focus();
				return;
			}
			if (!Messages.MsgYN(String.Format(fsMessageDeleteUserConfirmation,lvwUsers.SelectedItems[0].SubItems[lvwUsers.Columns.IndexOf(colLogin)].Text)))
			{
				if (lvwUsers.CanFocus) lvwUsers.Focus();
				return;
			}

			// The document is read again from the file rather than rebuilt from the list, so
			// attributes the list does not show are kept when it is saved.
			string Data=ZipHandler.gsLoad(CInstallationDir.psExePath+"SYS\\access.sys");
			XmlDocument XmlUsers=new XmlDocument();
			XmlUsers.LoadXml(Data);
			XmlElement XmlRoot = XmlUsers.DocumentElement;
			XmlAttribute login = null;
			// Elements without a login attribute are skipped. Only the first match is removed, and
			// the loop breaks right after the removal, so the shifted child indexes are never
			// used. With no match, nothing is saved or reloaded.
			for (int i=0;i<XmlRoot.ChildNodes.Count;i++)
			{
				login=XmlRoot.ChildNodes[i].Attributes["login"];
				if (null==login)	continue;
				if (login.Value==sLogin)
				{
					XmlRoot.RemoveChild(XmlRoot.ChildNodes[i]);
					try
					{
						ZipHandler.gSave(XmlUsers.OuterXml, CInstallationDir.psExePath + "SYS\\access.sys");
					}
					catch(Exception ex)
					{
						Messages.MsgWarning(String.Format(fsMessageSavingError, CInstallationDir.psExePath + "SYS\\access.sys", ex.Message));
					}
					// The list is reloaded from the file even when saving failed, in which case
					// the user is still listed.
					lvwUsers.Items.Clear();
					mLoadUsers();
					lvwUsers_SelectedIndexChanged(null, null);
					break;
				}
			}
		}

		/// <summary>
		/// Unlike delete, this checks the selection before the action right.
		/// </summary>
		private void mEditUser()
		{
			if (lvwUsers.SelectedItems.Count==0)
				return;

			if( !CApplication.poApp.gbActionAccess(EnumActionAccess.aacUserUpdate) )
				return;

			XmlDocument XmlUsers=new XmlDocument();
			string Data=ZipHandler.gsLoad(CInstallationDir.psExePath+"SYS\\access.sys");
			XmlUsers.LoadXml(Data);
			XmlElement XmlRoot = XmlUsers.DocumentElement;
			XmlAttribute login=null; 
			XmlAttribute surname=null; 
			XmlAttribute firstname=null;
			string sLogin=lvwUsers.SelectedItems[0].SubItems[lvwUsers.Columns.IndexOf(colLogin)].Text;
			// On the matching element, missing name attributes are created empty so that the
			// dialog and the write-back have nodes to use. They reach the file only if the dialog
			// is accepted and the save runs.
			for (int i=0;i<XmlRoot.ChildNodes.Count;i++)
			{
				login=XmlRoot.ChildNodes[i].Attributes["login"];
				if (null==login)	continue;
				if (login.Value==sLogin)
				{
					surname=XmlRoot.ChildNodes[i].Attributes["surname"];
					firstname=XmlRoot.ChildNodes[i].Attributes["firstname"];
					if (surname==null)
					{						
						surname=XmlRoot.ChildNodes[i].OwnerDocument.CreateAttribute("surname");						
						XmlRoot.ChildNodes[i].Attributes.Append(surname);
					}
					if (firstname==null)
					{						
						firstname=XmlRoot.ChildNodes[i].OwnerDocument.CreateAttribute("firstname");					
						XmlRoot.ChildNodes[i].Attributes.Append(firstname);
					}

					break;
				}
			}
			// The name attributes are set only when the login was found.
			if (firstname==null)
				return;
			
			using (frmEditUser oDlg = new frmEditUser(UserEditorState.edit, login.Value))
			{
				// Read-only when a non-admin edits someone else's row. Enter and double-click
				// reach this method whatever the button state, so this is where that limit
				// applies.
				bool bIsReadOnly = !UserInformation.pbAdmin && sLogin !=UserInformation.psLogin;
				oDlg.edtFirstName.ReadOnly = bIsReadOnly;
				oDlg.edtLastName.ReadOnly = bIsReadOnly;

				oDlg.edtFirstName.Text=firstname.Value;
				oDlg.edtLastName.Text=surname.Value;
				oDlg.edtLogin.Text=login.Value;
				// Cancelling returns from inside the using block, so the dialog is still disposed
				// but the list is neither reloaded nor reselected.
				if (oDlg.ShowDialog()!=DialogResult.OK)
					return;
				firstname.Value=oDlg.edtFirstName.Text;
				surname.Value=oDlg.edtLastName.Text;
				try
				{
					ZipHandler.gSave(XmlUsers.OuterXml, CInstallationDir.psExePath + "SYS\\access.sys");
				}
				catch(Exception ex)
				{
					Messages.MsgWarning(String.Format(fsMessageSavingError, CInstallationDir.psExePath + "SYS\\access.sys", ex.Message));
				}
			}
			// After an accepted dialog, the list is rebuilt from the file, so a failed save shows
			// the old names. The edited login is reselected.
			lvwUsers.Items.Clear();
			mLoadUsers();

			mSelectUser(login.Value);
			foParent.gUpdateStatusBar();
		}
		/// <summary>
		/// Only a Cancel result stops here; any other result reloads the list from the file and
		/// selects sNewUser. This method writes nothing to the file itself.
		/// </summary>
		public void gAddUser()
		{
			if( !CApplication.poApp.gbActionAccess(EnumActionAccess.aacUserInsert) )
				return;

			using (frmEditUser oDlg = new frmEditUser(UserEditorState.add,""))
			{
				if (oDlg.ShowDialog()==DialogResult.Cancel)
					return;
				lvwUsers.Items.Clear();
				mLoadUsers();
				mSelectUser(sNewUser);
			}
		}

		/// <summary>
		/// Each button copies the text of its localized menu item so both show the same label.
		/// Admin-only items are localized only for administrators because they are null otherwise.
		/// The current templates are passed as the third argument to gsText.
		/// </summary>
		protected override void mLocalize()
		{
			// Selected User Column Text //
			Localizer.gLocalize(102, 101, lvwUsers.Columns[lvwUsers.Columns.IndexOf(colLastName)]);
			Localizer.gLocalize(102, 102, lvwUsers.Columns[lvwUsers.Columns.IndexOf(colFirstName)]);
			Localizer.gLocalize(102, 103, lvwUsers.Columns[lvwUsers.Columns.IndexOf(colLogin)]);
			// Selected User //
			// >> Local Menu Text << //
			Localizer.gLocalize(102, 107, miChangePassword); btnChangePassword.Text = miChangePassword.Text;
			Localizer.gLocalize(102, 105, miEditUser); btnEdit.Text = miEditUser.Text;			
			if( UserInformation.pbAdmin )
			{
				Localizer.gLocalize(102, 104, miAddUser); btnInsert.Text = miAddUser.Text;
				Localizer.gLocalize(102, 106, miDeleteUser); btnRemove.Text = miDeleteUser.Text;
				Localizer.gLocalize(102, 108, miResetPassword); btnResetPassword.Text = miResetPassword.Text;
			}

			Localizer.gLocalize(1, 305, miSorting); 
			// >> Submenü zu Suchen lokalisieren << //
			Localizer.gLocalize(1, 301, miSearching);
			Localizer.gLocalize(1, 302, miSearch);
			Localizer.gLocalize(1, 303, miSearchNext);
			Localizer.gLocalize(1, 304, miSearchPrevious);

			// >> Messagebox Texte << //
			fsMessageCannotDeleteUser = Localizer.gsText(1000, 106, fsMessageCannotDeleteUser);
			fsMessageDeleteUserConfirmation = Localizer.gsText(1000, 107, fsMessageDeleteUserConfirmation);
			fsMessageSavingError = Localizer.gsText(1000, 108, fsMessageSavingError);
			fsMessageCannotDeleteAdmin = Localizer.gsText(1000, 157, fsMessageCannotDeleteAdmin);
		}
		public void gAddRight()
		{
			Globals.poRightManager.gAddItem(lvwUsers, 102, 201, this);
		}
		/// <summary>
		/// Opens frmEditPassword for the selected login. When gbShowDialog reports success, the row
		/// matching sNewUser is selected; the list is not reloaded.
		/// </summary>
		private void mResetPassword()
		{
			if( !CApplication.poApp.gbActionAccess(EnumActionAccess.aacUserPassword) )
				return;

			if (lvwUsers.SelectedItems.Count==0)
				return;
			string sLogin=lvwUsers.SelectedItems[0].SubItems[lvwUsers.Columns.IndexOf(colLogin)].Text;

			using (frmEditPassword oDlg = new frmEditPassword(sLogin))
			{
				if (!oDlg.gbShowDialog())
					return;
				mSelectUser(sNewUser);
			}

		}

		/// <summary>
		/// The column AddRange order here fixes the collection indexes (login 0, last name 1, first
		/// name 2) that mLoadUsers and the SelectedItems[0].Text login checks depend on.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.pnlContainer = new System.Windows.Forms.Panel();
			this.pnlButtons = new System.Windows.Forms.Panel();
			this.btnChangePassword = new System.Windows.Forms.Button();
			this.btnEdit = new System.Windows.Forms.Button();
			this.btnResetPassword = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnInsert = new System.Windows.Forms.Button();
			this.lvwUsers = new System.Windows.Forms.ListView();
			this.colLogin = new System.Windows.Forms.ColumnHeader();
			this.colLastName = new System.Windows.Forms.ColumnHeader();
			this.colFirstName = new System.Windows.Forms.ColumnHeader();
			this.popUsers = new System.Windows.Forms.ContextMenu();
			this.pnlContainer.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlContainer
			// 
			this.pnlContainer.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.pnlButtons,
																					   this.lvwUsers,
																					   this.label1});
			this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContainer.Location = new System.Drawing.Point(0, 0);
			this.pnlContainer.Name = "pnlContainer";
			this.pnlContainer.Size = new System.Drawing.Size(728, 478);
			this.pnlContainer.TabIndex = 0;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.btnChangePassword,
																					 this.btnEdit,
																					 this.btnResetPassword,
																					 this.btnRemove,
																					 this.btnInsert});
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point(0, 438);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(728, 40);
			this.pnlButtons.TabIndex = 2;
			// 
			// btnChangePassword
			// 
			this.btnChangePassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChangePassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnChangePassword.Location = new System.Drawing.Point(461, 8);
			this.btnChangePassword.Name = "btnChangePassword";
			this.btnChangePassword.Size = new System.Drawing.Size(125, 23);
			this.btnChangePassword.TabIndex = 3;
			this.btnChangePassword.Text = "Change password...";
			this.btnChangePassword.Click += new System.EventHandler(this.btnChangePassword_Click);
			// 
			// btnEdit
			// 
			this.btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnEdit.Location = new System.Drawing.Point(304, 8);
			this.btnEdit.Name = "btnEdit";
			this.btnEdit.TabIndex = 0;
			this.btnEdit.Text = "Edit...";
			this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
			// 
			// btnResetPassword
			// 
			this.btnResetPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnResetPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnResetPassword.Location = new System.Drawing.Point(590, 8);
			this.btnResetPassword.Name = "btnResetPassword";
			this.btnResetPassword.Size = new System.Drawing.Size(125, 23);
			this.btnResetPassword.TabIndex = 4;
			this.btnResetPassword.Text = "Reset password...";
			this.btnResetPassword.Click += new System.EventHandler(this.btnResetPassword_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemove.Location = new System.Drawing.Point(382, 8);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.TabIndex = 2;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnInsert
			// 
			this.btnInsert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInsert.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnInsert.Location = new System.Drawing.Point(224, 8);
			this.btnInsert.Name = "btnInsert";
			this.btnInsert.TabIndex = 1;
			this.btnInsert.Text = "Insert...";
			this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
			// 
			// lvwUsers
			// 
			this.lvwUsers.AllowColumnReorder = true;
			this.lvwUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lvwUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.colLogin,
																					   this.colLastName,
																					   this.colFirstName});
			this.lvwUsers.ContextMenu = this.popUsers;
			this.lvwUsers.FullRowSelect = true;
			this.lvwUsers.HideSelection = false;
			this.lvwUsers.Location = new System.Drawing.Point(0, 0);
			this.lvwUsers.MultiSelect = false;
			this.lvwUsers.Name = "lvwUsers";
			this.lvwUsers.Size = new System.Drawing.Size(728, 440);
			this.lvwUsers.TabIndex = 0;
			this.lvwUsers.View = System.Windows.Forms.View.Details;
			this.lvwUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvwUsers_KeyDown);
			this.lvwUsers.DoubleClick += new System.EventHandler(this.lvwUsers_DoubleClick);
			this.lvwUsers.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvwUsers_ColumnClick);
			this.lvwUsers.SelectedIndexChanged += new System.EventHandler(this.lvwUsers_SelectedIndexChanged);
			// 
			// colLogin
			// 
			this.colLogin.Text = "Login";
			this.colLogin.Width = 150;
			// 
			// colLastName
			// 
			this.colLastName.Text = "Last name";
			this.colLastName.Width = 150;
			// 
			// colFirstName
			// 
			this.colFirstName.Text = "First name";
			this.colFirstName.Width = 150;
			// 
			// popUsers
			// 
			this.popUsers.Popup += new System.EventHandler(this.popUsers_Popup);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.TabIndex = 1;
			this.label1.Text = "User administration";
			// 
			// frmDetailUser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(728, 478);
			this.Controls.Add(this.pnlContainer);
			this.Name = "frmDetailUser";
			this.Closed += new System.EventHandler(this.frmDetailUser_Closed);
			this.pnlContainer.ResumeLayout(false);
			this.pnlButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Clicking the column that is already the first sort key reverses it; clicking any other
		/// column replaces all sort keys with that single column. Example: clicking Login, Login,
		/// then Last name sorts by login, reverses it, then sorts by last name. This relies on the
		/// CColumnSorter set in mInitializeContainer.
		/// </summary>
		private void lvwUsers_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// columns --> ColumnClick
			if (((CColumnSorter)lvwUsers.ListViewItemSorter).poColumns.Count > 0
				&& (((CColumnSorter)lvwUsers.ListViewItemSorter).poColumns[0] as ColumnData).piIndex == e.Column)
			{
				// We sorted with this column already, and the sort will be reverse with reverse this column's ordering //
				(((CColumnSorter)lvwUsers.ListViewItemSorter).poColumns[0] as ColumnData).gReverseSorting();
				lvwUsers.Sort();
			}
			else
			{
				// sorting happens the first time //
				ColumnData oCol = new ColumnData(lvwUsers.Columns[e.Column].Text, e.Column, true);
 
				((CColumnSorter)lvwUsers.ListViewItemSorter).poColumns.Clear();
				((CColumnSorter)lvwUsers.ListViewItemSorter).poColumns.Add(oCol);
 				
				lvwUsers.Sort();
			}
		}

		private void miDeleteUser_Click(object sender, System.EventArgs e)		=> mDeleteUser();
		private void miEditUser_Click(object sender, System.EventArgs e)		=> mEditUser();
		private void miAddUser_Click(object sender, System.EventArgs e)		=> gAddUser();
		private void miResetPassword_Click(object sender, System.EventArgs e)	=> mResetPassword();

		/// <summary>
		/// Works on the logged-in user's login, not on the selected row, which is why it is offered
		/// to every user.
		/// </summary>
		private void miChangePassword_Click(object sender, System.EventArgs e)
		{
			if( !CApplication.poApp.gbActionAccess(EnumActionAccess.aacUserPassword) )
				return;

			using (frmEditChangePassword oDlg= new frmEditChangePassword(UserInformation.psLogin))
			{
				if (!oDlg.gbShowDialog())
					return;
				mSelectUser(sNewUser);
			}
		}
		/// <summary>
		/// frmListViewSorter acts on lvwUsers directly, so nothing remains to do here after the
		/// dialog closes, whatever its result.
		/// </summary>
		private void miSorting_Click(object sender, System.EventArgs e)				// sorting lvwColumns //
		{
			using (frmListViewSorter oDlg = new frmListViewSorter(
						   lvwUsers, 
						   null))
			{
				oDlg.Icon = Globals.poIcons.poIconSort; 
				if (oDlg.ShowDialog()== DialogResult.Cancel)
					return; // nothing more to do here... //
			}

		}
		private void miSearching_Click(object sender, System.EventArgs e)
		{
			using (frmListViewSearch oDlg = new frmListViewSearch (lvwUsers))
			{
				oDlg.Icon = Globals.poIcons.poIconFind; 
				if (oDlg.ShowDialog()== DialogResult.Cancel)
					return; // nothing more to do here... //
			}
		}
		/// <summary>
		/// If frmListViewSearch has no earlier search for this list, the search dialog opens
		/// instead; otherwise the search repeats forward with an empty text argument.
		/// </summary>
		private void miSearchingNext_Click(object sender, System.EventArgs e)
		{
			if (!frmListViewSearch.gbCanSearch(lvwUsers))
				miSearching_Click(null, null);	/* no Item was searched before */
			else
				frmListViewSearch.gbSearch("", lvwUsers, null, SearchDirection.sdForward, false);
		}
		/// <summary>
		/// Same as search next, but it searches backward.
		/// </summary>
		private void miSearchingPrevious_Click(object sender, System.EventArgs e)
		{
			if (!frmListViewSearch.gbCanSearch(lvwUsers))
				miSearching_Click(null, null);	/* no Item was searched before */
			else
				frmListViewSearch.gbSearch("", lvwUsers, null, SearchDirection.sdBackward, false);
		}


		public void frmDetailUser_Closed(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// If the pointer is within the top 15 pixels of the list's client area, every item is
		/// hidden. The pointer position is used even when the menu is opened from the keyboard.
		/// Otherwise, Sort and Search need rows; admins get Edit, Delete and Reset enabled by any
		/// selection, and others get Edit only for their own login.
		/// </summary>
		private void popUsers_Popup(object sender, System.EventArgs e)
		{
			Point oPoint = new Point(Control.MousePosition.X, Control.MousePosition.Y);
			oPoint = lvwUsers.PointToClient(oPoint);

			bool bVisible = oPoint.Y > 15;

			for( int i=0; i < popUsers.MenuItems.Count; i++ )
				popUsers.MenuItems[i].Visible = bVisible;
			if( !bVisible ) return;

			bool bHasItems = lvwUsers.Items.Count != 0;

			miSearching.Enabled = bHasItems;
			miSorting.Enabled = bHasItems;

			bool bSelected = lvwUsers.SelectedItems.Count != 0;
			string sSelected = null;

			if( UserInformation.pbAdmin )
			{
				miResetPassword.Enabled = bSelected;
				miDeleteUser.Enabled = bSelected;
				miEditUser.Enabled = bSelected;
			}
			else
			{
				if( lvwUsers.SelectedItems.Count > 0 )
					sSelected = lvwUsers.SelectedItems[0].Text;

				miEditUser.Enabled = (UserInformation.psLogin == sSelected);
			}
		}
		private void lvwUsers_DoubleClick(object sender, System.EventArgs e)
		{
			mEditUser();
		}

		/// <summary>
		/// Enter, Insert and Delete run edit, add and delete. Apps or Shift+F10 (Control is not
		/// checked) opens the context menu at x 10, just below the selected row, or at y 30 when
		/// nothing is selected.
		/// </summary>
		private void lvwUsers_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
					// Enter //
				case Keys.Enter :
					mEditUser(); 
					break; 			
					// Einfügen //
				case Keys.Insert :
					gAddUser(); 
					break; 			
					// Löschen //
				case Keys.Delete :
					mDeleteUser(); 
					break; 			
			}
			// Control + Shift + F10 //
			if (e.KeyCode == Keys.Apps || (e.KeyCode == Keys.F10 && e.Shift) )
			{
				Point oPoint;
				if (lvwUsers.SelectedItems.Count>0)
					oPoint = new Point(10,	lvwUsers.SelectedItems[0].Bounds.Bottom);
				else
					oPoint = new Point(10,	30);

				lvwUsers.ContextMenu.Show(lvwUsers, oPoint); 
			}
		}

		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			mEditUser();
		}

		private void btnInsert_Click(object sender, System.EventArgs e)
		{
			gAddUser();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			mDeleteUser();
		}

		/// <summary>
		/// Admins get Edit, Remove and Reset enabled whenever a row is selected. Others can edit
		/// only the row whose text, the login, is their own, and can never remove or reset.
		/// </summary>
		private void lvwUsers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool bSelected = lvwUsers.SelectedItems.Count > 0;

			if( UserInformation.pbAdmin )
			{
				btnEdit.Enabled = bSelected;
				btnRemove.Enabled = bSelected;
				btnResetPassword.Enabled = bSelected;
			}
			else
			{
				string sSelected = null;

				if( lvwUsers.SelectedItems.Count > 0 )
					sSelected = lvwUsers.SelectedItems[0].Text;

				btnEdit.Enabled = UserInformation.psLogin == sSelected;
				btnRemove.Enabled = false;
				btnResetPassword.Enabled = false;
			}
		}

		private void btnResetPassword_Click(object sender, System.EventArgs e)
		{
			mResetPassword();
		}

		public void gResetLayout()
		{
		}
		/// <summary>
		/// Shares the menu handler, including its action-right check.
		/// </summary>
		private void btnChangePassword_Click(object sender, System.EventArgs e)
		{
			miChangePassword_Click(sender, e);
		}
	}
}
