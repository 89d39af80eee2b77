/*
 * Holds a producer's system and id, set at construction, plus its name and web address, which are
 * read from XML attributes or copied from another Producer.
 */
using System.Xml;
using Quabemex;

namespace Devices
{
	public class Producer
	{
		#region PUBLIC CONSTANTS
		public const string csXmlProducer = "producer";
		public const string csXmlSystem = "system";
		public const string csXmlId = "id";
		#endregion
	
		#region PROTECTED CONSTANTS
		protected const string csXmlName = "name";
		protected const string csXmlWWW = "www";
		#endregion
	
		#region PROTECTED DATA
		protected string fsSystem;
		protected string fsId;
		protected string fsName;
		protected string fsWww;
		#endregion


		#region CONSTRUCTOR
		public Producer(string sSystem, string sId)
		{
			fsSystem = sSystem;
			fsId = sId;
		}
		#endregion

		#region PUBLIC PROPERTIES
		public string psSystem
		{
			get {return fsSystem;}
			set {fsSystem = value;}
		}

		public string psId
		{
			get {return fsId;}
			set {fsId = value;}
		}

		public string psName
		{
			get {return fsName;}
			set {fsName = value;}
		}

		public string psWww
		{
			get {return fsWww;}
			set {fsWww = value;}
		}
		#endregion
		#region PUBLIC METHODS
		public void gLoadFromXml(XmlNode oNode)
		{
			// Only name and www are read; system and id stay as passed to the constructor.
			fsName = Lib.gsXmlAttr(oNode, csXmlName);
			fsWww = Lib.gsXmlAttr(oNode, csXmlWWW);
		}
		/// <summary>
		/// Copies name and www only; this instance keeps its own system and id.
		/// </summary>
		public void gAssign(Producer oProducer)
		{
			fsWww= oProducer.psWww;
			fsName = oProducer.psName;
		}
		#endregion
	}
}
