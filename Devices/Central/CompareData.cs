using System;
using System.Xml.Serialization;
using Quabemex;

namespace Devices.Central
{
	#region DataComparer class
	/// <summary>
	/// This class represents a class for compare, sort items in listview by collumn
	/// </summary>
	public class DataComparer : System.Collections.IComparer
	{
		/// <summary>
		/// Both arguments must be CompareData, or the cast throws; items sort by their text only.
		/// </summary>
		int System.Collections.IComparer.Compare(object x, object y)
		{
			CompareData cd1 = (CompareData)x;
			CompareData cd2 = (CompareData)y;
			return cd1.psText.CompareTo( cd2.psText ); 
		}
	}
	#endregion

	#region CompareData class
	/// <summary>
	/// Base class for compare between mwdvc data view.
	/// </summary>
	public abstract class CompareData : System.IComparable
	{
		#region protected vars
		protected string fsText = null;
		protected string fsValue = null;
		protected string fsCtId = null;

		protected object foDpTag = null;
		protected object foEnumTag = null;
		#endregion

		#region propertyes
		/// <summary>
		/// item name
		/// </summary>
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
		
		/// <summary>
		/// value
		/// </summary>
		public string psValue
		{
			get
			{
				// A value that was never set reads as the not-defined text, so two unset values
				// compare as equal.
				if ( fsValue == null)
					return fsNotDefined;
				return fsValue;
			}

			set
			{
				fsValue = value;
			}
		}

		/// <summary>
		/// object id in configuration tool 4
		/// </summary>
		public string psCtId
		{
			get
			{
				return fsCtId;
			}

			set
			{
				fsCtId = value;
			}
		}

		/// <summary>
		/// ESF service dp data object tag 
		/// </summary>
		public object poDpTag
		{
			get
			{
				return foDpTag;
			}

			set
			{
				foDpTag = value;
			}
		}

		/// <summary>
		/// ESF service enum data object tag 
		/// </summary>
		public object poEnumTag
		{
			get
			{
				return foEnumTag;
			}

			set
			{
				foEnumTag = value;
			}
		}	

		/// <summary>
		/// gets or sets enum or dp list element ID
		/// </summary>
		protected string fsId;
		/// <summary>
		/// id of the current element
		/// </summary>
		public string psId
		{
			get
			{
				return fsId;
			}
			set
			{
				fsId = value;
			}
		}
		#endregion

		#region constructors
		#endregion

		#region public methods
		/// <summary>
		/// Comparer
		/// </summary>
		/// <param name="oObject"></param>
		/// <returns></returns>
		public virtual int CompareTo(object oObject)
		{
			// test object
			if ( !(oObject is CompareData) )
				return -1;
			CompareData compData = (CompareData)oObject;

			// compare
			if ( this.psText != compData.psText)
				return -1;
			if ( this.psValue != compData.psValue)
				return -1;

			return 0;
		}


		#endregion

		#region protected methods

		#region constants

		#region protected consts
		/// <summary>
		/// Resource dependence start
		/// </summary>
		protected string fsNotDefined = "Not defined";
		#endregion

		#endregion
		#endregion
	}
	#endregion

	#region EnumData class
	/// <summary>
	/// For Enumeration object (WIseEnum).
	/// </summary>
	public class EnumData : CompareData
	{
		#region protected fields
		/// <summary>
		/// Self-explanatory
		/// </summary>
		protected string fsName;
		/// <summary>
		/// Self-explanatory
		/// </summary>
		protected bool fbEnable;
		/// <summary>
		/// Self-explanatory
		/// </summary>
		protected string fsViewTypeName;

		#endregion

		#region constructors
		#endregion

		#region public methods
		/// <summary>
		/// Passes the data from the ESF -> DPData member data. Why is this public?
		/// </summary>
		/// <param name="oEnum">The IWise enumaration that's the data source.</param>
		/// <param name="oDOM">Self-explanatory.</param>
		public virtual void gPassValue(FWrapperLib.WIseEnum oEnum, FWrapperLib.WIseDOM oDOM)
		{
			// The id is kept as text here, whereas DPData keeps its id as a number.
			fsId = oEnum.GetObjectID().ToString();
			fsName = oEnum.GetName();
			fbEnable = oEnum.GetEnabled();
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Self-explanatory.
		/// </summary>
		/// <param name="sName">Self-explanatory.</param>
		/// <param name="sValue">Self-explanatory.</param>
		/// <returns>Returns a ListViewItem</returns>
		protected System.Windows.Forms.ListViewItem moGenerateListViewItem(string sName, string sValue)
		{
			System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem();
			lvi.Text = sName;
			lvi.SubItems.Add(sValue);
			return lvi;
		}
		
		/// <summary>
		/// Returns a view for data_view. Don't use it to display configuration lists.
		/// </summary>
		/// <returns>List of ListViewItems for current element with all fields.</returns>
		public virtual System.Windows.Forms.ListViewItem[] gaoGetDataInfo()
		{
			// Rows are ID, Name and Enable, in that order.
			System.Windows.Forms.ListViewItem[] lvi = new System.Windows.Forms.ListViewItem[3];
			lvi[0] = moGenerateListViewItem(fsLabelID, fsId);
			lvi[1] = moGenerateListViewItem(fsLabelName, fsName);
			lvi[2] = moGenerateListViewItem(fsLabelEnable, fbEnable ? "true" : "false");
			return lvi;
		}
		#endregion
		#region constants
		#region protected consts
		/// <summary>
		/// Resource dependence start
		/// </summary>
		protected string fsLabelID = "ID";
		protected string fsLabelName = "Name";
		protected string fsLabelEnable = "Enable";
		#endregion
		#endregion
	}
	#endregion

	#region NodeData class
	/// <summary>
	/// This class represents a mw dvc tree data, for compare in CompareMWDVC
	/// </summary>
	public class NodeData : CompareData
	{
		#region protected vars
		/// <summary>
		/// child nodes
		/// </summary>
		protected System.Collections.ArrayList foSubnodes;

		/// <summary>
		/// is node different similar node of another dvc
		/// </summary>
		protected bool fbIsDifferent = true;
		#endregion

		#region propertyes

		/// <summary>
		/// Array List of child nodes
		/// </summary>
		public System.Collections.ArrayList poSubnodes
		{
			get
			{
				return foSubnodes;
			}
		}

		/// <summary>
		/// is node different similar node of another dvc
		/// </summary>
		public bool pbIsDifferent
		{
			get
			{
				return fbIsDifferent;
			}

			set
			{
				fbIsDifferent = value;
			}
		}
		#endregion

