using System;
using System.Xml;
using Quabemex;
using Briritor.Data;

namespace Devices
{
	/// <summary>
	/// Description for clsProducer
	/// Class contains all neccessary information depending from Producer
	/// </summary>
	//************************************************************************
	//************************************************************************
	public class ProducersDefs
	{
		protected const string csRootNode = "producerpack";
		protected const string csProducers = "producers";
		public const string csProducerFileName = "producer.sys";
		//--- constructor ---
		static ProducersDefs()
		{
			Localizer.gRegister(new Briritor.Data.Localizer.EventLocalizerMethod(mLocalize),
				Briritor.Data.LocalizePriority.lpIndependent);
		}
		//-------------------
		static protected string fsProducerExist = "Producer [{0}, {1}] already exists!";
		public static string psUnknown = "unknown";

		//-------------------------------------
		protected static System.Collections.ArrayList foProducers; // Stack containing all producers.

		//-------------------------------------------------
		// Return producer from collection with same [system, id].
		// Param: sSystem - system name.
		// Param: sId - id of system.
		//-------------------------------------------------
		static public Producer goProducer(string sSystem, string sId)
		{
			// Returns null when no producer matches both system and id, so callers must test the
			// result before use.
			int iIndex = giIndexOf(sSystem, sId);
			if (iIndex == -1)
				return null;
			return (Producer) foProducers[iIndex];
		}

		/// <summary>
		/// Keeps the English text as the fallback when the localizer has no entry for this key.
		/// </summary>
		public static void mLocalize()
		{
			psUnknown = Localizer.gsText(ModuleId.Producers,(int)DevicesLocalize.enUnknown, psUnknown);
		}
		//--------------------------------------
		public static int giAddProducer(Producer oProducer)
		{
			// The list is created lazily here and in giIndexOf, so either may be the first call
			// made.
			if (foProducers == null)
				foProducers = new System.Collections.ArrayList();
			// Returns the index the producer got in the list; duplicates are not checked here,
			// gLoad does that before adding.
			return foProducers.Add(oProducer);
		}
		//--------------------------------------
		// Return index in collection for producer with same [system, id].
		// Param: sSystem - system name.
		// Param: sId - id of system.
		//--------------------------------------
		static public int giIndexOf(string sSystem, string sId)
		{
			// Makes a lookup on an empty catalogue return -1 instead of failing on a null list.
			if (foProducers == null)
				foProducers = new System.Collections.ArrayList();
			// Both system and id must match; the same id under another system counts as a
			// different producer.
			foreach (Producer oProducer in foProducers)
				if (oProducer.psId == sId && oProducer.psSystem == sSystem)
					return foProducers.IndexOf(oProducer);
			return -1;
		}
		//--------------------------------------
		// Load containing from xml file.
		// Param: sFileName - filename.
		//--------------------------------------
		public static void gLoad(string sFileName)
		{
			// Any failure, including a duplicate producer, is rethrown as one message that carries
			// the file name.
			try
			{
				// Decrypt and load file.
				string sContent = Briritor.Data.ZipHandler.gsLoad(sFileName);
			
				XmlDocument oDoc = new XmlDocument();
				// With no resolver, DTDs and external entities named in the file are not fetched.
				oDoc.XmlResolver = null;
				oDoc.LoadXml(sContent);

				// Test root.
				if (oDoc.DocumentElement.Name != csRootNode)
					return; // Silent return - prevent load of older devicepack.sys 

				// Test pack version.
				Version oProductVersion = Lib.goGetVersion(oDoc.DocumentElement);

				XmlNode oNode = oDoc.DocumentElement;

				// Load producers
				XmlNode oProducers = oNode[csProducers];
				string sId;
				string sSystem;
				Producer oProducer;
				// Producers added before a failure stay in the static list, because the loop adds
				// them one at a time.
				foreach (XmlNode oItem in oProducers.ChildNodes)
				{
					// Nodes other than "producer", and entries missing an id or system attribute,
					// are skipped without a warning.
					if (oItem.Name != Producer.csXmlProducer)
						continue;
					sId = Lib.gsConvertId(Lib.gsXmlAttr(oItem, Producer.csXmlId));
					if (sId == null)
						continue;
					sSystem = Lib.gsXmlAttr(oItem, Producer.csXmlSystem);
					if (sSystem == null)
						continue;
					// A second entry with the same [system, id] stops the whole load instead of
					// overwriting the first.
					if (giIndexOf(sSystem, sId) != -1)
						throw(new System.Exception(string.Format(fsProducerExist, sSystem, sId)));
					oProducer = new Producer(sSystem, sId);
					oProducer.gLoadFromXml(oItem);
					giAddProducer(oProducer);
				}
			}
			catch(System.Exception oE)
			{
				throw(new System.Exception(Messages.MsgErrorLoadingFileText(sFileName, oE.Message)));
			}
		}
	}
}
