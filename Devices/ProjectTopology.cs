/*
 * Keeps a project's tree of topology items and the definition file that says which item types
 * exist, how they nest, their icons, maximum counts and localized names. TopologyDef's static
 * constructor loads topology.sys once into a shared XmlDocument, and every one of its static
 * lookups reads that document. Each TopologyItem keeps a reference to its type node in that
 * document and takes its icon and device-container flag from it. Topology owns the root
 * TopologyItemList, each item owns its child list, and searches, counts and collections walk this
 * tree depth first. Each item is saved as an element named after its type id, and loading looks
 * that element name up again in the definitions.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using Quabemex;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Description for TopologyItemList.
	/// </summary>
	public class TopologyItemList : System.Collections.ArrayList
	{
		//************************************************************************
		// Hierarchy of topology items.
		// topology items must contains child collection of topoplogy items.
		protected TopologyItem foOwner;
		//************************************************************************
		public TopologyItemList(TopologyItem oOwner)
		{
			// The owner is null for the root list of a Topology and for the prototype lists built
			// by TopologyDef.goGetDefinitionNodesByParent.
			foOwner = oOwner;
		}
		//********************************************************************
		public TopologyItem poOwner
		{
			get
			{
				return foOwner;
			}
		}
		//********************************************************************
		// Return standart topology item.
		// if not found return first item
		// if this list is empty return null.
		//********************************************************************
		public TopologyItem goGetDefault()
		{
			// If several items are flagged pbDefault, the first one in list order wins.
			foreach (TopologyItem oItem in this)
				if (oItem.pbDefault)
					return oItem;

			if (Count == 0)
				return null;
			return this[0] as TopologyItem;
		}
		//********************************************************************
		// Load items to topology structure.
		//********************************************************************
		public void gLoadFromXml(XmlNode oNode, Version oVersion, bool bLoadGuid)
		{
			foreach (XmlNode oChildNode in oNode.ChildNodes)
			{
				// The element name is the type id written by TopologyItem.gSaveToXml, so it is
				// looked up again among the definition types.
				string sInfo = oChildNode.Name;
				XmlNode oNodeId = TopologyDef.goFindTypesNodeId(sInfo);
				if(oNodeId == null)
				{
					// An unknown element is skipped together with its whole subtree, and a warning
					// is shown for each one.
					Messages.MsgWarning(string.Format(Topology.psUnknownTopologyDefNode,sInfo));
					continue;
				}

				// The constructor gives the item a fresh guid and the type's default text;
				// gLoadFromXml then overwrites the text, overwrites the guid when bLoadGuid is
				// true, and recurses into the children.
				TopologyItem oItem = new TopologyItem(this, oNodeId);
				Add(oItem);
				oItem.gLoadFromXml(oChildNode, oVersion,bLoadGuid);
			}
		}
		//************************************************************************
		public void gSaveToXml(XmlNode oNode, bool bGuid)
		{
			// Items are appended in list order, so the list order is the order that is saved and
			// later loaded back.
			foreach (TopologyItem oItem in this)
				oItem.gSaveToXml(oNode, bGuid);
		}
	}
	/// <summary>
	/// Description for TopologyItem.
	/// </summary>
	public class TopologyItem
	{
		//************************************************************************
		//-----------
		private string csXmlName = "name";
		private string csXmlGuid = "guid";
		//************************************************************************
		// User defined text (name of item - floor, category or anything else?
		protected string fsText;
		// guid.
		protected string fsGuid;
		//************************************************************************
		private TopologyItemList foItems;
		/// <summary>
		/// Set through pbDefault only for the prototype items made by TopologyDef.goGetListItem,
		/// and read by TopologyItemList.goGetDefault.
		/// </summary>
		private bool fbDefault = false;
		// index into item list
		private int fiIconIndex;
		// Reference to item node in topology definition.
		protected XmlNode foDefNode;
		//* Item is device container. e.g. can content address list
		protected bool fbIsDeviceContainer;
		// reference to owner.
		protected TopologyItemList foParent;
		//--- Atributes ----
		public string psTopologyDef; // id.

		//************************************************************************
		public TopologyItem(TopologyItemList oParent, XmlNode oDefinitionNode)
		{
			foParent = oParent;
			foDefNode = oDefinitionNode;
			// Must be set before gInitNew, because mLoadDefData looks up the icon by
			// psTopologyDef.
			psTopologyDef = TopologyDef.gsGetIdFromNode(oDefinitionNode);
			gInitNew();
			// This is the type's name attribute, which TopologyDef.gLocalize may already have
			// replaced with the text for the current language.
			psText = TopologyDef.gsGetTextFromNode(oDefinitionNode);
			// The child list is created last and is owned by this item, so poItems is never null
			// after construction.
			foItems = new TopologyItemList(this);
		}
		//************************************************************************
		public string psText
		{
			get
			{
				return fsText;
			}
			set
			{
				fsText = value;
			}
		}
		//************************************************************************
		public string psGuid
		{
			get
			{
				return fsGuid;
			}
		}
		//************************************************************************
		public XmlNode poDefNode
		{
			get
			{
				return foDefNode;
			}
		}
		//************************************************************************
		public int piIconIndex
		{
			get
			{
				return fiIconIndex;
			}
		}
		//************************************************************************
		public override string ToString()
		{
			return psText;
		}
		//************************************************************************
		public bool pbDefault
		{
			get
			{
				return fbDefault;
			}
			set
			{
				fbDefault = value;
			}
		}
		//************************************************************************
		public TopologyItemList poItems
		{
			get
			{
				return foItems;
			}
		}
		//************************************************************************
		public TopologyItemList poParent // Parent item list.
		{
			get
			{
				return foParent;
			}
		}
		//************************************************************************
		public bool pbIsDeviceContainer // Item is device container. e.g. can content address list
		{
			get
			{
				return fbIsDeviceContainer;
			}
		}
		//********************************************************************
		private void mLoadDefData()
		{
			string sOut = Lib.gsXmlAttr(foDefNode, "nodevicecontainer");
			// Only the exact value "1" makes a type a non-container: a missing attribute, "0" or
			// any other value gives true.
			fbIsDeviceContainer = (sOut == null || sOut != "1");
			fiIconIndex = TopologyDef.giGetTopologyIconIndex(psTopologyDef);
		}
		//********************************************************************
		// Init new topology item.
		//********************************************************************
		public void gInitNew()
		{
			mLoadDefData();
			// Each call makes a new guid, so calling gInitNew again on an existing item replaces
			// its identity.
			fsGuid = System.Guid.NewGuid().ToString();
		}

		//********************************************************************
		public void gChangeType(string sId)
		{
			// Only the type node, the id, the container flag and the icon change; the text, the
			// guid and the children are kept.
			foDefNode = TopologyDef.goFindTypesNodeId(sId);
			psTopologyDef = TopologyDef.gsGetIdFromNode(poDefNode);
			mLoadDefData();
		}
		//********************************************************************
		// Save to xml tree.
		//********************************************************************
		public void gSaveToXml(XmlNode oNode, bool bGuid)
		{
			// The element is named after the type id rather than a fixed tag, which is how
			// TopologyItemList.gLoadFromXml finds the type again.
			XmlNode oNew = Lib.goAppendNewElement(oNode, psTopologyDef);
			Lib.gSetNodeAttr(oNew, csXmlName,psText);
			// Templates are saved with bGuid false, so they carry no guid attributes.
			if(bGuid)
				Lib.gSetNodeAttr(oNew, csXmlGuid,psGuid);
			if (poItems.Count == 0)
				return;
			poItems.gSaveToXml(oNew,bGuid);
		}
		//********************************************************************
		// Load from xml tree.
		//********************************************************************
		public void gLoadFromXml(XmlNode oNode, Version oVersion, bool bLoadGuid)
		{
			// When bLoadGuid is false, the guid made in the constructor stays, so every load from
			// a template gives new guids.
			fsText = Lib.gsXmlAttr(oNode, csXmlName);

			if(bLoadGuid)
				fsGuid = Lib.gsXmlAttr(oNode, csXmlGuid);

			// Must reload because change of topology definition.
			// if not found, set default icon from definitions.
			fiIconIndex = TopologyDef.giGetTopologyIconIndex(oNode.Name);
			if (oNode.ChildNodes.Count == 0)
				return;
			// Children are appended to the existing child list, which is not cleared here.
			foItems.gLoadFromXml(oNode, oVersion, bLoadGuid);
		}
		//********************************************************************
		public void gClear()
		{
			// Only the direct child list is cleared, and the subtrees below those children go with
			// them.
			foItems.Clear();
		}
	}

	/// <summary>
	/// Description for Topology.
	/// </summary>
	public class Topology
	{
		//************************************************************************
		// Localize texts.
		private static string fsInvalidTemplate = "Invalid template file [{0}]!";
		/// <summary>
		/// {0} is the element name that was not found among the definition types.
		/// </summary>
		public static string psUnknownTopologyDefNode = "Unknown topology definition node [{0}]!";
		/// <summary>
		/// {0} is the type id and {1} its maximum count from giGetMaxCount.
		/// </summary>
		public static string psTopologyTypeExcessMaxCount = "Topology type [{0}] exceed max count [{1}]!";
		//************************************************************************
		// constatnst
		private const string csXmlAttrName = "name";
		private const string csXmlAttrId = "id";
		private const string csXmlGuidName = "guid";
		//************************************************************************
		// Topology xml root.
		public const string csXmlTopologyRoot = "topology";
		public const string csXmlTopologyTplRoot = "topology_template";

		//******************************************************************
		private string fsFileName = "";
		// First level collection. The rest recursively in TopologyItemList.
		private TopologyItemList foRootItems = new TopologyItemList(null);

		//************************************************************************
		public Topology()
		{
			// Every new Topology registers the static gLocalize again, so the texts above are
			// shared by all instances.
			Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(gLocalize),
				Briritor.Data.LocalizePriority.lpIndependent);
			
			gClear();
		}
		//************************************************************************
		// Reference to first level topology collection.
		public TopologyItemList poRootItems
		{
			get
			{
				return foRootItems;
			}
		}
		//************************************************************************
		public string psFileName
		{
			get
			{
				return fsFileName;
			}
			set
			{
				fsFileName = value;
			}
		}
		//************************************************************************
		private void mGetEtages(IList oList, TopologyItemList oItemList, string sEtageId)
		{
			if (oItemList == null)
				return;

			// Walks the tree depth first, putting each parent before its children, and collects
			// items of the given type from every level.
			foreach (TopologyItem oItem in oItemList)
			{
				if (oItem.psTopologyDef == sEtageId)
					oList.Add(oItem);
				mGetEtages(oList, oItem.poItems,sEtageId);
			}
		}
		//************************************************************************
		private void mGetDeviceContainersTopology(IList oList, TopologyItemList oItemList, string sOutsideName)
		{
			if (oItemList == null)
				return;

			foreach (TopologyItem oItem in oItemList)
			{
				// With a null sOutsideName no type is excluded, because a type id read from an
				// attribute is never null.
				if (oItem.pbIsDeviceContainer && sOutsideName != oItem.psTopologyDef)
					oList.Add(oItem);
				mGetDeviceContainersTopology(oList, oItem.poItems,sOutsideName);
			}
		}
		//************************************************************************
		public void gGetDeviceContainersTopology(IList oList)
		{
			// The caller's list is cleared first, so it holds only this result.
			oList.Clear();
			mGetDeviceContainersTopology(oList, foRootItems, null);
		}
		//************************************************************************
		private void mGetTopologyList(IList oList, TopologyItemList oItems, bool bReturnGuid)
		{
			foreach (TopologyItem oItem in oItems)
			{
				// With bReturnGuid the list receives guid strings, otherwise the TopologyItem
				// objects, parents before children.
				if (bReturnGuid)
					oList.Add(oItem.psGuid);
				else
					oList.Add(oItem);
				// Goes through the public method with a non-null child list, so it comes straight
				// back to mGetTopologyList for that subtree.
				gGetTopologyList(oList, oItem.poItems,bReturnGuid);
			}
		}
		//************************************************************************
		public void gGetTopologyList(IList oList, TopologyItemList oItems, bool bReturnGuid)
		{
			// A null oItems means the whole tree. The caller's list is not cleared, so results are
			// appended.
			if (oItems == null)
				mGetTopologyList(oList, foRootItems, bReturnGuid);
			else
				mGetTopologyList(oList, oItems, bReturnGuid);
		}
		//************************************************************************
		public void gGetDeviceContainersTopologyNoOutside(IList oList, string sOutsideName)
		{
			oList.Clear();
			mGetDeviceContainersTopology(oList, foRootItems,sOutsideName);
		}

		//************************************************************************
		// This method retyrn items specified by Topology definition id. (e.g. "etage").
		public void gGetEtages(IList oList, string sEtageId)
		{
			oList.Clear();
			mGetEtages(oList, foRootItems,sEtageId);
		}
		//********************************************************************
		// Load topology from project.
		//********************************************************************
		public void gLoadFromProjectXml(XmlNode oNode, Version oVersion)
		{
			// Clearing first makes the load replace the tree instead of appending to it; project
			// loads keep the stored guids.
			foRootItems.Clear();
			foRootItems.gLoadFromXml(oNode, oVersion,true);
		}
		//********************************************************************
		// Clear Topology structure.
		//********************************************************************
		public void gClear()
		{
			foRootItems.Clear();
		}
		//**********************************************************************
		public string gsGetXml()
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(string.Format("<{0} />",csXmlTopologyRoot));
			// Guids are written here, unlike in gSaveAsTemplate, so a project can find its items
			// again with goGetTopologyByGuid.
			foRootItems.gSaveToXml(xmlDoc.DocumentElement,true);
			return xmlDoc.OuterXml;
		}
		//**********************************************************************
		private TopologyItem moFindTopologyName(TopologyItemList oItems, string sName, TopologyItem oIgnoreNode)
		{
			if (oItems == null)
				return null;

			TopologyItem oRetNode;
			foreach (TopologyItem oItem in oItems)
			{
				// Items are matched to oIgnoreNode by guid, not by reference.
				if (oIgnoreNode != null && oItem.psGuid == oIgnoreNode.psGuid)
					continue;
				// sName has already been lowercased by goFindTopologyName, so the match ignores
				// case; the first hit in depth-first order is returned.
				if (oItem.psText.ToLower() == sName)
					return oItem;
				oRetNode = moFindTopologyName(oItem.poItems, sName,oIgnoreNode);
				if (oRetNode != null)
					return oRetNode;
			}
			return null;
		}
		//**********************************************************************
		// Find topology by it's name.
		// Param - sName - name of topology.
		// Param - oIgnoreNode - ignore this node, usefull for rename.
		//**********************************************************************
		public TopologyItem goFindTopologyName(string sName, TopologyItem oIgnoreNode)
		{
			return moFindTopologyName(foRootItems, sName.ToLower(),oIgnoreNode);
		}
		//************************************************************************
		private void mRenameNonUniqueNames(TopologyItemList oItems)
		{
			if (oItems == null)
				return;
			string sName;
			TopologyItem oItem2;
			int iNo;
			foreach (TopologyItem oItem in oItems)
			{
				sName = oItem.psText;
				// Example: two items named "Floor" and "floor". The first finds the second,
				// "floor1" is free, so it becomes "Floor1"; then "floor" no longer matches
				// "floor1" and keeps its name.
				oItem2 = goFindTopologyName(sName, oItem);
				if (oItem2 != null)
				{
					iNo = 1;
					// The suffix counts up from 1 until no item anywhere in the tree has that
					// name, ignoring case.
					while(goFindTopologyName(sName+iNo.ToString(), null) != null)
						iNo++;
					oItem.psText = sName+iNo.ToString();
				}
				// Children are renamed after their parent, so the checks for them already see the
				// parent's new name.
				mRenameNonUniqueNames(oItem.poItems);
			}
		}
		//************************************************************************
		public void gRenameNonUniqueNames()
		{
			mRenameNonUniqueNames(foRootItems);
		}
		//**********************************************************************
		public void gSaveAsTemplate(string sTemplateFileName)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(string.Format("<{0} />",csXmlTopologyTplRoot));
			// false leaves the guid attributes out, so items loaded from the template get fresh
			// guids.
			foRootItems.gSaveToXml(xmlDoc.DocumentElement,false);
			xmlDoc.Save(sTemplateFileName);
		}
		//**********************************************************************
		//*** Only lowest level allow load to topology with items.
		public bool gbLoadFromTemplate(string sTemplateFileName)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			try
			{
				// Decrypt and load file.
				string sContent = Briritor.Data.ZipHandler.gsLoad(sTemplateFileName);
				xmlDoc.LoadXml(sContent);
			}
			catch
			{
				Messages.MsgWarning(string.Format(fsInvalidTemplate, sTemplateFileName));
				return false;
			}
			// Only a topology_template root is accepted, so project XML from gsGetXml, whose root
			// is "topology", is refused here.
			if (xmlDoc.DocumentElement.Name != csXmlTopologyTplRoot)
			{
				Messages. MsgWarning(string.Format(fsInvalidTemplate, sTemplateFileName));
				return false;
			}

			// The root items are kept in this array so that they can be put back if the limit
			// check fails; their subtrees come back with them.
			TopologyItem[] aoOld = (TopologyItem[])foRootItems.ToArray(typeof(TopologyItem));
			gClear();
			// A fixed version 1.0 is passed, because a template file carries no version of its
			// own.
			Version oVersion = new Version(1,0);
			foRootItems.gLoadFromXml(xmlDoc.DocumentElement,oVersion,false);
			// Renaming runs before the limit check, so the check counts the tree as it will be
			// kept.
			gRenameNonUniqueNames();
			// A template over a type's maximum count is refused, and the structure before it stays.
			if (gbCheckAllLimits())
				return true;
			gClear();
			foRootItems.AddRange(aoOld);
			return false;
		}

		//**********************************************************************
		public void gChangePositionInLevel(int iNewPosition, TopologyItem oItem)
		{
			TopologyItemList oParent = oItem.poParent;
			// The item is removed first, so iNewPosition counts without it. Example: for [A,B,C],
			// moving A to 2 gives [B,C] and then [B,C,A].
			oParent.Remove(oItem);
			oParent.Insert(iNewPosition, oItem);
		}

		//**********************************************************************
		private TopologyItem moGetTopologyByGuid(TopologyItemList oItems, string sGuid)
		{
			if (oItems == null)
				return null;

			TopologyItem oRetNode;
			foreach (TopologyItem oItem in oItems)
			{
				// The first item in depth-first order whose guid equals sGuid exactly is returned.
				if (oItem.psGuid == sGuid)
					return oItem;
				oRetNode = moGetTopologyByGuid(oItem.poItems, sGuid);
				if (oRetNode != null)
					return oRetNode;
			}
			return null;
		}
		//**********************************************************************
		// Return Topology item specified by guid.
		//**********************************************************************
		public TopologyItem goGetTopologyByGuid(string sGuid)
		{
			return moGetTopologyByGuid(foRootItems, sGuid);
		}

		//**********************************************************************
		// Return count of nodes specified by id
		//**********************************************************************
		private void mCountDefId(TopologyItemList oList, string sId, TopologyItem oSelected, ref int iCount)
		{
			if (oList == null)
				return;

			foreach (TopologyItem oItem in oList)
			{
				// oSelected is compared by reference, so an item that is being edited does not
				// count against its own type.
				if(oItem != oSelected && oItem.psTopologyDef == sId)
					iCount++;
				mCountDefId(oItem.poItems, sId, oSelected, ref iCount);
			}
		}
		//*********************************************************************
		// Check limit count of topology definition types
		// Return true when limit not overloaded.
		// sId - id of topology type e.g (floor, building ..)
		// oEditedItem - topology item for insert or edit.
		// out maxcount - max count for given type.
		// bNewOne : true - if it is inserting of new item. count + 1
		//*********************************************************************
		public bool gbCheckLimits(string sId, TopologyItem oEditedItem, out int iMaxCount, bool bNewOne)
		{
			// Example: maxcount 3 with two existing "floor" items. Editing one of them gives a
			// count of 1, and inserting a new one gives 2+1=3; both are within the limit.
			iMaxCount = TopologyDef.giGetMaxCount(sId);
			int iCount = 0;
			mCountDefId(foRootItems, sId, oEditedItem, ref iCount);
			if (bNewOne)
				iCount++;
			return (iCount <= iMaxCount);
		}
		
		//*********************************************************************
		// Check limits for all topology types
		//*********************************************************************
		public bool gbCheckAllLimits()
		{
			ArrayList oAllTypes = TopologyDef.goGetTypes();
			int iMaxCount;
			// The check stops at the first type over its limit, so at most one warning is shown.
			foreach(string sId in oAllTypes)
				if (!gbCheckLimits(sId, null, out iMaxCount, false))
				{
					Messages.MsgWarning(string.Format(psTopologyTypeExcessMaxCount,sId, iMaxCount));
					return false;
				}
			return true;
		}
		
		//**********************************************************************
		public TopologyItem goAppend(string sName, TopologyItem oItem, TopologyItem oParent, string sGuid)
		{
			TopologyItemList oList;
			// A null parent inserts at the root level.
			oList = oParent == null ? foRootItems : oParent.poItems;
			// oItem is only a prototype, such as one from goGetDefinitionNodesByParent; the new
			// item takes just its definition node and gets its own guid.
			TopologyItem oNewChild = new TopologyItem(oList, oItem.poDefNode);
			oNewChild.gInitNew();
			oNewChild.psText = sName;

         oList.Insert(0, oNewChild); // Insert at first position.
           
			return oNewChild;
		}
		//*******************************************************************
		public void gRemoveNode(TopologyItem oNode ,TopologyItem oParent)
		{
			TopologyItemList oList;
			oList = oParent == null ? foRootItems : oParent.poItems;
			// The node is removed by reference from the parent's list, together with its subtree;
			// ArrayList.Remove does nothing if the node is not in that list.
			oList.Remove(oNode);
		}
		//*******************************************************************
		public static void gLocalize()
		{
			// Replaces the English default texts of all Topology instances with the texts for the
			// current language.
			fsInvalidTemplate = Localizer.gsText(ModuleId.Devices,(int)DevicesLocalize.enInvalidTemplate);
			psUnknownTopologyDefNode = Localizer.gsText(ModuleId.Devices,(int)DevicesLocalize.enUnknownTopologyDefNode);
			psTopologyTypeExcessMaxCount = Localizer.gsText(ModuleId.Devices,(int)DevicesLocalize.enTopologyTypeExcessMaxCount);
		}
	}
	/// <summary>
	/// Description for TopologyDef.
	/// </summary>
	public class TopologyDef
	{
		//**********************************
		// External
		const string csTopologyDefFileName = "topology.sys";
		public const string csXmlAttrNoDeviceContainer = "nodevicecontainer";

		// Constants.
		// Names and id
		const string csXmlAttrId = "id";
		const string csXmlAttrName = "name";
		const string csXmlAttrDefaultText = "defaulttext";
		const string csXmlAttrIcon = "icon";
		// Behaviour
		const string csXmlAttrDefault = "default";
		const string csXmlAttrMaxCount = "maxcount";
		// xml node names.
		const string csXmlTopologyDefRoot = "topology";
		const string csXmlTopologyTypes = "types";
		const string csXmlTopologyType = "type";
		const string csXmlTopologyStructures = "structures";
		const string csXmlTopologyLanguages = "languages";
		const string csXmlTopologyLanguage = "language";
		// Text
		static string fsFileNotFound = "File not found [{0}]";

		// Local variables.
		static XmlDocument foXml = null;

		//*******************************************************************
		// Constructor.
		//*******************************************************************
		static TopologyDef()
		{
			foXml = new XmlDocument();
			foXml.XmlResolver = null;
			// The definition file is read from the SYS folder under the installation's executable
			// path, once per process.
			mOpen(CInstallationDir.psExePath + @"SYS\" + csTopologyDefFileName);
			Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(gLocalize),Briritor.Data.LocalizePriority.lpIndependent);
		}
		//*******************************************************************
		// Open select xml file.
		//*******************************************************************
		private static void mOpen(string sFileName)
		{
			if (System.IO.File.Exists(sFileName))
			{
				// Load file.
				string sContent = Briritor.Data.ZipHandler.gsLoad(sFileName);
				foXml.LoadXml( sContent );
			}
			else
			{
				Messages.MsgWarning(string.Format(fsFileNotFound, sFileName));
				// When the file is missing, the user is warned and the thread's message loop is
				// asked to end, and foXml stays empty.
				Application.ExitThread();
			}
		}
		//*******************************************************************
		// Return id of node.
		//*******************************************************************
		public static string gsGetIdFromNode(XmlNode oNode)
		{
			// Throws if the node has no id attribute, because the indexer returns null for an
			// attribute that is not there.
			return oNode.Attributes[csXmlAttrId].Value;
		}
		//*******************************************************************
		// Get name from node.
		//********************************************************************
		public static string gsGetNameFromNode(XmlNode oNode)
		{
			return oNode.Attributes[csXmlAttrName].Value;
		}
		//********************************************************************
		public static string gsGetTextFromNode(XmlNode oNode)
		{
			if (oNode.Attributes[csXmlAttrName] == null)
				return oNode.Attributes[csXmlAttrName].Value;
			return oNode.Attributes[csXmlAttrName].Value;
		}
		//*******************************************************************
		// Create new topology item.
		//********************************************************************
		public static TopologyItem goGetListItem(XmlNode oNode, bool bDefault)
		{
			// The item has no parent list, so it serves only as a prototype for lists and for
			// goAppend.
			TopologyItem oNewItem = new TopologyItem(null,oNode);
			oNewItem.pbDefault = bDefault;
			return oNewItem;
		}

		//*******************************************************************
		// Return Max count of given ID
		//********************************************************************
		public static int giGetMaxCount(string sId)
		{
			XmlNode oNode = goFindTypesNodeId(sId);
			
			// 0 is the default passed in for a missing or non-numeric maxcount attribute.
			int iCount = Lib.giStrToIntDef(Lib.gsXmlAttr(oNode,csXmlAttrMaxCount),0);
			return iCount;
		}
		//*******************************************************************
		// Return all types.
		//********************************************************************
		public static ArrayList goGetTypes()
		{
			ArrayList oList = new ArrayList();
			XmlNode oNode;
			XmlNodeList oNodes;
			oNode = foXml.DocumentElement[csXmlTopologyTypes];
			oNodes = oNode.ChildNodes;
			foreach (XmlNode oChildNode in oNodes)
			{
				// Type nodes without an id are skipped, and ids are returned in document order.
				string sValue = Lib.gsXmlAttr(oChildNode, csXmlAttrId);
				if (sValue == null)
					continue;
				oList.Add(sValue);
			}
			return oList;
		}

		//*******************************************************************
		// Return all types that can contains address list (TopologyDef.xml)
		//********************************************************************
		public static string gsGetDeviceContainerTypes()
		{
			string sReturn = null;
			XmlNode oNode;
			XmlNodeList oNodes;
			oNode = foXml.DocumentElement[csXmlTopologyTypes];
			oNodes = oNode.ChildNodes;
			foreach (XmlNode oChildNode in oNodes)
			{
				string sValue = Lib.gsXmlAttr(oChildNode, csXmlAttrId);
				if (sValue == null)
					continue;
				string sNoDeviceContainer = Lib.gsXmlAttr(oChildNode, csXmlAttrNoDeviceContainer);
				// Only types with nodevicecontainer="1" are left out, which matches
				// TopologyItem.mLoadDefData.
				if (sNoDeviceContainer == "1")
					continue;
				string sName =  Lib.gsXmlAttr(oChildNode, csXmlAttrName);
                
				// Builds a list with a separator after each name, for example "Building, Floor, ".
				sReturn += sName + ", ";				
			}
			if (sReturn == null)
				return null;
			
			// Removes the final ", ", so "Building, Floor, " becomes "Building, Floor"; null means
			// no type can hold devices.
			return sReturn.Remove(sReturn.Length-2,2);
		}
		
		//*******************************************************************
		// Search and return node with particullary id.
		//********************************************************************
		public static XmlNode goFindTypesNodeId(string sId)
		{
			XmlAttribute oAttr = null;
			XmlNode oTypes = foXml.DocumentElement[csXmlTopologyTypes];
			// A definition file without a types node gives null for every id.
			if (oTypes == null)
				return null;
			for (int iInd = 0; iInd < oTypes.ChildNodes.Count; iInd++)
			{
				oAttr = oTypes.ChildNodes[iInd].Attributes[csXmlAttrId];
				if (oAttr == null)
					continue;
				// The first child whose id attribute equals sId exactly is returned; children
				// without an id are skipped.
				if(oAttr.Value == sId)
					return oTypes.ChildNodes[iInd];
			}
			return null;
		}

		//*****************************************************************
		// Return true when key exists.
		//*****************************************************************
		public static bool gbKeyExistsInTypes(string sKey)
		{
			XmlNode oNode = foXml.DocumentElement[csXmlTopologyTypes];
			foreach(XmlNode oNodeChild in oNode)
			{
				string sValue = Lib.gsXmlAttr(oNodeChild, csXmlAttrId);
				// The id is compared exactly, and type nodes with no id never match a non-null
				// key.
				if (sValue == sKey)
					return true;
			}
			return false;
		}
		//*******************************************************************
		// Return node with structure definitions.
		//********************************************************************
		public static XmlNode moGetStructureRoot()
		{
			return foXml.DocumentElement[csXmlTopologyStructures];
		}
		//********************************************************************
		// Recursive search.
		//********************************************************************
		private static XmlNode moGetStructureNodeById(XmlNode oRoot, string sId)
		{
			XmlNode oChildNode;
			foreach (XmlNode oNode in oRoot)
			{
				// Searches depth first through the nested structures nodes, so a type id can be
				// found at any level of nesting.
				if (gsGetIdFromNode(oNode) == sId)
					return oNode;
				oChildNode = moGetStructureNodeById(oNode,sId);
				if (oChildNode != null)
					return oChildNode;
			}
			return null;
		}

		//*******************************************************************
		// Return Icon Index for item of 'sId' from IconManagerSmall
		//*******************************************************************
		public static int giGetTopologyIconIndex(string sId)
		{
			// Get Node by Id.
			XmlNode oNode = goFindTypesNodeId(sId);
			// Unknown type ids get the default small topology icon.
			if(oNode == null)
				return IconManagers.oSmall.iDefaultSmallTopologyIconIndex;

			string sLangIcon = null;
			// Language specific icon gain.
			XmlNode oLangNode = moGetLanguageNode(Localizer.psActualLanguage);
			if(oLangNode != null)
			{
				XmlNode oLangItem = moGetLocalizeItem(oLangNode, sId);
				if(oLangItem != null)
				{
					XmlAttribute oLangAttr = oLangItem.Attributes[csXmlAttrIcon];
					if(oLangAttr != null)
						sLangIcon = oLangAttr.Value;
				}
			}

			XmlAttribute oAttr = oNode.Attributes[csXmlAttrIcon];
			// With neither a general nor a language icon attribute, the default is returned
			// without touching the icon manager.
			if (oAttr == null && sLangIcon == null)
				return IconManagers.oSmall.iDefaultSmallTopologyIconIndex;

			// A missing general attribute is treated as an empty file name so that the path can
			// still be built.
			string sFileName = (oAttr == null ? "" : oAttr.Value);

			// Not used attr value.
			if (sFileName == "" && sLangIcon == "")
				return IconManagers.oSmall.iDefaultSmallTopologyIconIndex;

			// Create Icon full paths
			string sIconFullPath = CInstallationDir.gsBuildIcoPath(sFileName,"ico");
			string sLangIconFullPath = CInstallationDir.gsBuildIcoPath(sLangIcon, "ico");
			// The language icon is preferred; giCheckAddIcon returns -1 when it cannot add the
			// icon, and then the general icon is tried.
			int iImageInd =	IconManagers.oSmall.giCheckAddIcon(sLangIconFullPath);
			if(iImageInd == -1)
				iImageInd = IconManagers.oSmall.giCheckAddIcon(sIconFullPath);

			// Useless atribute icon for deleted icon fiel.
			if (iImageInd == -1)
			{
				iImageInd = IconManagers.oSmall.iDefaultSmallTopologyIconIndex;
				// The general icon attribute is removed from the in-memory definition when neither
				// icon can be added, so later calls for this type without a language icon return
				// the default at once.
				if(oAttr != null)
					oNode.Attributes.Remove(oAttr);
			}
			return iImageInd;
		}

		//*******************************************************************
		// Return definition nodes by parent.
		//********************************************************************
		public static TopologyItemList goGetDefinitionNodesByParent(TopologyItem oTopology)
		{
			// Find structure node.
			string sId = null;
			XmlNodeList oNodeList = null;
			// With no item, the top-level structure nodes give the types allowed at the root.
			if(oTopology == null)
				oNodeList = moGetStructureRoot().ChildNodes;
			else
			{
				sId = oTopology.psTopologyDef;
				if(sId == null)
					return null;
				XmlNode oNode = moGetStructureNodeById(moGetStructureRoot(),sId);
				// An id that is not in the structures also falls back to the root-level types.
				if(oNode == null)
					oNodeList = moGetStructureRoot().ChildNodes;
				else
					oNodeList = oNode.ChildNodes;
			}

			// Read types.xml
			TopologyItemList oList = new TopologyItemList(null);
			foreach (XmlNode oChildNodeChildNode in oNodeList)
			{
				XmlAttribute oAttr = oChildNodeChildNode.Attributes[csXmlAttrDefault];
				// Only default="1" marks the prototype that TopologyItemList.goGetDefault returns.
				bool bDefault = (oAttr == null ? false : oAttr.Value == "1");

				// Get main node from structure.
				XmlNode oNode = goFindTypesNodeId(gsGetIdFromNode(oChildNodeChildNode));
				
				// Add information to list.
				oList.Add(goGetListItem(oNode, bDefault));
			}
			return oList;
		}
		//********************************************************************
		private static XmlNode moGetLanguageNode(string sLanguage)
		{
			XmlNode oLanguages = foXml.DocumentElement[csXmlTopologyLanguages];
			if(oLanguages == null)
				return null;

			XmlAttribute oAttr = null;
			foreach(XmlNode oChildNode in oLanguages)
			{
				// Only language elements are considered, and the first one whose id equals
				// sLanguage is returned.
				if(oChildNode.Name != csXmlTopologyLanguage)
					continue;

				oAttr = oChildNode.Attributes[csXmlAttrId];
				if(oAttr == null)
				{
					continue;
				}
				if(oAttr.Value == sLanguage)
					return oChildNode;
			}
			return null;
		}
		//********************************************************************
		private static XmlNode moGetLocalizeItem(XmlNode oLanguageNode, string sID)
		{
			XmlNode oTypesNode = oLanguageNode[csXmlTopologyTypes];
			if(oTypesNode == null)
				return null;

			XmlAttribute oAttr;
			string sItemID;
			foreach(XmlNode oNode in oTypesNode)
			{
				// Only type elements under the language's types node are matched by id.
				if(oNode.Name != csXmlTopologyType)
					continue;

				oAttr = oNode.Attributes[csXmlAttrId];
				if(oAttr == null)
					continue;
				sItemID = oAttr.Value;

				if(sItemID == sID)
					return oNode;
			}
			return null;
		}
		//********************************************************************
		private static string msGetLocalizeText(string sLanguage, string sID, string sDefault)
		{
			XmlNode oLanguageNode = moGetLanguageNode(sLanguage);
			if(oLanguageNode == null)
				return sDefault;

			XmlNode oNode = moGetLocalizeItem(oLanguageNode, sID);
			if(oNode == null)
				return sDefault;

			XmlAttribute oNameAttr = oNode.Attributes[csXmlAttrName];
			// An empty localized name counts as missing, so sDefault is used.
			if(oNameAttr == null || oNameAttr.Value == "")
				return sDefault;
			return oNameAttr.Value;
		}
		//********************************************************************
		private static void mLocalizeTopologyTypes()
		{
			if(foXml == null)
				return;

			XmlNode oTypesNode = foXml.DocumentElement[csXmlTopologyTypes];
			XmlAttribute oIDAttr, oNameAttr, oDefaultAttr;
			foreach(XmlNode oNode in oTypesNode)
			{
				oIDAttr = oNode.Attributes[csXmlAttrId];
				if(oIDAttr == null)
					continue;
				oNameAttr = oNode.Attributes[csXmlAttrName];
				if(oNameAttr == null)
					continue;

				oDefaultAttr = oNode.Attributes[csXmlAttrDefaultText];
				// The original name is stored once as defaulttext, because the name attribute is
				// overwritten below and later language changes must still fall back to the
				// original text.
				if(oDefaultAttr == null)
				{
					// create default text attribute
					oDefaultAttr = oNode.OwnerDocument.CreateAttribute(csXmlAttrDefaultText);
					oDefaultAttr.Value = oNameAttr.Value;
					oNode.Attributes.Append(oDefaultAttr);
				}

				// Each call re-derives the name from defaulttext, so switching languages never
				// builds on an earlier translation.
				oNameAttr.Value = msGetLocalizeText(
					Briritor.Data.Localizer.psActualLanguage, oIDAttr.Value, oDefaultAttr.Value);
			}
		}
		//********************************************************************
		public static void gLocalize()
		{
			fsFileNotFound = Localizer.gsText(ModuleId.Devices,(int)DevicesLocalize.enFileNotFound);
			// Runs after the file-not-found text is updated, and rewrites the type names that
			// TopologyItem takes its default text from.
			mLocalizeTopologyTypes();
		}
	}
}