		#region constructors
		/// <summary>
		/// Callse the property foSubnodes new ArrayList
		/// </summary>
		public NodeData()
		{
			foSubnodes = new System.Collections.ArrayList();
		}
		#endregion


		#region public methods
		/// <summary>
		/// Generates tree nodes from foSubnodes array list
		/// </summary>
		/// <returns>A TreeNode Array</returns>
		public System.Windows.Forms.TreeNode[] gaoGenerateSubnodes()
		{
			// Builds the whole subtree recursively; nodes still marked different are drawn red,
			// and each tree node keeps its NodeData in Tag.
			System.Windows.Forms.TreeNode[] treeNodes = new System.Windows.Forms.TreeNode[foSubnodes.Count];
			int i = 0;

			foreach ( NodeData nodeData in foSubnodes)
			{
				System.Windows.Forms.TreeNode treeNode = new System.Windows.Forms.TreeNode( nodeData.psText, nodeData.gaoGenerateSubnodes() );
				if ( nodeData.pbIsDifferent)
					treeNode.ForeColor = System.Drawing.Color.Red;
				treeNode.Tag = nodeData;
				treeNodes[i] = treeNode;
				i++;
			}
			return treeNodes;
		}

		/// <summary>
		/// Gets nodedata by configuration tool 4 object id
		/// </summary>
		/// <param name="sCtId">object id stored to ct4 project file</param>
		/// <returns>NodeData object</returns>
		public NodeData goGetSubnodeByCtId( string sCtId)
		{
			// Matches either a subnode's own CT id or the CT id of the data point in its tag; the
			// first match wins, and a null id never matches.
			if (sCtId == null)
				return null;

			foreach ( NodeData nodeData in foSubnodes)
			{
				// serach in tree nodes
				if ( nodeData.psCtId == sCtId )
					return nodeData;

				// search in dps
				if ( nodeData.poDpTag == null )
					continue;
				if ( !(nodeData.poDpTag is DPData) )
					continue;
				DPData dpData = (DPData)nodeData.poDpTag;
				if ( dpData.psCtId == sCtId)
					return nodeData;
			}

			return null;
		}

		#endregion

		#region private methods


		/// <summary>
		/// This method finds the differences in the two NodeData subnodes (child,grand-child...) relating to DataPoints and
		/// EnumDPs. First Checks the data type of the current nodes ForegroundData. Devices handled as DP nodes are compared based
		/// on their config tool ID. Enum nodes are matched based on their names.  If there are any differences in the nodes
		/// return true. Tree View colors code these differences. Second foreach loop loops through the highest node parent's
		/// (current object's parent) ForegroundData and makes a check for the parent's grand-children's data type to see if there
		/// are any different child nodes left like a for example a DP node that was not analyzed in the two foreach nodes.
		/// </summary>
		/// <param name="oComparingNodeData">The highest node parent</param>
		/// <returns>true or false depending whether there are different ForegroundData</returns>
		private bool mbIsSubnodesDifferent(NodeData oComparingNodeData)
		{
			// Every node starts out different; this pass clears the flag on both sides for each
			// matched pair and never sets it back.
			foreach ( NodeData nodeData in foSubnodes)
			{
				// tree nodes
				if (nodeData.foDpTag is IPDPData)
				{
					// IP data points have no CT id to match on, so each is compared with every
					// node on the other side until one is equal.
					foreach ( NodeData objNodeData in oComparingNodeData.foSubnodes)
					{
						int iValue = (nodeData.foDpTag as IPDPData).CompareTo(objNodeData.foDpTag);
						if ( iValue == 0 )
						{
							nodeData.pbIsDifferent = false;
							objNodeData.pbIsDifferent = false;
							break;
						}
					}
				}

				else if (nodeData.foDpTag is ZwDPData)
				{
					// Z-Wave points match by CT id alone; a match also clears the flag on all
					// their children on both sides without comparing them.
					NodeData objNodeData = oComparingNodeData.goGetSubnodeByCtId(nodeData.psCtId);
					if (objNodeData != null)
					{
						objNodeData.pbIsDifferent = false;
						nodeData.pbIsDifferent = false;
						foreach ( NodeData objDeviceData in objNodeData.poSubnodes)
							objDeviceData.pbIsDifferent = false;

						foreach ( NodeData thisDeviceData in nodeData.poSubnodes)
							thisDeviceData.pbIsDifferent = false;
					}
				}


				else
				{
					// Other nodes match by CT id and count as equal only when their own full
					// comparison returns 0, which recurses into their subnodes.
					NodeData objNodeData = oComparingNodeData.goGetSubnodeByCtId(nodeData.fsCtId);
					if (objNodeData == null)
						continue;
					if ( nodeData.CompareTo(objNodeData) == 0 )
					{
						nodeData.fbIsDifferent = false;
						objNodeData.pbIsDifferent = false;
					}
				}
			}


			// Any unmatched node on either side makes the subnodes differ, including nodes present
			// on only one side.
			foreach ( NodeData nodeData in foSubnodes)
				if ( nodeData.pbIsDifferent )
					return true;

			foreach ( NodeData nodeData in oComparingNodeData.poSubnodes)
				if ( nodeData.pbIsDifferent )
					return true;

			return false;
		}
		#endregion

		#region implemented from CompareData
		/// <summary>
		/// This method loops through a NodeData object obtained by the mbIsSubnodesDifferent method, and checks the
		/// direct child nodes of that object to see if there are any differences based on a variety of object fields and ESF service stored member vars
		/// </summary>
		/// <param name="oObject">The NodeData object obtained by the mbIsSubnodesDifferent method</param>
		/// <returns>true or false depending whether there are different data</returns>
		public override int CompareTo(object oObject)
		{
			// test object
			if ( !(oObject is NodeData) )
				return -1;
			NodeData nodeData = (NodeData)oObject;

			// test node
			int iValue = base.CompareTo( nodeData );
			if ( iValue != 0 )
				return iValue;

			// test subnodes
			if ( mbIsSubnodesDifferent(nodeData) )
				return -1;

			// test datapoint
			if ( foDpTag is DPData && nodeData.foDpTag is DPData)
			{
				DPData thisDpData = (DPData)foDpTag;
				DPData compDpData = (DPData)nodeData.foDpTag;
				if ( thisDpData.CompareTo( compDpData ) != 0 )
					return -1;
			}

			// The pair is marked equal only after every check passes.
			pbIsDifferent =  false;
			nodeData.pbIsDifferent =  false;

			return 0;
		}

