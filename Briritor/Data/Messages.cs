/*
 * Shows the application's message boxes, all titled with one localized title, and holds message
 * formats that start in English and are replaced with catalogue texts. The static constructor
 * registers gLocalize with Localizer, which runs it at once. The first use of any Messages member
 * therefore needs the Localizer catalogues already loaded, and later language changes reach this
 * class through gDoLocalize. Overloads without an owner pass null. RightManager is a list that
 * ties objects to a catalogue id, an item id and a parent; it can drop all entries of one parent
 * and look up entries in both directions.
 */
using Briritor;
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Briritor.Data
{
	public class Messages
	{
		static string fsDeleteItem;

		static string fsEmptyField;
		static string fsInvalidField;
		static string fsFileNotExist;
		static string fsDialogTitle;
		static string fsErrorLoadingFile;
		static string fsNotInDemoMode;

		static Messages()
		{
			fsDeleteItem      = "Delete item [{0}]?";
			fsEmptyField      = "Required field is empty [{0}].";
			fsInvalidField    = "Entered value is invalid [{0}].";
			fsFileNotExist    = "File doesn't exist [{0}].";
			fsDialogTitle     = "ExConfig";
			fsErrorLoadingFile= "Error loading file {0}: {1}";
			fsNotInDemoMode    = "Requested function is not available in demo mode.";
			// Runs gLocalize at once and replaces the English defaults; an id missing from the
			// catalogue leaves "" in place of that message.
			Localizer.gRegister(new Localizer.EventLocalizerMethod(gLocalize), LocalizePriority.lpIndependent);

		}

		/// <summary>
		/// The owner of the message boxes that take none: the form that is active now.
		/// </summary>
		public static IWin32Window poMsgOwner
		{
			// Null when no form of the application is active.
			get { return Form.ActiveForm; }
		}

		//Pripravi Title pro zpravy
		static private string msGetDialogTitle()
		{
			return fsDialogTitle;
		}

		//Zprava s jednim tlacitkem OK
		public static void MsgOK(IWin32Window oOwner, string sMsg)
		{
			MessageBox.Show(oOwner, sMsg, msGetDialogTitle());
		}
	
		public static void MsgOK(string sMsg)
		{
			MsgOK(null, sMsg);
		}

		//Warning zprava s jednim tlacitkem OK
		public static void MsgWarning(IWin32Window oOwner, string sMsg)
		{
			MessageBox.Show(oOwner, sMsg, msGetDialogTitle(),   MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void MsgWarning(string sMsg)
		{
			MsgWarning(null, sMsg);
		}
	
		public static DialogResult MsgYNCancel(IWin32Window oOwner, string sMsg)
		{
			// Cancel is the default button, so pressing Enter cancels.
			return MessageBox.Show(oOwner, sMsg, msGetDialogTitle(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
		}
		public static DialogResult MsgYNCancel(string sMsg)
		{
			return MsgYNCancel(null, sMsg);
		}

		//Warning zprava s tlacitky Yes No
		public static  bool MsgYNWarning(IWin32Window oOwner, string sMsg)
		{
			bool bResult;
			DialogResult eResult =
				MessageBox.Show(oOwner, sMsg, msGetDialogTitle(),
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

			// Returns true only for Yes; No is the default button.
			if (eResult == DialogResult.Yes)
				bResult = true;
			else
				bResult = false;
			return bResult;
		}


		//Zprava s jednim tlacitkem YES a jednim NO
		public static bool MsgYN(IWin32Window oOwner, string sMsg)
		{
			bool bResult;
			DialogResult eResult =
				MessageBox.Show(oOwner, sMsg, msGetDialogTitle(),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

			if (eResult == DialogResult.Yes)
				bResult = true;
			else
				bResult = false;
			return bResult;
		}

		public static bool MsgYN(string sMsg)
		{
			return MsgYN(null, sMsg);
		}

		//Zpráva s tlacitky yes a no pro vymazani polozky identifikovane sItem
		public static bool MsgDelete(string sItem)
		{
			// Example: with the English default, "Tank" gives "Delete item [Tank]?"; the result is
			// true only for Yes.
			return MsgYN(string.Format(fsDeleteItem, sItem));
		}

		//Zprava o prazdnem povinnem fieldu
		public static void gMsgEmptyField(IWin32Window oOwner, string sField)
		{
			// Ampersands that mark access keys in a label are removed, so "&Name" shows as "Name".
			MsgWarning(oOwner, string.Format(fsEmptyField, sField.Replace("&", "")));
		}


		public static void MsgEmptyField(string sField)
		{
			gMsgEmptyField(null, sField);
		}

		//Zprava o neplatne hodnote vstupniho fieldu
		public static void gMsgNotValidField(IWin32Window oOwner, string sField)
		{
			MsgWarning(oOwner, string.Format(fsInvalidField, sField.Replace("&", "")));
		}


		public static void MsgFileNotExist(string sFile)
		{
			MsgWarning(MsgFileNotExistText(sFile));
		}

		public static void MsgErrorLoadingFile(string sFile, string sText)
		{
			MsgWarning(MsgErrorLoadingFileText(sFile, sText));
		}

		public static string MsgFileNotExistText(string sFile)
		{
			return string.Format(fsFileNotExist, sFile);
		}


		public static void MsgNotInDemoMode()
		{
			MsgInfo(fsNotInDemoMode);
		}

		public static void gMsgNotInDemoMode(IWin32Window oOwner)
		{
			MsgInfo(oOwner, fsNotInDemoMode);
		}

		public static string MsgErrorLoadingFileText(string sFile, string sText)
		{
			return string.Format(fsErrorLoadingFile, sFile, sText);		
		}


		//Zprava s jednim tlacitkem OK a ikonkou informace
		public static void MsgInfo(IWin32Window oOwner, string sText)
		{
			MessageBox.Show(oOwner, sText, msGetDialogTitle(),
				MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void MsgInfo(string sText)
		{
			MsgInfo(null, sText);
		}

		public static void gLocalize()
		{
			fsDeleteItem   = Localizer.gsText(1000, 102);
			fsEmptyField   = Localizer.gsText(1000, 101);
			fsFileNotExist = Localizer.gsText(1000, 103);
			// The title comes from catalogue 117, unlike the other texts, which come from
			// catalogue 1000.
			fsDialogTitle  = Localizer.gsText(117,  104);
			fsInvalidField = Localizer.gsText(1000, 131);
			fsErrorLoadingFile = Localizer.gsText(1000, 172);
			fsNotInDemoMode    = Localizer.gsText(1000, 211);
		}

	}

	//Trida slouzi k praci s pravy trid. Seznam je polozka enterprise dat!

	public class RightManager : ArrayList
	{
		public RightManager()
		{
		}

		/// <summary>
		/// oParent groups the entries, for example by form, so that gRemoveItems can drop them
		/// together.
		/// </summary>
		public void gAddItem(object oObject, int iCatalog, int iItem, object oParent)
		{
			RightItem oRightItem = new RightItem();
			oRightItem.oObject = oObject;
			oRightItem.iCatalog = iCatalog;
			oRightItem.iItem   = iItem;
			oRightItem.oParent = oParent;
			this.Add(oRightItem);
		}

		public void gRemoveItems(object oParent)
		{
			// Walks backward so that RemoveAt does not skip entries; parents are compared by
			// reference.
			for(int i = this.Count-1;  i >= 0; i--)
				if (((RightItem)this[i]).oParent == oParent)
					this.RemoveAt(i);
		}

		public object goGetObject(int iCatalog, int iItem)
		{
			// Returns the first match in insertion order, or null when there is none.
			foreach(RightItem oRightItem in this)
				if (oRightItem.iItem == iItem && oRightItem.iCatalog == iCatalog)
					return oRightItem.oObject;
			return null;
		}


		/// <summary>
		/// Compares objects by reference and leaves iCatalog and iItem untouched when no entry
		/// holds the object.
		/// </summary>
		public bool gbGetCatalogData(object oObject, ref int iCatalog, ref int iItem)
		{
			foreach(RightItem oRightItem in this)
				if (oRightItem.oObject == oObject)
				{
					iCatalog = oRightItem.iCatalog;
					iItem    = oRightItem.iItem;
					return true;
				}
			return false;
		}

	}

}
