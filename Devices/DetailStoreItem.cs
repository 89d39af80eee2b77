using System;
using System.Collections;
using Quabemex;
using System.Xml;

namespace Devices
{
	/// <summary>
	/// Single detail store item.
	/// </summary>
	public class DetailStoreItem
	{
		public const string csXmlData = "data";
		public const string csXmlHwParameter = "hwparameter";
		public const string csXmlHwSet = "hwset";
		public const string csHwSetAssign = "assign";
		public const string csHwSetHighByte = "highbyte";
		public const string csHwSetLowByte = "lowbyte";
		
		/// <summary>
		/// Data string. If skev, data 1 or data2.
		/// </summary>
		public const string csHwValueReplace = "{value}";
		public const string csHwSetString = "string";
		 
		/// <summary>
		/// Data. May contain formats.
		/// </summary>
		public string sData;
		/// <summary>
		/// The hardware parameter name. If skev, data1 or data2.
		/// </summary>
		public string sHwParameter;
		/// <summary>
		/// The hardware set type.
		/// </summary>
		public HwSet eHwSet;


		/// <summary>
		/// Loads a storeitem element from a node.
		/// </summary>
		/// <param name="oNode">A node containing a storeitem element.</param>
		/// <param name="sDefHwParameter">A parameter name to use if not explicitly set in the element.</param>
		public void gLoadFromXml(XmlNode oNode, string sDefHwParameter)
		{
			sData = Lib.gsXmlAttr(oNode, csXmlData);
			sHwParameter = Lib.gsXmlAttr(oNode, csXmlHwParameter);
			// A missing or unrecognized hwset value falls back to assign.
			eHwSet = geHwSetFromString(Lib.gsXmlAttr(oNode, csXmlHwSet));

			// The default hardware parameter is used only when the attribute is absent, not when
			// it is empty.
			if (sHwParameter==null)
				sHwParameter = sDefHwParameter;
		}

		/// <summary>
		/// Parses hwset as string to hwset enumeration.
		/// </summary>
		/// <param name="sHwSet">Hwset atttribute of the xml element.</param>
		public static HwSet geHwSetFromString(string sHwSet)
		{
			// Matching is exact and case-sensitive; for example "HighByte" gives hwAssign.
			switch (sHwSet)
			{
				case csHwSetHighByte: return (HwSet.hwHighByte);
				case csHwSetLowByte: return (HwSet.hwLowByte);
				case csHwSetString: return (HwSet.hwString);
				default: return(HwSet.hwAssign);
			}
		}
	}
	
	/// <summary>
	/// Collection of the detail store items.
	/// </summary>
	public class DetailStore : ArrayList
	{
		#region Private data
		/// <summary>
		/// Name of the child element read as one store item.
		/// </summary>
		protected string csItem = "item";
		#endregion

		/// <summary>
		/// Creates a new instance of detail store collecton.
		/// </summary>
		public DetailStore()
		{
		}

		/// <summary>
		/// Loads new store items from XML element.
		/// </summary>
		/// <param name="oNodeDetailStore">The detailstore node.</param>
		/// <param name="sDefHwParameter">Default hardware parameter.</param>
		public void gLoadFromXml(XmlNode oNodeDetailStore, string sDefHwParameter)
		{
			if (oNodeDetailStore == null)
				return;

			// Items keep document order.
			foreach (XmlNode oNode in oNodeDetailStore)
				if (oNode.Name == csItem)
				{
					DetailStoreItem oItem = new DetailStoreItem();
					oItem.gLoadFromXml(oNode, sDefHwParameter);
					Add(oItem);
				}
		}
		/// <summary>
		/// Returns the storeitem by its index.
		/// </summary>
		/// <param name="iIndex">Index of store items.</param>
		public DetailStoreItem goGetItem(int iIndex)
		{
			return ((DetailStoreItem)this[iIndex]);
		}
	}

	/// <summary>
	/// Collection of the detailstores.
	/// </summary>
	public class DetailStores : SortedList
	{
		#region Private constants
		protected const string csValue = "value";
		/// <summary>
		/// Name of the XML element containing detailstores.
		/// </summary>
		public const string csDetailStores = "detailstores";
		/// <summary>
		/// Name of the XML element containing single detailstore.
		/// </summary>
		public const string csDetailStore = "detailstore";
		/// <summary>
		/// Key used for a detailstore without a value attribute, so it can sit in the sorted list
		/// beside valued ones.
		/// </summary>
		protected const string csNullKey = "_null";
		#endregion

		/// <summary>
		/// Creates new instance of the detailstores collection.
		/// </summary>
		public DetailStores()
		{
		}

		/// <summary>
		/// Returns the DetailStore by its value index.
		/// </summary>
		public DetailStore this[string sIndex]
		{ 
			get { return ((DetailStore)base[sIndex]); }
		}

		/// <summary>
		/// Loads new detailstores from an XML element.
		/// </summary>
		/// <param name="oNodeDetailStores">The node containing detailstores element.</param>
		/// <param name="sDefHwParameter">Default hardware parameter.</param>
		/// <param name="sParamId">The parameters id. For errors.</param>
		public void gLoadFromXml(XmlNode oNodeDetailStores, string sDefHwParameter, string sParamId)
		{
			if (oNodeDetailStores == null)
				return;

			foreach (XmlNode oNode in oNodeDetailStores)
				if (oNode.Name == csDetailStore)
				{
					// Empty detailstore elements are skipped before the duplicate check, so an
					// empty duplicate raises no error.
					if (oNode.ChildNodes.Count==0)
						continue;
					string sKey = Lib.gsXmlAttr(oNode, csValue);
					if (sKey==null)
						sKey = csNullKey;
					
					DetailStore oStore = new DetailStore();
					// The store is loaded before the duplicate check; a duplicate key throws and
					// the earlier entry stays.
					oStore.gLoadFromXml(oNode, sDefHwParameter);
					if (Contains(sKey))
					{
						// Placeholder 0 is the value, shown as NULL for the valueless store;
						// placeholder 1 is the parameter id.
						string sError = "Parameter [{1}]: In element detailstores already exists detailstore with value [{0}].";
						if (sKey==csNullKey)
							sError = string.Format(sError, "NULL", sParamId);
						else
							sError = string.Format(sError, sKey, sParamId);


						throw(new ExceptionParam(sError));
					}
					Add(sKey, oStore);
				}
		}

		/// <summary>
		/// Returns if exists exactly one detail store and it is without a value.
		/// </summary>
		public bool gbIsParamLess()
		{
			// True only for exactly one store keyed as valueless; a missing key reads as null
			// through the indexer.
			if (Count==1)
				return (this[csNullKey]!=null);
			return (false);
		}

		/// <summary>
		/// Returns a detail store without value, null if not exists.
		/// </summary>
		public DetailStore goGetParamLess()
		{
			return (this[csNullKey]);
		}

		/// <summary>
		/// Assigns another detailstores collection.
		/// </summary>
		public void gAssign(DetailStores oDetailStores)
		{
			// The stores themselves are shared with the source collection, not copied.
			Clear();
			foreach (DictionaryEntry oItem in oDetailStores)
				Add(oItem.Key, oItem.Value);
		}
	}
}