		#endregion
	}
	#endregion

	#region DPData class
	/// <summary>
	/// Class representing an ESF service "Data Point" ("NORMAL" or "KNX")
	/// </summary>
	public class DPData : CompareData
	{
		#region protected vars
		/// <summary>
		/// Config Tool 4's objectid((Prog DP config tool 4 id). 
		/// </summary>
		protected int fiID;
		/// <summary>
		/// Data point's config tool name.
		/// </summary>
		protected string fsName;
		/// <summary>
		/// enable. 
		/// </summary>
		protected bool fbEnable;
		/// <summary>
		/// information in the ESF service tree 4
		/// </summary>
		protected string fsInfo;

		/// <summary>
		/// config node element view type name
		/// </summary>
		protected string fsViewTypeName;

		#endregion

		#region propertyes

		/// <summary>
		/// id that is set and stored in the configuration tool 4. fiID
		/// </summary>
		public int piID
		{
			get
			{
				return fiID;
			}
		}
			
		/// <summary>
		/// configuration tool 4 name. fsText
		/// </summary>
		public string psName
		{
			get
			{
				return fsName;
			}
		}

		/// <summary>
		/// enable ESF service object. fbEnable
		/// </summary>
		public bool pbEnable
		{
			get
			{
				return fbEnable;
			}
			set
			{
				fbEnable = value;
			}
		}

		/// <summary>
		/// information in the ESF service tree 4. fsInfo
		/// </summary>
		public string psInfo
		{
			get
			{
				return fsInfo;
			}
		}

		/// <summary>
		/// config node element view type name. fsViewTypeName
		/// </summary>
		public string psViewTypeName
		{
			get
			{
				return fsViewTypeName;
			}
		}

		#endregion

		#region constructors
		#endregion

		#region protected methods
		/// <summary>
		/// Creates a ListViewItem object from two strings given
		/// </summary>
		/// <param name="sName">The name of the object to be added</param>
		/// <param name="sValue">The data/value associated with the ListViewItem</param>
		/// <returns>Returns a System.Windows.Forms.ListViewItem object</returns>
		protected System.Windows.Forms.ListViewItem moGenerateListViewItem(string sName, string sValue)
		{
			System.Windows.Forms.ListViewItem lvi = new System.Windows.Forms.ListViewItem();
			lvi.Text = sName;
			lvi.SubItems.Add(sValue);
			return lvi;
		}		

		/// <summary>
		/// Returns a view for data_view. Don't use it to display configuration lists.
		/// </summary>
		/// <returns>List of ListViewItems for current element with all fields.</returns>
		public virtual System.Windows.Forms.ListViewItem[] gaoGetDataInfo()
		{
			// Five base rows; subclasses append theirs after these, so the row order is fixed.
			System.Windows.Forms.ListViewItem[] lvi = new System.Windows.Forms.ListViewItem[5];
			lvi[0] = moGenerateListViewItem(fsLabelID, fiID.ToString());
			lvi[1] = moGenerateListViewItem(fsLabelName, fsName);
			lvi[2] = moGenerateListViewItem(fsLabelEnable, fbEnable ? "true" : "false");
			lvi[3] = moGenerateListViewItem(fsLabelViewTypeName, fsViewTypeName);
			lvi[4] = moGenerateListViewItem(fsLabelInfo, fsInfo);

			return lvi;
		}		


		/// <summary>
		/// Passes the data from the ESF service -> DPData member data.
		/// </summary>
		/// <param name="oDP">The ESF service data source.</param>
		/// <param name="oDOM">*** This has no real signifigance why is this setter method taking this parameter?  </param>
		public virtual void gPassValue(FWrapperLib.WIseDP oDP, FWrapperLib.WIseDOM oDOM)
		{
			fiID = oDP.GetObjectID();
			fsName = oDP.GetName();
			fbEnable = oDP.GetEnabled();
			fsViewTypeName = oDP.GetViewTypeName();
			string value;
			// The CT id comes from the "ktid" metadata entry; when it is absent the previous value
			// stays.
			if ( oDP.GetMetaData("ktid", out value))
				fsCtId = value;		
		}
		#endregion

		#region implemented from CompareData
		/// <summary>
		/// This method compares all the members of the object with the likenamed fields of the DPData member
		/// object fields passed in and returns an integer result if one is greater than or equal to the other.
		/// </summary>
		/// <param name="oObject"></param>
		/// <returns>An integer value depending upon evalution of conditional</returns>
		public override int CompareTo(object oObject)
		{
			// Only text and value are compared here; subclasses add their own fields.
			return base.CompareTo(oObject);
		}

		#endregion

		#region constants

		#region protected consts
		/// <summary>
		/// Resource dependence start
		/// </summary>
		protected string fsLabelID = "ID";
		protected string fsLabelName = "Name";
		protected string fsLabelEnable = "Enable";
		protected string fsLabelInfo = "Info";
		protected string fsLabelViewTypeName = "View type name";
		protected string fsLabelCtId = "CT ID";

		#endregion

		#endregion

		#region private methods
		#endregion
	}
	#endregion

	#region KNXDPData class
	/// <summary>
	/// KNX Data point class extends DPData class
	/// </summary>
	public class KNXDPData : DPData
	{
		#region protected vars

		#endregion

		#region propertyes
		#endregion

		#region constructors
		#endregion

		#region public methods
		#endregion

		#region protected methods
		#endregion

		#region implemented from CompareData
		#endregion

		#region constants

		#region protected consts
		#endregion

		#endregion
	}
	#endregion

	#region IPDPData class
	/// <summary>
	/// IP Data point class extends DPData class
	/// </summary>
	public class IPDPData : DPData
	{
		#region protected vars
		/// <summary>
		/// ip datapoint address
		/// </summary>
		protected string fsAddress;
		
		/// <summary>
		/// ip datapoint url
		/// </summary>
		protected string fsURL;
	
		/// <summary>
		/// ip datapoint port
		/// </summary>
		protected int fiPort;	
		#endregion

		#region propertyes
		/// <summary>
		/// Property method for fsAddress
		/// </summary>
		public string psAddress
		{
			get
			{
				return fsAddress;
			}
			set
			{
				fsAddress = value;
			}
		}

		/// <summary>
		/// Property method for fsURL
		/// </summary>
		public string psURL
		{
			get
			{
				return fsURL;
			}
			set
			{
				fsURL = value;
			}
		}

