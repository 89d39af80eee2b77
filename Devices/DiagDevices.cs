using System;
using System.Collections;
using Devices.Diagnostic;


namespace Devices
{
	public class DiagDevices
	{
		public DiagDevices()
		{
			// The keys are insertion indices 0..n-1, so a sorted-by-key position equals the index
			// the indexer uses.
			foDevices=new SortedList();
			fiACDevicesCount=0;
		}

		public Device this[int index]{get{return (Device)foDevices[index];}}
		public int piCount{get{return foDevices.Count;}}
		/// <summary>
		/// Count of devices with the PowerType=ptAC
		/// </summary>
		public int piACDevicesCount{get{return fiACDevicesCount;}}

		//iDevicesCount=count of sensors + count of actuators
		public void gCreate(int iDevicesCount)
		{
			gClear();
		}

		public int giIndexOf(Device oDevice)
		{
			return foDevices.IndexOfValue(oDevice);
		}

		public void gAddDevice(Device oDevice)
		{

            // Ignored devices get no index and do not count toward piACDevicesCount.
            if (oDevice.pbIgnore) return;

			int iIndex=foDevices.Count;
			foDevices.Add(iIndex, oDevice);

			if(oDevice.pePowerSource==PowerType.ptAC)
				fiACDevicesCount++;
		}

		public void gClear()
		{
			foDevices.Clear();
			fiACDevicesCount=0;
		}

		public void gLoadFromDevices(IEnumerable oList, bool bClear)
		{
			if(bClear)
				gClear();
			foreach(Device oDevice in oList)
				gAddDevice(oDevice);
		}

		public void gRemoveDevice(Device oDevice)
		{
			//linky se vymazou pri zmene devicelistu

            gLoadFromDevices(CApplication.poApp.poDevices,true);
			DiagnosticData.poDiagMatrix.gResize(foDevices.Count);
			DiagnosticData.poDiagMatrix.gClear();
            //kvuli zachovani permanentnich dat
            DiagnosticData.gUpdateLinks(CApplication.poApp.poLinkControler.poList);

		}

		/// <summary>
		/// Takes out the device at iIndex; the devices after it move one index down, as the rows
		/// and columns of DiagMatrix.gRemoveDevice do.
		/// </summary>
		public void gRemoveDevice(int iIndex)
		{
			ArrayList oRest = new ArrayList(foDevices.Values);
			oRest.RemoveAt(iIndex);
			gLoadFromDevices(oRest, true);
		}

		private SortedList foDevices;
		private int fiACDevicesCount;

	}
}
