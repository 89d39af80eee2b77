using System.Collections;

namespace Devices
{
	/// <summary>
	/// Description of DevicePartDetailList.
	/// </summary>
	public class DevicePartDetailList : ArrayList
	{
		//---------- definitions ----------

		// XML secitons, nodes and attributs

		public const string		csXmlProjectPartDetails			= "details";

		//---------- local members ----------
		
		protected DevicePart foOwner;
		
		//---------- construction etc. ----------
		
		public DevicePartDetailList( DevicePart oOwner )
		{
			foOwner = oOwner;
		}
		
		//---------- implementation ----------
		
		/// <summary>
		/// Returns detail with required ID
		/// </summary>
		public DevicePartDetail this[string sId] 
		{ 
			get 
			{ 
				foreach( DevicePartDetail oDetail in this )
				{
					// Returns the first detail with that ID, or null.
					if( oDetail.psId == sId )
						return oDetail;
				}
				return null;
			} 
		}
		
		/// <summary>
		/// index accessor
		/// </summary>
		public DevicePartDetail this[int iIndex]
		{
			get{ return (DevicePartDetail)base[iIndex]; }
		}
		
		/// <summary>
		/// Details list
		/// </summary>
		public ICollection poDetailsList
		{
			get{ return this; }
		}

		//---------- interface implementation ---------

		public void gAssign( DevicePartDetailList oList, bool bLocalizeOnly )
		{
			// Localizing only copies names onto details that already exist by ID; other details
			// are ignored.
			if( bLocalizeOnly )
			{
				DevicePartDetail oDetail;
				foreach( DevicePartDetail e in oList )
				{
					oDetail = this[ e.psId ];
					if( oDetail != null )
						oDetail.psName = e.psName;
				}
			}
			else
			{
				DevicePartDetail oDetail;
				foreach( DevicePartDetail e in oList )
				{
					// A full assign appends copies owned by this list's owner without clearing
					// existing entries.
					oDetail = new DevicePartDetail( foOwner , e );
					Add( oDetail );
				}
			}
		}

		/// <summary>
		/// Counts details whose pbActive is true.
		/// </summary>
		public int giActiveCount()
		{
			int iCount = 0;
			foreach( DevicePartDetail e in this )
				if( e.pbActive ) iCount++;

			return iCount;
		}
	}
}