		/// <summary>
		/// Property method for fiPort
		/// </summary>
		public int piPort
		{
			get
			{
				return fiPort;
			}
			set
			{
				fiPort = value;
			}
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Returns a view for data_view. Don't use it to display configuration lists.
		/// </summary>
		/// <returns>List of ListViewItems for current element with all fields.</returns>
		public override System.Windows.Forms.ListViewItem[] gaoGetDataInfo()
		{
			System.Windows.Forms.ListViewItem[] lvi = base.gaoGetDataInfo();
			// Three rows are appended after the base rows, so the array grows from 5 to 8.
			int iIndex = lvi.Length;
			lvi = (System.Windows.Forms.ListViewItem[])Lib.gaResizeArray(lvi, iIndex + 3);
			lvi[iIndex] = moGenerateListViewItem(fsLabelAddress, fsAddress);
			lvi[iIndex+1] = moGenerateListViewItem(fsLabelURL, fsURL);
			lvi[iIndex+2] = moGenerateListViewItem(fsLabelPort, fiPort.ToString());
			return lvi;		
		}
		
		/// <summary>
		/// Passes the data from the ESF service -> DPData member data.
		/// </summary>
		/// <param name="oDP">The ESF service data source.</param>
		/// <param name="oDOM">*** This has no real signifigance why is this setter method taking this parameter?  </param>
		public override void gPassValue(FWrapperLib.WIseDP oDP, FWrapperLib.WIseDOM oDOM)
		{
			base.gPassValue(oDP, oDOM);

			if (!(oDP is FWrapperLib.WIseIpDP))
				return;

			FWrapperLib.WIseIpDP ipDP = (FWrapperLib.WIseIpDP)oDP;
			fsAddress = ipDP.GetAddress();
			fsURL = ipDP.GetURL();
		}
		#endregion

		#region implemented from CompareData
		/// <summary>
		/// This method compares all the members of the object with the likenamed fields of the IPDPData member
		/// object fields passed in and returns an integer result if one is greater than or equal to the other.
		/// </summary>
		/// <param name="oObject"></param>
		/// <returns>An integer value depending upon evalution of conditional</returns>
		public override int CompareTo(object oObject)
		{
			// test object
			if ( !(oObject is IPDPData) )
				return -1;

			IPDPData ipData = (IPDPData)oObject;

			if ( base.CompareTo(ipData) != 0)
				return -1;
			// The port is not part of this comparison.
			if ( this.fsName != ipData.psName)
				return -1;
			if ( this.fsURL != ipData.psURL)
				return -1;
			if ( this.fsAddress != ipData.psAddress)
				return -1;

			return 0;
		}

		#endregion

		#region constants

		#region protected consts
		/// <summary>
		/// Resource dependence start
		/// </summary>
		protected string fsLabelAddress = "Address";
		protected string fsLabelURL = "URL";
		protected string fsLabelPort = "Port";
		#endregion

		#endregion
	}
	#endregion

	#region TimerDPData class
	/// <summary>
	/// TD timer class
	/// </summary>
	public class TimerDPData : DPData
	{
		#region protected vars
		/// <summary>
		/// Valid time. Format - HH:MM:SS by default.
		/// </summary>
		protected string fsTime;
		/// <summary>
		/// Weekdays bit map. Each bit corresponds for one weekday.
		/// </summary>
		protected byte fiWeekdays;	
		#endregion

		#region propertyes
		/// <summary>
		/// Property for the fsTime member var
		/// </summary>
		public string psTime
		{
			get
			{
				return fsTime;
			}
			set
			{
				fsTime = value;
			}
		}
		
		/// <summary>
		/// Property for the fiWeekdays member var
		/// </summary>
		public byte piWeekdays
		{
			get
			{
				return fiWeekdays;
			}
			set
			{
				fiWeekdays = value;
			}
		}
		#endregion

		#region private methods

		/// <summary>
		/// Convert objects to byte values
		/// </summary>
		/// <param name="oObject">oObject</param>
		/// <param name="iBase">Base value</param>
		/// <param name="iDefault">Expected default value</param>
		/// <returns>Expected byte</returns>
		private byte miConvertToByte(object oObject, int iBase, byte iDefault)
		{			
			if ( oObject == null)
				return iDefault;
			byte iResult = 0;
			try
			{
				// The text is parsed in base iBase, so "1F" with base 16 gives 31; anything out of
				// the byte range or not parsable gives the default.
				iResult = System.Convert.ToByte(oObject.ToString(), iBase);
			}
			catch
			{
				return iDefault;
			}
			return iResult;
		}

		/// <summary>
		/// Check day field.
		/// </summary>
		/// <param name="iDayCode">the day value</param>
		/// <param name="iRest">the weekday</param>
		/// <returns>Returns true or false depending upon evaluation</returns>
		private bool mbTestDay(byte iDayCode, ref int iRest)
		{
			// Subtracts the day value when the rest allows it and reports whether it did; a value
			// too large leaves the rest unchanged.
			int iRest1 = iRest - iDayCode;
			iRest = iRest1 < 0 ? iRest : iRest1;
			return iRest1 >= 0;
		}
		#endregion

		#region public methods
		/// <summary>
		/// Convert the weekdays bit map to a string
		/// </summary>
		/// <returns>The weekday names separated by spaces</returns>
		public string gsWeekDaysToString()
		{
			string sWeekDaystr = null;
			int iRest = fiWeekdays;
			System.Collections.ArrayList oWeekDaysArr = new System.Collections.ArrayList();

			// Starting from the highest value and taking each one that fits decodes the bits; for
			// example 65 gives Sun and Mon. The list is then reversed to read Mon first.
			if (  mbTestDay(64, ref iRest) )
				oWeekDaysArr.Add("Sun");
			if (  mbTestDay(32, ref iRest) )
				oWeekDaysArr.Add("Sat");
			if (  mbTestDay(16, ref iRest) )
				oWeekDaysArr.Add("Fri");
			if (  mbTestDay(8, ref iRest) )
				oWeekDaysArr.Add("Thu");
			if (  mbTestDay(4, ref iRest) )
				oWeekDaysArr.Add("Wed");
			if (  mbTestDay(2, ref iRest) )
				oWeekDaysArr.Add("Tue");
			if (  mbTestDay(1, ref iRest) )
				oWeekDaysArr.Add("Mon");
			for (int i = oWeekDaysArr.Count - 1; i >= 0; i--)
				sWeekDaystr += string.Format("{0} ", oWeekDaysArr[i] );

			return sWeekDaystr;
		}

