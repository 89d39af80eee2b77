/*
 * Models device parameters whose value is picked from a list, loaded from a device XML section and
 * edited through a combo box. DeviceParamSelection keeps ParamItemSel choices in foItems and
 * stores the selected item's id string in foValue, or an edit item object with id "-1" for typed
 * text. It fills a SelectorPanel in gbSetValueToControl and reads the choice back in gSetValue.
 * The icon and image subclasses change the XML section name, the icon manager and the panel image
 * layout through virtual hooks. DeviceParamSelectionObject holds CSelectionObjectBase objects as
 * values, and DeviceParamSelectionEdit saves, backs up and restores the typed edit item.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Briritor.Data;
using Quabemex;

namespace Devices
{
	#region DeviceParamSelection
	/// <summary>
	/// Class DeviceParamSelection storage prameter fixed values selection.
	/// </summary>
	public class DeviceParamSelection : DeviceParam
	{
		#region Fields
		/// <summary>
		/// Element name returned by msGetExtraSelection; subclasses return their own name so they
		/// read a different section.
		/// </summary>
		protected const string csDVCParamExtraSelection = "extraselection";
		protected const string csXmlParamItems = "items";

		/// <summary>
		/// Choices as ParamItemSel; their order is the combo order, so a combo index maps straight
		/// back to an item here.
		/// </summary>
		protected ArrayList foItems;
		/// <summary>
		/// Caller's change handler; it is set only after the first fill in goCreateControl and is
		/// called from mComboChanged.
		/// </summary>
		protected System.EventHandler feChanged;
		/// <summary>
		/// Panel built by the last goCreateControl call; mComboChanged passes it as the sender to
		/// feChanged.
		/// </summary>
		protected SelectorPanel foPanel = null;

		/// <summary>
		/// When true the combo holds ComboBoxExItem wrappers with icons, which gSetValue must
		/// unwrap.
		/// </summary>
		protected bool fbSelectionIcon = false;
		/// <summary>
		/// When true the combo accepts typed text, which gSetValue turns into the "-1" edit item.
		/// </summary>
		protected bool fbEditable = false;
		/// <summary>
		/// Set while gbSetValueToControl refills the combo, so that nested calls it triggers return
		/// at once.
		/// </summary>
		protected bool fbUpdating = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor DeviceParamSelection() instantiate DeviceParamSelection class.
		/// </summary>
		public DeviceParamSelection()
		{
			// Created here so that loading and lookups never meet a null list.
			foItems = new ArrayList();
		}
		/// <summary>
		/// Chains to this() so the items list exists before the flags are set.
		/// </summary>
		public DeviceParamSelection(bool bSelectionIcon, bool bEditable):this()
		{
			fbSelectionIcon = bSelectionIcon;
			fbEditable = bEditable;
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Linear search on sValue where the first match wins, so with duplicate ids only the first
		/// is reachable. Items loaded from XML always have an id, so a null key (foValue holding an
		/// edit item) finds none of them.
		/// </summary>
		protected ParamItemSel moGetItemInternal(string sKey)
		{
			foreach(ParamItemSel oItem in foItems)
			{
				if(oItem.sValue == sKey)
					return oItem;
			}
			return null;
		}
		public ParamItemSel goFindItem(string sKey)
		{
			return moGetItemInternal(sKey);
		}
		/// <summary>
		/// Example: the selected item "3" has a detail store of 4 entries, so 4 values are
		/// produced; with no own store the param-less store's count is used, and with neither the
		/// count is 1.
		/// </summary>
		protected override int miGetParamValueCount()
		{
			// A value that matches no item, such as null or an edit item, has no store of its own.
			ParamItemSel oSel = moGetItemInternal(foValue as String);
			DetailStore oStore = oSel == null ? null : foDetailStores[oSel.sValue];
			// The store is cast to ArrayList to read its count.
			if(oStore != null) return (oStore as ArrayList).Count;
			else if(this.foDetailStores.gbIsParamLess()) 
			{
				oStore = foDetailStores.goGetParamLess();
				return ((ArrayList)oStore).Count;
			}
			return 1;
		}

		/// <summary>
		/// Builds the value for entry iIndex: first from the selected item (id, data) and the
		/// parameter's own hardware target, then the detail store entry overrides the hardware
		/// target and the data.
		/// </summary>
		protected override TypeParamValue mrGetParamValue(int iIndex)
		{
			TypeParamValue oRes=new TypeParamValue();
			ParamItemSel oSel = moGetItemInternal(foValue as String);

			#region Local selection
			// No selected item gives a default TypeParamValue.
			if(oSel == null) return oRes;
			//Set from primary
			oRes.oValue = oSel.sValue;
			oRes.oData = oSel.sData;
			oRes.sHwParameter = base.psHWParameter;
			oRes.eHwSet = base.peHWSet;
			#endregion

			DetailStore oStore = foDetailStores[oSel.sValue];
			// The param-less store is used only when the item has no store of its own and one
			// exists.
			if(oStore == null && foDetailStores.gbIsParamLess() == false) return oRes;
			if(oStore == null) oStore = foDetailStores.goGetParamLess();
			if(oStore == null) return oRes;

			#region Processing detail value
			DetailStoreItem oItem = (DetailStoreItem)oStore.goGetItem(iIndex);
			// When no entry comes back for iIndex, the item-level result stands.
			if(oItem == null) return oRes;
			oRes.eHwSet = oItem.eHwSet;//Overwrite parameter value of detail
			oRes.sHwParameter = oItem.sHwParameter;
			// Data "{value}" keeps the selected item's own data instead of the entry's.
			if(oItem.sData != "{value}") 
				oRes.oData = oItem.sData;
            return oRes;
			#endregion
		}
		#endregion

		#region Virtual methods
		/// <summary>
		/// Virtual function msGetExtraSelection().
		/// </summary>
		public virtual string msGetExtraSelection()
		{
			return csDVCParamExtraSelection;
		}
		/// <summary>
		/// Icons come from the 16-pixel manager only when selection icons are on; null means items
		/// get no icon.
		/// </summary>
		protected virtual IconManager moGetIconManager()
		{
			if(fbSelectionIcon)
				return IconManagers.goGetByIconSize(16);
			return null;
		}
		/// <summary>
		/// Hook run with the extra section before items are read; the base does nothing.
		/// </summary>
		protected virtual void mLoadFromExtraSection(XmlNode oExtraNode, bool bLocalizeOnly)
		{
		}
		#endregion

		#region Virtual abstract methods
		public override void gProcessHelpMark(ref string sMark)
		{
			// A value that names no item, such as an edit item, leaves the mark as it is.
			if(foValue == null) return;
			ParamItemSel oItem = moGetItemInternal(foValue as String);
			if(oItem != null && oItem.sMark != null) sMark = oItem.sMark;
		}
		/// <summary>
		/// Full load builds new items from the section; with bLocalizeOnly it only updates the text
		/// and icon of items already present with the same id.
		/// </summary>
		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);

			XmlNode oExtraNode = oPartNode[msGetExtraSelection()]; //<extraselection>
			// With no section the items list is left as is.
			if(oExtraNode == null) return; //Not loading items, do nothing-> can set by program
			XmlNode oItemsNode = oExtraNode[csXmlParamItems];
			// Runs before the items are read, so anything it sets is in place when
			// moGetIconManager is called below.
			mLoadFromExtraSection(oExtraNode, bLocalizeOnly);

			IconManager oIconManager = moGetIconManager();
			if(oItemsNode != null)
			{
				foreach(XmlNode oNode in oItemsNode)
				{
					// Only "item" children count; others are ignored.
					if(oNode.Name != "item") continue;

					string sText = null;
					string sValue = Lib.gsXmlAttr(oNode, "id");
					// A missing id aborts the load, while a missing name only skips that item.
					if(sValue == null)
						throw new ExceptionParam(string.Format("The element [item] without attribute [id] was found inside of parameter [{0}]!", psId));
					sText = Lib.gsXmlAttr(oNode,"name");
					if(sText == null)
					{
                        continue;
					}
					string sFileNameLite = Lib.gsXmlAttr(oNode, "icon");
					// The path is built for every item but used only when an icon manager exists.
					string sIconFileName = CInstallationDir.gsBuildIcoPath(sFileNameLite, "ico");
					if(bLocalizeOnly)
					{
						//Localize item
						ParamItemSel oFoundItem = moGetItemInternal(sValue);
						if(oFoundItem != null)
						{
							// An empty localized name keeps the current text.
							if(sText != String.Empty)
								oFoundItem.sText = sText;
							// -1 means no icon was added, so the current icon index is kept.
							int iFileIndex = -1;
							if(oIconManager != null)
								iFileIndex = oIconManager.giCheckAddIcon(sIconFileName);
							if(iFileIndex > -1) oFoundItem.iIconIndex = iFileIndex;
						}
					}
					else
					{
						ParamItemSel oItem = new ParamItemSel();
						oItem.sValue = sValue;
						oItem.sText = sText;
						oItem.sData = Lib.gsXmlAttr(oNode, "data");
						oItem.sMark = Lib.gsXmlAttr(oNode, "mark");
						if(oIconManager != null)
							oItem.iIconIndex = oIconManager.giCheckAddIcon(sIconFileName);
						// Appended to the list; lookups by id still return the first item with
						// that id.
						poItems.Add(oItem);
					}
				}
			}
			// Defaults are read after the items list has been filled.
			mLoadDefault(oExtraNode, bLocalizeOnly);
		}
		#endregion

		#region Properties
		public override void gClear()
		{
			foValue = foDefault;
		}
		/// <summary>
		/// The setter replaces the list wholesale; later fills and lookups use the new list.
		/// </summary>
		public ArrayList poItems
		{
			get{return foItems;}
			set{foItems = value;}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Items are copied one by one through gCopyFrom, so changing an item here leaves the
		/// source's items untouched.
		/// </summary>
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamSelection) 
			{
				foItems = new ArrayList();
				foreach(ParamItemSel oItemSource in (oParam as DeviceParamSelection).poItems)
				{
					ParamItemSel oItem = new ParamItemSel();
					oItem.gCopyFrom(oItemSource);
					foItems.Add(oItem);
				}
			}
		}
		/// <summary>
		/// Layout hooks for the panel; the base shows no image, with zero size and position.
		/// </summary>
		protected virtual bool mbHasIconOnPanel()
		{
			return false;
		}
		protected virtual Size moGetImageSize()
		{
			return new Size(0,0);
		}
		protected virtual Point moGetImagePosition()
		{
			return new Point(0,0);
		}
		protected virtual bool mbAlignImage()
		{
			return false;
		}
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			// Cleared so that the fill below runs with no caller handler stored.
			feChanged = null;

			bool bHasIcon = mbHasIconOnPanel();
			Size oImageSize = moGetImageSize();
			Point oImagePosition = moGetImagePosition();

			// Width is fiForceWidth, or 200 when it is 0; height is 23.
			foPanel = new SelectorPanel(bHasIcon, new System.Drawing.Size(fiForceWidth == 0 ? 200:fiForceWidth, 23), 
				oImageSize, oImagePosition, fbSelectionIcon, mbAlignImage());
			foPanel.oCombo.Enabled = !fbReadOnly && !bForceReadOnly;
			// DropDown style lets the user type text that is not in the list.
			if(fbEditable) foPanel.oCombo.DropDownStyle = ComboBoxStyle.DropDown;

			if(fbSelectionIcon) 
				(foPanel.oCombo as ComboBoxEx).poImageList = IconManagers.goGetByIconSize(16).poImageList;
			// Handlers are attached only after this fill, so filling does not raise the caller's
			// change event.
			gbSetValueToControl(foPanel, foValue);//Fill
			feChanged = eChanged;
			foPanel.oCombo.SelectedIndexChanged += new EventHandler(mComboChanged);
			// Typed text reports straight to the caller, bypassing mComboChanged.
			if(fbEditable) foPanel.oCombo.TextChanged += new EventHandler(eChanged);

			return foPanel;
		}
		/// <summary>
		/// gValueFromXml read parameter value.
		/// A saved value that names no item falls back to the default.
		/// </summary>
		/// <param name="oNode">XmlNode</param>
		public override void gValueFromXml(XmlNode oNode, bool bLoadingDefault)
		{
			// Default load reads "id" and turns an unknown id into null; saved value load reads
			// "value" and turns an unknown id into foDefault. Example: saved "7" with items "1"
			// and "2" gives foDefault.
			if(bLoadingDefault == true)
			{
				mStringToValue(Lib.gsXmlAttr(oNode, "id"));
				if(foValue == null || moGetItemInternal(foValue as String) != null) return;
				//Backward compatibility if one edit file from renumbered device!
				foValue = null;
			}
			else
			{
				mStringToValue(Lib.gsXmlAttr(oNode, "value"));
				if(foValue == null || moGetItemInternal(foValue as String) != null) return;
				//Commissioning file contains old parameter value (renumbered to other smart)?! -> use default!
				foValue = foDefault;
			}
		}

		/// <summary>
		/// ToString() convert contain parameter value to string representation.
		/// </summary>
		/// <returns>Parameter controll string representation.</returns>
		public override String ToString()
		{
			// Empty for no value or one that names no item, which includes an edit item object.
			if(foValue == null) return "";
			ParamItemSel oItem = moGetItemInternal(foValue as String);
			if(oItem == null) return "";
			else return oItem.sText;
		}

		/// <summary>
		/// Rebuilds the whole item list on each call and selects the item matching oValue, given
		/// either as an id or as a ParamItemSel.
		/// </summary>
		public override bool gbSetValueToControl(Control oControlGeneric, object oValue)
		{
            // Setting the text or index can raise events that call back here; returning true skips
            // the nested refill.
            if (fbUpdating) return true; //Select ot string change evoke fill -> cancel recursion
			SelectorPanel oResControl = oControlGeneric as SelectorPanel;
			oResControl.oCombo.BeginUpdate();//Lock
			try
			{
				fbUpdating = true;
                oResControl.oCombo.Items.Clear();
				IconManager oIconManager = moGetIconManager();
				int i=0;
				foreach(ParamItemSel oItem in poItems)
				{
					if(fbSelectionIcon) oResControl.oCombo.Items.Add(new ComboBoxExItem(oItem, oItem.iIconIndex));
					else oResControl.oCombo.Items.Add(oItem);
					if(oValue != null)
					{
						// A ParamItemSel value such as the edit item only sets the shown text and
						// leaves SelectedIndex unchanged.
						if(oValue is ParamItemSel)
						{
							if(oItem.sValue == (oValue as ParamItemSel).sValue)
								oResControl.oCombo.Text = oItem.sText;
						}
						else
						{
							// Ids are compared as strings; i counts every added item, so it equals
							// the combo index. With several matches the last one stays selected.
							if(oItem.sValue == oValue.ToString())
							{
								oResControl.oCombo.SelectedIndex = i;
								//Set icon
								if(oResControl.oPicture != null && oItem.iIconIndex > -1 && oIconManager != null)
									oResControl.oPicture.Image = oIconManager[oItem.iIconIndex];									
							}
						}
					}
					i++;
				}
			}
			finally
			{
				// The finally block always ends the update and clears the guard, even when filling
				// throws.
				oResControl.oCombo.EndUpdate();//Unlock
				fbUpdating = false;
			}

			return true;
		}

		/// <summary>
		/// Notifies the caller first, then updates the panel picture from the newly selected item's
		/// icon.
		/// </summary>
		private void mComboChanged(Object o, EventArgs arg)
		{
			feChanged(foPanel, arg);
			IconManager oIconManager = moGetIconManager();
			ComboBox oCombo = o as ComboBox;
			SelectorPanel oPanel = oCombo.Parent as SelectorPanel;
			if(oPanel.oPicture == null) return;
			ParamItemSel oItem = (ParamItemSel)(oPanel.oCombo.SelectedItem);
			// An item with icon index -1 clears the picture.
			if(oItem.iIconIndex == -1) oPanel.oPicture.Image = null;
			else if(oIconManager != null)//Set icon
				oPanel.oPicture.Image = oIconManager[oItem.iIconIndex];
		}

		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			// Points focus at the combo; empty means no list item is selected, even if text was
			// typed.
			oFocusedControl = (oControl as SelectorPanel).oCombo;
			return (oControl as SelectorPanel).oCombo.SelectedIndex == -1;
		}
		#region Validations
		/// <summary>
		/// Compares string forms; null on either side counts as a mismatch.
		/// </summary>
		public override bool gbCheckValue(object oValue)
		{
			if(oValue == null || foValue == null) return false;
			return oValue.ToString() == foValue.ToString();
		}
		/// <summary>
		/// Returns true whatever the combo shows, because choices come from the list.
		/// </summary>
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			ComboBox oControlCombo=null;
			foreach(Control oControlIntern in oControl.Controls)//Find oCombo
			{
				if(oControlIntern is ComboBox) 
				{
					oControlCombo = oControlIntern as ComboBox;
					break;
				}
			}
			if(oControlCombo == null) return true;
			return true;//Dropdown list has restrictions
		}
		#endregion
		/// <summary>
		/// Reads the user's choice into foValue; with no selection and no text, foValue is left
		/// unchanged.
		/// </summary>
		public override void gSetValue(Control oControl)
		{
			ComboBox oControlCombo=null;
			foreach(Control oControlIntern in oControl.Controls)//Find oCombo
			{
				if(oControlIntern is ComboBox) 
				{
					oControlCombo = oControlIntern as ComboBox;
					break;
				}
			}
			if(oControlCombo == null) return;
			if(oControlCombo.SelectedIndex < 0 && oControlCombo.Text == "")
				return;
			ParamItemSel oParamItem = null;
			if(fbSelectionIcon)
			{
				// In icon mode the combo item is a wrapper, so the ParamItemSel is taken from it.
				ComboBoxExItem oComboItem = (ComboBoxExItem)oControlCombo.Items[oControlCombo.SelectedIndex];
				oParamItem = oComboItem.poItem;
			}
			else if(oControlCombo.SelectedIndex > -1)
				oParamItem = (ParamItemSel)oControlCombo.Items[oControlCombo.SelectedIndex];
			if(oParamItem != null) foValue = oParamItem.sValue;
			// Example: the user picks "Auto" and types "Auto 2"; the text differs from the item's,
			// so foValue becomes the edit item with id "-1" and text "Auto 2".
			if(oParamItem == null || (fbEditable && oControlCombo.Text != oParamItem.sText))//Editable {-1, Text}
			{
				// The single "-1" item is reused, so repeated edits add no further items.
				ParamItemSel oEditItem = moGetItemInternal("-1");
				if(oEditItem == null) 
				{
					oEditItem = new ParamItemSel();
					poItems.Add(oEditItem);
				}
				oEditItem.sText = oControlCombo.Text;
				oEditItem.sValue = "-1";
				foValue = oEditItem;
			}
		}
		#endregion
		/// <summary>
		/// The raw string is stored, so a missing attribute leaves foValue null.
		/// </summary>
		protected override void mStringToValue(string sValue)
		{
			foValue = sValue;
		}
	}
	#endregion

	/// <summary>
	/// Value object for DeviceParamSelectionObject; fsText is what the combo shows and what
	/// matching compares, and the empty XML hooks are for subclasses.
	/// </summary>
	public class CSelectionObjectBase
	{
		public string fsText = null;
		public object foData = null;

		public virtual void gSaveToXml(XmlNode oNode) {}
		public virtual void gLoadFromXml(XmlNode oNode) {}
		public override string ToString()
		{
			return fsText;
		}
	}

	#region DeviceParamSelectionObject
	/// <summary>
	/// Unlike DeviceParamSelection, the value here is the selected object itself, and items are
	/// added as values are loaded, not from the device XML.
	/// </summary>
	public class DeviceParamSelectionObject : DeviceParam
	{
		protected const string csDVCParamExtraSelectionObject = "extraselectionobject";
		protected ArrayList foItems;

		public DeviceParamSelectionObject()
		{
			foItems = new ArrayList();
		}
		/// <summary>
		/// Virtual function msGetExtraSelection().
		/// </summary>
		public virtual string msGetExtraSelection()
		{
			return csDVCParamExtraSelectionObject;
		}
		#region Virtual abstract methods
		/// <summary>
		/// Only the base part is loaded; no item section is read.
		/// </summary>
		public override void gLoadFromDvcXml(XmlNode oPartNode, bool bLocalizeOnly)
		{
			base.gLoadFromDvcXml(oPartNode, bLocalizeOnly);
		}
		#endregion
		public override void gClear()
		{
			foValue = foDefault;
		}
		public ArrayList poItems
		{
			get{return foItems;}
			set{foItems = value;}
		}
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
		}
		/// <summary>
		/// A fixed DropDownList combo; the caller's handler is attached after the fill, so filling
		/// does not raise it.
		/// </summary>
		public override Control goCreateControl(EventHandler eChanged, bool bForceReadOnly)
		{
			ComboBox oCombo = new ComboBox();
			oCombo.Enabled = !fbReadOnly && !bForceReadOnly;
			oCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			oCombo.Width = 200;
			gbSetValueToControl(oCombo, foValue);//Fill
			oCombo.SelectedIndexChanged += new EventHandler(eChanged);

			return oCombo;
		}

		/// <summary>
		/// ToString() overload to convert parameter value to string.
		/// </summary>
		/// <returns>Parameter string representation.</returns>
		public override String ToString()
		{
			if(foValue == null) return "";
			return foValue.ToString();
		}

		public bool gbSetValueToControl(ComboBox oCombo, object oValue)
		{
			oCombo.BeginUpdate();//Lock
			try
			{
				oCombo.Items.Clear();
				int i=0;
				foreach(CSelectionObjectBase oItem in poItems)
				{
					oCombo.Items.Add(oItem);
					if(oValue != null)
					{
						// Items match by their text, so with several equal texts the last one is
						// selected.
						if(oItem.ToString() == oValue.ToString())
							oCombo.SelectedIndex = i;
					}
					i++;
				}
			}
			finally
			{
				oCombo.EndUpdate();//Unlock
			}
			return true;
		}

		public override bool gbEmptyControl(Control oControl, ref Control oFocusedControl)
		{
			return (oControl as ComboBox).SelectedIndex == -1;
		}
		#region Validations
		public override bool gbCheckValue(object oValue)
		{
			if(oValue == null || foValue == null) return false;
			// The values are compared by their string form, the selected object's text.
			return oValue.ToString() == foValue.ToString();
		}
		public override bool gbCheckValue(Control oControl, ref Control oFocusedControl)
		{
			return true;//Dropdown list has restrictions
		}
		#endregion
		public override void gSetValue(Control oControl)
		{
			ComboBox oCombo = (ComboBox)oControl;
			// Stores the selected object reference itself; no selection clears the value.
			if(oCombo.SelectedIndex >= 0) foValue = oCombo.Items[oCombo.SelectedIndex];
			else foValue = null;
		}

		/// <summary>
		/// Factory hook; subclasses return their own CSelectionObjectBase type so gLoadFromXml runs
		/// on it.
		/// </summary>
		protected virtual void mCreateValue()
		{
			foValue = new CSelectionObjectBase();
		}

		/// <summary>
		/// A saved value becomes foValue and joins the items only when both its data and text were
		/// loaded; loading a default clears the value.
		/// </summary>
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			if(!bLoadingDefault)
			{
				mCreateValue();
				CSelectionObjectBase oItem = (CSelectionObjectBase)foValue;
				oItem.gLoadFromXml(oXmlNode);

				if(oItem.foData != null && oItem.fsText != null)
					foItems.Add(oItem);
			}
			else 
			{
				foValue = null;
			}
		}
		/// <summary>
		/// With no value nothing is written; otherwise the object writes itself into oNode.
		/// </summary>
		public override void gValueToXml(XmlNode oNode)
		{
			if(foValue == null) return;
			CSelectionObjectBase oItem = (CSelectionObjectBase)foValue;
			oItem.gSaveToXml(oNode);
		}
	}
	#endregion

	#region DeviceParamSelectionIconBase
	/// <summary>
	/// Base icons class.
	/// </summary>
	public class DeviceParamSelectionIconBase : DeviceParamSelection
	{
		/// <summary>
		/// Panel image size, and also the icon manager size when selection icons are off.
		/// </summary>
		protected int fiIconSize = 0;

		public DeviceParamSelectionIconBase(int iIconSize):base()
		{
			fiIconSize = iIconSize;
		}

		protected override Size moGetImageSize()
		{
			return new Size(fiIconSize, fiIconSize);
		}
		protected override bool mbAlignImage()
		{
			return true;
		}
		private bool mbItemsIcons()
		{
			foreach(ParamItemSel oItem in poItems)
				if(oItem.iIconIndex > -1) return true;
			return false;
		}
		protected override bool mbHasIconOnPanel()
		{
			return true;
		}
		/// <summary>
		/// Combo icons use 16 pixels; otherwise items and the panel use the manager for fiIconSize.
		/// </summary>
		protected override IconManager moGetIconManager()
		{
			if(fbSelectionIcon)
				return IconManagers.goGetByIconSize(16);
			return IconManagers.goGetByIconSize(fiIconSize);
		}
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamSelectionIcon) 
			{
			}
		}
	}

	/// <summary>
	/// Fixed-size variants that only choose the icon size passed to the base.
	/// </summary>
	public class DeviceParamSelectionIcon16 : DeviceParamSelectionIconBase
	{
		public DeviceParamSelectionIcon16():base(16)
		{
		}
	}

	public class DeviceParamSelectionIcon32 : DeviceParamSelectionIconBase
	{
		public DeviceParamSelectionIcon32():base(32)
		{
		}
	}

	public class DeviceParamSelectionIcon48 : DeviceParamSelectionIconBase
	{
		public DeviceParamSelectionIcon48():base(48)
		{
		}
	}
	#endregion

	#region DeviceParamSelectionImg
	/// <summary>
	/// Selection whose panel shows an image positioned by foImagePosition, read from the
	/// "extraselectionimage" section.
	/// </summary>
	public class DeviceParamSelectionImg : DeviceParamSelection
	{
		private const string csImage = "image";
		private const string csImageWidth = "width";
		private const string csImageHeight = "height";
		private const string csImageLeft = "left";
		private const string csImageTop = "top";
		protected const string csDVCParamExtraSelectionImg = "extraselectionimage";

		/// <summary>
		/// When null, moGetIconManager returns null and items load without icons.
		/// </summary>
		protected IconManager foIconManager;
		protected Size foImageSize;
		protected Point foImagePosition;

		protected override bool mbHasIconOnPanel()
		{
			return true;
		}
		protected override bool mbAlignImage()
		{
			return false;
		}
		public override string msGetExtraSelection()
		{
			return csDVCParamExtraSelectionImg;
		}
		protected override IconManager moGetIconManager()
		{
			return foIconManager;
		}
		protected override Size moGetImageSize()
		{
			return foImageSize;
		}
		protected override Point moGetImagePosition()
		{
			return foImagePosition;
		}

		/// <summary>
		/// The manager is copied by reference, so both parameters use the same manager.
		/// </summary>
		public override void gAssign(DeviceParam oParam, bool bLocalizeOnly)
		{
			base.gAssign(oParam, bLocalizeOnly);
			if(oParam is DeviceParamSelectionImg) 
			{
				foIconManager = (oParam as DeviceParamSelectionImg).foIconManager;
				foImageSize = (oParam as DeviceParamSelectionImg).foImageSize;
				foImagePosition = (oParam as DeviceParamSelectionImg).foImagePosition;
			}
		}
	}
	#endregion

	#region DeviceParamSelectionIcon
	/// <summary>
	/// Class DeviceParamSelectionIcon storage prameter fixed values selection.
	/// </summary>
	public class DeviceParamSelectionIcon : DeviceParamSelection
	{
		#region Consts
		/// <summary>
		/// Size of the panel image; combo icons are on from the constructor.
		/// </summary>
		private const int ciIconSize = 16;
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor DeviceParamSelectionIcon() instantiate selector with fixed values.
		/// </summary>
		public DeviceParamSelectionIcon()
		{
			fbSelectionIcon = true;
		}
		#endregion
		protected override Size moGetImageSize()
		{
			return new Size(ciIconSize, ciIconSize);
		}
	}
	#endregion

	/// <summary>
	/// Class DeviceParamSelectionEdit storage prameter fixed values selection.
	/// </summary>
	public class DeviceParamSelectionEdit : DeviceParamSelection
	{
		#region Consts
		protected const string csXmlParamItemText = "text";
		#endregion
	
		#region Constructor
		/// <summary>
		/// Constructor DeviceParamSelectionEdit() instantiate selector with fixed values.
		/// </summary>
		public DeviceParamSelectionEdit():base(false, true)
		{
		}
		#endregion

		#region Serialize
		/// <summary>
		/// Writes one item under "items": a string value gives value=id and empty text, while the
		/// edit item gives value "-1" with its typed text.
		/// </summary>
		public override void gValueToXml(XmlNode oNode)
		{
			// No value writes nothing, as in the base class.
			if(foValue == null) return;
			string sText = "";
			string sData;
			XmlNode oItemsNode = Lib.goAppendNewElement(oNode, csXmlParamItems);
			if(foValue is ParamItemSel) 
			{
				sText = (foValue as ParamItemSel).sText;
				sData = "-1";
			}
			else sData = foValue.ToString();

			XmlNode oItemNode = Lib.goAppendNewElement(oItemsNode, "item");
			Lib.gSetNodeAttr(oItemNode, "value", sData);
			Lib.gSetNodeAttr(oItemNode, csXmlParamItemText, sText);
		}
		public override void gValueFromXml(XmlNode oXmlNode, bool bLoadingDefault)
		{
			// The base reads the value first; an "items" element, when present, overrides it.
			base.gValueFromXml (oXmlNode, bLoadingDefault); 
			XmlNode oItemsNode = oXmlNode[csXmlParamItems];
			if(oItemsNode == null) return;
			XmlNode oItemNode = oItemsNode["item"];
			if(oItemNode == null) return;
			string sValue = Lib.gsXmlAttr(oItemNode, "value");
			string sText = Lib.gsXmlAttr(oItemNode, csXmlParamItemText);

			// "-1" rebuilds the typed entry as a new selected edit item added to the list; any
			// other value is kept as an id string.
			if(sValue == "-1") 
			{
				ParamItemSel oNewItem = new ParamItemSel();
				oNewItem.sValue = sValue;
				oNewItem.sText = sText;
				oNewItem.bSelected = true;
				foItems.Add(oNewItem);
				foValue = oNewItem;
			}
			else foValue = sValue;
		}
		/// <summary>
		/// The edit item is copied so that later edits to the live item do not change the backup;
		/// strings are stored as they are.
		/// </summary>
		public override void gBackup(bool bRoot)
		{
			ParamItemSel oBackupItem = null;
			if(foValue is ParamItemSel) 
			{
				if(bRoot) 
				{
					oBackupItem = new ParamItemSel();
					foBackupRoot = oBackupItem;
				}
				else 
				{
					oBackupItem = new ParamItemSel();
					foBackup = oBackupItem;
				}
				oBackupItem.gCopyFrom(foValue as ParamItemSel);
			}
			else if(bRoot) foBackupRoot = foValue;
			else foBackup = foValue;
		}
		/// <summary>
		/// For an edit item, the typed text is written back into the listed "-1" item and foValue
		/// gets a fresh copy, so the backup stays unchanged for later restores.
		/// </summary>
		public override void gRestore(bool bRoot)
		{
			object oSource=null;
			if(bRoot) oSource = foBackupRoot;
			else oSource = foBackup;

			if(oSource is ParamItemSel) 
			{
				ParamItemSel oEditOriginal = moGetItemInternal("-1");
				if(oEditOriginal != null)
					oEditOriginal.sText = (oSource as ParamItemSel).sText;
				ParamItemSel oItemNew = new ParamItemSel();
				oItemNew.gCopyFrom(oSource as ParamItemSel);
				foValue = oItemNew;
			}
			else foValue = oSource;
		}
		#endregion
	}
}