		#endregion
	}
	#endregion

	#region ProgDPData class
	/// <summary>
	/// Programable DP class extends DPData class
	/// </summary>
	public class ProgDPData : DPData
	{
		#region protected vars
		/// <summary>
		/// Prog DP type. Normal, priorixed or calendar
		/// </summary>
		protected string fsProgramType;
		/// <summary>
		/// Prog DP first timer config tool 4 id
		/// </summary>
		protected int fiTimer1ID;
		/// <summary>
		/// Prog DP second timer config tool 4 id
		/// </summary>
		protected int fiTimer2ID;
		/// <summary>
		/// Map data point id when first active
		/// </summary>
		protected int fiMap1ID;
		/// <summary>
		/// Map data point id when second active
		/// </summary>
		protected int fiMap2ID;

		/// <summary>
		/// prog dp timer1 object
		/// </summary>
		protected TimerDPData foTimer1;
		/// <summary>
		/// prog dp timer2 object
		/// </summary>
		protected TimerDPData foTimer2;
		/// <summary>
		/// longer string element of prog dp weekdays
		/// </summary>
		protected string fsWeekdays;
		/// <summary>
		/// days field for each month.
		/// </summary>
		private uint[] faiMonths;
		private ProgramTypes feProgramType;

		#endregion

		#region propertyes
		/// <summary>
		/// Property for the fsProgramType member var
		/// </summary>
		public string psProgramType
		{
			get
			{
				return fsProgramType;
			}
		}
		/// <summary>
		/// Property for the fiTimer1ID member var
		/// </summary>
		public int piTimer1ID
		{
			get
			{
				return fiTimer1ID;
			}
		}
		/// <summary>
		/// Property for the fiTimer2ID member var
		/// </summary>
		public int piTimer2ID
		{
			get
			{
				return fiTimer2ID;
			}
		}
		/// <summary>
		/// Property for the fiMap1ID member var
		/// </summary>
		public int piMap1ID
		{
			get
			{
				return fiMap1ID;
			}
		}
		/// <summary>
		/// Property for the fiMap2ID member var
		/// </summary>
		public int piMap2ID
		{
			get
			{
				return fiMap2ID;
			}
		}
		/// <summary>
		/// Property for the foTimer1 member var
		/// </summary>
		public TimerDPData poTimer1
		{
			get
			{
				return foTimer1;
			}
		}
		/// <summary>
		/// Property for the foTimer2 member var
		/// </summary>
		public TimerDPData poTimer2
		{
			get
			{
				return foTimer2;
			}
		}
		/// <summary>
		/// Property for the faiMonths member var
		/// </summary>
		public uint[] paiMonths
		{
			get
			{
				return faiMonths;
			}
		}
		#endregion

		#region private methods
		
		/// <summary>
		/// Convert field days to string
		/// </summary>
		/// <param name="iDays">days</param>
		/// <returns>Days as a string</returns>
		private string msGetMonthDays(uint iDays)
		{
			string sResult = null;
			// Bit i stands for day i+1 of the month, so 5 (binary 101) gives "1. 3. "; only the
			// low 31 bits are read and no days gives null.
			for ( int i = 0; i < 31 ;i++ )// for 31 days
			{
				if (iDays % 2 == 1)
					sResult += string.Format("{0}. ", i+1);
				iDays >>= 1; // shift bits 
			}
		
			return sResult;
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Returns a view for data_view. Don't use it to display configuration lists. Uses two different creation methods depending on the type of PROG datapoint. Prio has an array of 12 element of month data.
		/// </summary>
		/// <returns>List of ListViewItems for current element with all fields.</returns>
		public override System.Windows.Forms.ListViewItem[] gaoGetDataInfo()
		{
			System.Windows.Forms.ListViewItem[] lvi = base.gaoGetDataInfo();
			int iIndex = lvi.Length;
			// Normal programs get 9 rows plus a weekday row; other types get 9 rows plus 12 month
			// rows, which is 21.
			if (feProgramType == ProgramTypes.ptDefault)
				lvi = (System.Windows.Forms.ListViewItem[])Lib.gaResizeArray(lvi, iIndex + 9 + 1);
			else
				lvi = (System.Windows.Forms.ListViewItem[])Lib.gaResizeArray(lvi, iIndex + 21);
			lvi[iIndex] = moGenerateListViewItem(fsLabelProgramType, fsProgramType);
			lvi[iIndex+1] = moGenerateListViewItem(fsLabelTimer1ID, fiTimer1ID.ToString());
			lvi[iIndex+2] = moGenerateListViewItem(fsLabelTimer2ID, fiTimer2ID.ToString());
			lvi[iIndex+3] = moGenerateListViewItem(fsLabelMap1ID, fiMap1ID.ToString());
			lvi[iIndex+4] = moGenerateListViewItem(fsLabelMap2ID, fiMap2ID.ToString());
			// Both timers must have been loaded, or reading them here throws.
			lvi[iIndex+5] = moGenerateListViewItem(fsLabelTime1, foTimer1.psTime);
			lvi[iIndex+6] = moGenerateListViewItem(fsLabelTime2, foTimer2.psTime);
			lvi[iIndex+7] = moGenerateListViewItem(fsLabelTime1Enable, foTimer1.pbEnable.ToString());
			lvi[iIndex+8] = moGenerateListViewItem(fsLabelTime2Enable, foTimer2.pbEnable.ToString());
			if (feProgramType == ProgramTypes.ptDefault)
			{
				lvi[iIndex+9] = moGenerateListViewItem(fsLabelWeekdays, fsWeekdays);
			}
			else // for prio add 12 months
			{
				for (byte i = 0; i < 12; i++)
					lvi[iIndex + 9 + i] = moGenerateListViewItem(fasMonths[i], msGetMonthDays(faiMonths[i]));
			}

			return lvi;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Set the value for timer object. in mPassValue method.
		/// </summary>
		/// <param name="oWIseTimer">config node element</param>
		/// <param name="oTimerData">timer data copy of oWIseTimer value</param>
		private void mSetTimerData(FWrapperLib.WIseTimerDP oWIseTimer, TimerDPData oTimerData)
		{
			// A new object made here is never seen by the caller, so callers must pass an existing
			// one.
			if (oTimerData == null)
				oTimerData = new TimerDPData();

			FWrapperLib.Wise_time time = oWIseTimer.GetTime();
			oTimerData.psTime = time.format("%H:%M:%S");
			oTimerData.pbEnable = oWIseTimer.GetEnabled();
			oTimerData.piWeekdays = oWIseTimer.GetWeekdays();
		}
		/// <summary>
		/// Sets the int array for each month to be set true of false.
		/// </summary>
		/// <param name="oProgDP">config node element</param>
		private void mSetYearDays(FWrapperLib.WIseProgDP oProgDP)
		{
			faiMonths = new uint[12];
			for (byte i = 0; i < 12; i++)
				faiMonths[i] = oProgDP.GetDaysForMonth(i);
		}
		#endregion

		#region implemented from CompareData
		/// <summary>
		/// Passes the data from the ESF service -> ProgDPData member data.
		/// </summary>
		/// <param name="oDP">The ESF service data source.</param>
		/// <param name="oDOM">*** This has no real signifigance why is this setter method taking this parameter?  </param>
		public override void gPassValue(FWrapperLib.WIseDP oDP, FWrapperLib.WIseDOM oDOM)
		{
			base.gPassValue(oDP, oDOM);

			if (!(oDP is FWrapperLib.WIseProgDP))
				return;

			FWrapperLib.WIseProgDP progDP = (FWrapperLib.WIseProgDP)oDP;
			fsProgramType = progDP.GetProgramTypeName();
			fiTimer1ID = progDP.GetTimer1();
			fiTimer2ID = progDP.GetTimer2();
			feProgramType = progDP.GetProgramType();

			// A timer whose id does not resolve to a timer data point stays empty.
			FWrapperLib.WIseObject oObj = FWrapperLib.WIseObject.GetObjectFromID(fiTimer1ID);
			foTimer1 = new TimerDPData();
			if (oObj is FWrapperLib.WIseTimerDP)
				mSetTimerData((FWrapperLib.WIseTimerDP)oObj, foTimer1);
			oObj = FWrapperLib.WIseObject.GetObjectFromID(fiTimer2ID);
			foTimer2 = new TimerDPData();
			if (oObj is FWrapperLib.WIseTimerDP)
				mSetTimerData((FWrapperLib.WIseTimerDP)oObj, foTimer2);
			// Normal programs keep the first timer's weekdays as text; the other types read days
			// for all 12 months instead.
			if (feProgramType == ProgramTypes.ptDefault)
				fsWeekdays = foTimer1.gsWeekDaysToString();
			else
				mSetYearDays(progDP);
		}

		/// <summary>
		/// Compare int arrays method. Used to compare months
		/// </summary>
		/// <param name="aiMonths">The uint array that was passed in</param>
		/// <returns>true if all 12 months are equal</returns>
		private bool mbCompareYearDays(uint[] aiMonths)
		{
			// Months are equal only when both arrays have at least 12 entries and the first 12
			// match.
			if ( aiMonths.Length < 12 || faiMonths.Length < 12 )
				return false;
			for (int i = 0 ; i < 12; i++ )
				if (faiMonths[i] != aiMonths[i] )
					return false;
			return true;
		}

		/// <summary>
		/// This method compares all the members of the object with the likenamed fields of the ProgDPData member
		/// object fields passed in and returns an integer result if one is greater than or equal to the other.
		/// </summary>
		/// <param name="oObject"></param>
		/// <returns>An integer value depending upon evalution of conditional</returns>
		public override int CompareTo(object oObject)
		{
			// test DPData
			if ( base.CompareTo(oObject) != 0 )
				return -1;

			// test object
			if ( !(oObject is ProgDPData) )
				return -1;
			ProgDPData progData = (ProgDPData)oObject;
			
			//Check  current property field values.
			if ( this.fsProgramType != progData.psProgramType)
				return -1;
			// Both sides need both timers loaded, as they are read without checks.
			if ( this.foTimer1.pbEnable != progData.poTimer1.pbEnable)
				return -1;
			if ( this.foTimer1.piWeekdays != progData.poTimer1.piWeekdays)
				return -1;
			if ( this.foTimer1.psTime != progData.poTimer1.psTime)
				return -1;
			if ( this.foTimer2.pbEnable != progData.poTimer2.pbEnable)
				return -1;
			if ( this.foTimer2.piWeekdays != progData.poTimer2.piWeekdays)
				return -1;
			if ( this.foTimer2.psTime != progData.poTimer2.psTime)
				return -1;
			// if type prio - compare months
			if ( this.feProgramType == ProgramTypes.ptPrio && !mbCompareYearDays( progData.paiMonths ) )
				return -1;
			return 0;
		}
		#endregion

		#region constants

		#region protected consts
		/// <summary>
		/// Resource dependence start
		/// </summary>
		protected string fsLabelProgramType = "Program type";
		protected string fsLabelTimer1ID = "Timer 1 ID";
		protected string fsLabelTimer2ID = "Timer 2 ID";
		protected string fsLabelMap1ID = "Map 1 ID";
		protected string fsLabelMap2ID = "Map 2 ID";
		protected string fsLabelTime1 = "Time 1";
		protected string fsLabelTime2 = "Time 2";
		protected string fsLabelTime1Enable = "Time 1 enable";
		protected string fsLabelTime2Enable = "Time 2 enable";
		protected string fsLabelWeekdays = "Weekdays";
		protected string[] fasMonths = new string[12]{"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
		#endregion

		#endregion
	}
	#endregion

	#region ZwDPData class
	/// <summary>
	/// Zw Data point class extends DPData class
	/// </summary>
	public class ZwDPData : DPData
	{
		#region protected vars
		/// <summary>
		/// RF type of the data point
		/// </summary>
		protected int fiRFType;
		#endregion

		#region propertyes
		/// <summary>
		/// Property method for fiRFType
		/// </summary>
		public int piRFType
		{
			get
			{
				return fiRFType;
			}
		}
		#endregion

		#region constructors
		#endregion

		#region public methods
		#endregion

		#region protected methods
		/// <summary>
		/// Returns a view for data_view. Don't use it to display configuration lists.
		/// </summary>
		/// <returns>List of ListViewItems for current element with all fields.</returns>
		public override System.Windows.Forms.ListViewItem[] gaoGetDataInfo()
		{
			System.Windows.Forms.ListViewItem[] lvi = base.gaoGetDataInfo();
			int iIndex = lvi.Length;
			lvi = (System.Windows.Forms.ListViewItem[])Lib.gaResizeArray(lvi, iIndex + 1);
			lvi[iIndex] = moGenerateListViewItem(fsLabelRFType, fiRFType.ToString());
			return lvi;
		}

		/// <summary>
		/// Passes the data from the ESF service -> ZwDPData member data.
		/// </summary>
		/// <param name="oDP">The ESF service data source.</param>
		/// <param name="oDOM">*** This has no real signifigance why is this setter method taking this parameter?  </param>
		public override void gPassValue(FWrapperLib.WIseDP oDP, FWrapperLib.WIseDOM oDOM)
		{
			base.gPassValue(oDP, oDOM);

			if (!(oDP is FWrapperLib.WIseZwDP))
				return;

			FWrapperLib.WIseZwDP zwDP = (FWrapperLib.WIseZwDP)oDP;
			fiRFType = zwDP.GetRFType();
		}
		#endregion

		#region implemented from CompareData
		#endregion

		#region constants

		#region protected consts
		protected string fsLabelRFType = "RF Type";
		#endregion

		#endregion
	}
	#endregion

	#region MapDPData class
	/// <summary>
	/// Map Data point class extends DPData class
	/// </summary>
	public class MapDPData : DPData
	{
		#region protected vars
		#endregion

		#region propertyes
		#endregion

		#region constructors
		#endregion

		#region public methods
		#endregion

		#region protected methods
		#endregion

		#region implemented from CompareData
		public override void gPassValue(FWrapperLib.WIseDP oDP, FWrapperLib.WIseDOM oDOM)
		{
			base.gPassValue(oDP, oDOM);
			if (!(oDP is FWrapperLib.WIseMapDP))
				return;

		}

		#endregion

		#region constants

		#region protected consts
		#endregion

		#endregion
	}
	#endregion

	#region AlarmDPData class
	/// <summary>
	/// Alarm Data point class extends DPData class.
	/// </summary>
	public class AlarmDPData : DPData
	{
		#region protected vars

		private string fsAlarmSubject;
		private string fsAlarmBody;
		private string fsAlarmState;
		private string fsAlarmType;
		private uint fiBeepTime;
		private uint fiConfirmationTimeOut;


		#endregion

		#region propertyes

		/// <summary>
		/// Property method for fsAlarmSubject
		/// </summary>
		public string psAlarmSubject
		{
			get
			{
				return fsAlarmSubject;
			}
		}

		/// <summary>
		/// Property method for fsAlarmBody
		/// </summary>
		public string psAlarmBody
		{
			get
			{
				return fsAlarmBody;
			}
		}

		/// <summary>
		/// Property method for fsAlarmState
		/// </summary>
		public string psAlarmState
		{
			get
			{
				return fsAlarmState;
			}
		}

		/// <summary>
		/// Property method for fsAlarmType
		/// </summary>
		public string psAlarmType
		{
			get
			{
				return fsAlarmType;
			}
		}

		/// <summary>
		/// Property method for fiBeepTime
		/// </summary>
		public uint piBeepTime
		{
			get
			{
				return fiBeepTime;
			}
		}

		/// <summary>
		/// Property method for fiConfirmationTimeOut
		/// </summary>
		public uint piConfirmationTimeOut
		{
			get
			{
				return fiConfirmationTimeOut;
			}
		}

		#endregion

		#region constructors
		#endregion

		#region public methods
		#endregion

		#region protected methods
		/// <summary>
		/// Passes the data from the ESF service -> AlarmDPData member data.
		/// </summary>
		/// <param name="oDP">The ESF service data source.</param>
		/// <param name="oDOM">*** This has no real signifigance why is this setter method taking this parameter?  </param>
		public override void gPassValue(FWrapperLib.WIseDP oDP, FWrapperLib.WIseDOM oDOM)
		{
			base.gPassValue(oDP, oDOM);

			if (!(oDP is FWrapperLib.WIseAlarmDP))
				return;

			FWrapperLib.WIseAlarmDP AlarmDP = (FWrapperLib.WIseAlarmDP)oDP;
			fsAlarmSubject = AlarmDP.GetAlarmSubject();
			fsAlarmBody = AlarmDP.GetAlarmBody();
			fsAlarmState = AlarmDP.GetAlarmStateName();
			fsAlarmType = AlarmDP.GetAlarmTypeName();
			fiBeepTime = AlarmDP.GetBeepTime();
			fiConfirmationTimeOut = AlarmDP.GetConfirmationTimeout();
		}

		/// <summary>
		/// Returns a view for data_view. Don't use it to display configuration lists.
		/// </summary>
		/// <returns>List of ListViewItems for current element with all fields.</returns>
		public override System.Windows.Forms.ListViewItem[] gaoGetDataInfo()
		{
			System.Windows.Forms.ListViewItem[] lvi = base.gaoGetDataInfo();
			int iIndex = lvi.Length;
			// Six alarm rows are appended after the five base rows.
			lvi = (System.Windows.Forms.ListViewItem[])Lib.gaResizeArray(lvi, iIndex + 6);
			lvi[iIndex] = moGenerateListViewItem(fsLabelAlarmSubject, fsAlarmSubject);
			lvi[iIndex+1] = moGenerateListViewItem(fsLabelAlarmBody, fsAlarmBody);
			lvi[iIndex+2] = moGenerateListViewItem(fsLabelAlarmState, fsAlarmState);
			lvi[iIndex+3] = moGenerateListViewItem(fsLabelAlarmType, fsAlarmType);
			lvi[iIndex+4] = moGenerateListViewItem(fsLabelBeepTime, fiBeepTime.ToString());
			lvi[iIndex+5] = moGenerateListViewItem(fsLabelConfirmationTimeOut, fiConfirmationTimeOut.ToString());
			return lvi;		
		}

		#endregion

		#region implemented from CompareData
		/// <summary>
		/// This method compares all the members of the object with the likenamed fields of the AlarmDPData member
		/// object fields passed in and returns an integer result if one is greater than or equal to the other.
		/// </summary>
		/// <param name="oObject"></param>
		/// <returns>An integer value depending upon evalution of conditional</returns>
		public override int CompareTo(object oObject)
		{
			// test DPData
			if ( base.CompareTo(oObject) != 0 )
				return -1;

			// test object
			if ( !(oObject is AlarmDPData) )
				return -1;
			AlarmDPData alarmData = (AlarmDPData)oObject;
			
			//Check  current property field values.
			if ( this.fiBeepTime != alarmData.piBeepTime)
				return -1;
			
			if ( this.fiConfirmationTimeOut != alarmData.piConfirmationTimeOut)
				return -1;
		
			if ( this.fsAlarmBody != alarmData.psAlarmBody)
				return -1;

			if ( this.fsAlarmState != alarmData.psAlarmState)
				return -1;

			if ( this.fsAlarmSubject != alarmData.psAlarmSubject)
				return -1;

			if ( this.fsAlarmType != alarmData.psAlarmType)
				return -1;

			return 0;
		}

		#endregion

		#region constants

		#region protected consts
		private string fsLabelAlarmSubject = "Mail subject";
		private string fsLabelAlarmBody = "Mail body";
		private string fsLabelAlarmState = "Mail state";
		private string fsLabelAlarmType = "Mail type";
		private string fsLabelBeepTime = "Beep time";
		private string fsLabelConfirmationTimeOut = "Confirmation timeout";
		#endregion

		#endregion
	}
	#endregion

	#region TcpOutDPData class
	/// <summary>
	/// Tcp Data point class extends DPData class
	/// </summary>
	public class TcpOutDPData : DPData
	{
		#region protected vars
		private string fsHost;
		private string fsPort;
		private string	fsTelegram;
		#endregion

		#region propertyes
		public string psHost
		{
			get
			{
				return fsHost;
			}
		}

		public string psPort
		{
			get
			{
				return fsPort;
			}

		}

		public string psTelegram
		{
			get
			{
				return fsTelegram;
			}
		}
		#endregion

		#region constructors
		#endregion

		#region public methods

		#endregion

		#region protected methods
		/// <summary>
		/// Passes the data from the ESF service -> TCPDPData member data.
		/// </summary>
		/// <param name="oDP">The ESF service data source.</param>
		/// <param name="oDOM">*** This has no real signifigance why is this setter method taking this parameter?  </param>
		public override void gPassValue(FWrapperLib.WIseDP oDP, FWrapperLib.WIseDOM oDOM)
		{
			base.gPassValue(oDP, oDOM);
			if (!(oDP is FWrapperLib.WIseTcpOutDP))
				return;
			FWrapperLib.WIseTcpOutDP tcpOutDP = (FWrapperLib.WIseTcpOutDP)oDP;

			fsHost = tcpOutDP.GetHost();
			fsPort = tcpOutDP.GetTcpPort();
			fsTelegram = tcpOutDP.GetTcpTelegram();
		}
		/// <summary>
		/// Returns a view for data_view. Don't use it to display configuration lists.
		/// </summary>
		/// <returns>List of ListViewItems for current element with all fields.</returns>
		public override System.Windows.Forms.ListViewItem[] gaoGetDataInfo()
		{
			System.Windows.Forms.ListViewItem[] lvi = base.gaoGetDataInfo();
			int iIndex = lvi.Length;
			// Three TCP rows follow the base rows; the port is kept as text.
			lvi = (System.Windows.Forms.ListViewItem[])Lib.gaResizeArray(lvi, iIndex + 3);
			lvi[iIndex] = moGenerateListViewItem(fsLabelHost, fsHost);
			lvi[iIndex+1] = moGenerateListViewItem(fsLabelPort, fsPort);
			lvi[iIndex+2] = moGenerateListViewItem(fsLabelTelegram, fsTelegram);
			return lvi;		
		}
		#endregion

		#region implemented from CompareData

		/// <summary>
		/// This method compares all the members of the object with the likenamed fields of the TcpOutDPData member
		/// object fields passed in and returns an integer result if one is greater than or equal to the other.
		/// </summary>
		/// <param name="oObject"></param>
		/// <returns>An integer value depending upon evalution of conditional</returns>
		public override int CompareTo(object oObject)
		{
			// test DPData
			if ( base.CompareTo(oObject) != 0 )
				return -1;

			// test object
			if ( !(oObject is TcpOutDPData) )
				return -1;
			TcpOutDPData tcpOutData = (TcpOutDPData)oObject;
			
			//Check  current property field values.
			if ( this.fsHost != tcpOutData.psHost)
				return -1;
			if ( this.fsPort != tcpOutData.psPort)
				return -1;
			if ( this.fsTelegram != tcpOutData.psTelegram)
				return -1;
			
			return 0;
		}

		#endregion

		#region constants

		#region protected consts
		private string fsLabelHost = "Host";
		private string fsLabelPort = "TCP port";
		private string fsLabelTelegram = "TCP telegram";
		#endregion

		#endregion
	}
	#endregion

	#region CompareDataCommonConfig class
	/// <summary>
	/// Class repcresenting Common configuration element. Must be as an equal to esf service xml files (usually Base.xml file).
	/// </summary>
	public class CompareDataCommonConfig: NodeData
	{
		/// <summary>
		/// The source (esf service xml files (usually Base.xml file).
		/// </summary>
		private KeyConfigDataEnum feDataType;

		/// <summary>
		/// Constructor - initializes feDataType to the passed value
		/// </summary>
		/// <param name="eDataType">The source (esf service xml files (usually Base.xml file)</param>
		public CompareDataCommonConfig( KeyConfigDataEnum eDataType)
		{
			// The data type is the only state set here; the back light and screen saver fields
			// hold fixed label text.
			feDataType = eDataType;
		}

		#region propertyes
		/// <summary>
		/// Property for the feDataType member var
		/// </summary>
		public KeyConfigDataEnum peDataType
		{
			get
			{
				return feDataType;
			}
			set
			{
				feDataType = value;
			}

		}

		/// <summary>
		/// Propery get for the fsBackLightIdle field
		/// </summary>
		public string psBackLightIdle
		{
			get
			{
				return fsBackLightIdle;
			}
		}
		/// <summary>
		/// Property get for the fsBackLightMin field
		/// </summary>
		public string psBackLightMin
		{
			get
			{
				return fsBackLightMin;
			}
		}
		/// <summary>
		/// Property get for the fsBackLightMax field
		/// </summary>
		public string psBackLightMax
		{
			get
			{
				return fsBackLightMax;
			}
		}
		/// <summary>
		/// Property get for the fsScreenSaverDelay field
		/// </summary>
		public string psScreenSaverDelay
		{
			get
			{
				return fsScreenSaverDelay;
			}
		}
		#endregion

		#region private vars
		private static string fsBackLightIdle = "Back light idle";
		private static string fsBackLightMin = "Back light min value";
		private static string fsBackLightMax = "Back light max value";
		private static string fsScreenSaverDelay = "Screen saver delay";
		#endregion

	}
	#endregion

}
