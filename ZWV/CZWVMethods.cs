/*
 * Fills a WinForms ListView with one row per device from a DeviceList and reselects the devices
 * found in a second list. gFillDeviceListView picks either plain list order or program order, then
 * adds power-source images to column 1 and scrolls to the first selected row. Both fill paths
 * apply the same filter. The ignore flag must match bOnlyWithIgnore, and the device's system must
 * equal the system of the shared CZWVGlobals.poDeviceHandler, so that handler must be set before
 * any fill. Each row keeps its Device in Tag, which gSetSubitemsImages later reads back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Quabemex;
using Devices;
namespace ZWV
{
	public class CZWVMethods
	{
		public CZWVMethods()
		{
		}

		#region DeviceListview

		public static void gFillDeviceListView(ListView oListView, 
											   DeviceList oDeviceList, DeviceList oSelectedDevs, bool bOrderByProgram, bool bOnlyWithIgnore)
		{
			if (bOrderByProgram) mFillDLVProgramOrder(oListView,  oDeviceList, oSelectedDevs, true, bOnlyWithIgnore);
			else mFillDLVNoOrder(oListView,  oDeviceList, oSelectedDevs, true, bOnlyWithIgnore);
			
			// The fill methods set only the status and security column images, so the power column
			// images are added here in a separate pass.
			gSetSubitemsImages(oListView);
			if (oListView.SelectedItems.Count > 0) oListView.EnsureVisible(oListView.SelectedItems[0].Index);
		}

		private static void mFillDLVNoOrder(ListView oListView, DeviceList oDeviceList, DeviceList oSelectedDevs, bool bClearListView, bool bOnlyWithIgnore)
		{
			// BeginUpdate is paired with EndUpdate in finally, so the ListView resumes redrawing
			// even if adding a row throws.
			oListView.BeginUpdate();

			try
			{
				if (bClearListView)
					oListView.Items.Clear();

				foreach (Device oDevice in oDeviceList)
				{
					// && binds tighter than ||, so a device is kept only when pbIgnore equals
					// bOnlyWithIgnore; with bOnlyWithIgnore false, only devices that are not
					// ignored are listed.
					if(oDevice.pbIgnore && !bOnlyWithIgnore || !oDevice.pbIgnore && bOnlyWithIgnore) continue;

					if (oDevice.psDeviceSystem  != CZWVGlobals.poDeviceHandler.psSystem)
					{
						continue;
					}// if

					ListViewItem oItem = goAddDeviceToListView(oListView, oDevice);
					// A device that is not in oSelectedDevs stays unselected; a null oSelectedDevs
					// leaves every new row unselected.
					if (oSelectedDevs != null) oItem.Selected = oSelectedDevs.IndexOf(oDevice) >= 0;
				}//next
			}
			finally 
			{
				oListView.EndUpdate();
			}
		}// mFillDLVNoOrder

		/// <summary>
		/// Column order is name, power, security, status, device name, location, address, scan
		/// order, program order. The status (3) and security (2) subitem images are set only after
		/// the item is in the ListView. The item is returned so callers can set its selection.
		/// </summary>
		public static ListViewItem goAddDeviceToListView(ListView oListView, Device oDevice)
		{
			Device.TypeDeviceStatus oStatus= oDevice.poStatus;
			ListViewItem oItem = new ListViewItem();
			
			oItem.Tag = oDevice; // store the device object
			
			oItem.Text = oDevice.psName;
			oItem.SubItems.Add(Device.gsPowerToString(oDevice.pePowerSource));
			oItem.SubItems.Add(oDevice.prSecurity.ToString());
			oItem.SubItems.Add(oStatus.sText);
			oItem.SubItems.Add(oDevice.psDeviceName);
			oItem.SubItems.Add(oDevice.psLocationText);
			oItem.SubItems.Add(oDevice.psDeviceAddress);
			oItem.SubItems.Add(oDevice.piScanOrder.ToString());
			oItem.SubItems.Add(oDevice.piProgramOrder.ToString());
			oItem.ImageIndex = miDeviceIconIndex(oDevice, oListView);

			// The bold font is derived from the item's current font, so only the style changes.
			if (oDevice.pbPrimary) oItem.Font = new Font(oItem.Font, FontStyle.Bold);
			
			oListView.Items.Add(oItem);
			ListViewUt.gSetSubItemImage(oItem, 3, oStatus.iIcon);
			ListViewUt.gSetSubItemImage(oItem, 2, (oDevice.prSecurity).piImageIndex);
			return oItem;
		}// goAddDeviceToListView

		/// <summary>
		/// Only LargeIcon view uses the large icon index; every other view, including SmallIcon,
		/// List and Details, uses the small one.
		/// </summary>
		private static int miDeviceIconIndex(Device oDevice, ListView oListView)
		{
			if (oListView.View == View.LargeIcon) 
				return oDevice.piIconLargeIndex;
			else
				return oDevice.piIconSmallIndex;
		}

		/// <summary>
		/// Every item's Tag must hold a Device, as goAddDeviceToListView stores; otherwise oDevice
		/// is null when the switch reads it.
		/// </summary>
		public static void gSetSubitemsImages(ListView oListView)
		{		
			Device oDevice;

			foreach (ListViewItem oItem in oListView.Items)
			{
				oDevice = oItem.Tag as Device;

				// Power sources other than mains (ptAC) and battery (ptDC) get no column image.
				switch(oDevice.pePowerSource)
				{
					case PowerType.ptAC:
						ListViewUt.gSetSubItemImage(oItem, 1, IconManagers.oSmall.iSmallPowerIconIndex);
						break;
					case PowerType.ptDC:
						ListViewUt.gSetSubItemImage(oItem, 1, IconManagers.oSmall.iSmallBatteryIconIndex);
						break;
				}//switch
			}
		}


		/// <summary>
		/// Lists devices by ascending piProgramOrder, keeping list order among equal values, then
		/// those with order 0. For example, orders 2, 0, 1 give rows 1, 2, 0. A negative order
		/// matches neither pass and is never listed. Each pass scans the whole list, so the work
		/// grows with list size times the maximum order.
		/// </summary>
		private static void mFillDLVProgramOrder(ListView oListView, DeviceList oDeviceList, DeviceList oSelectedDevs, bool bClearListView, bool bOnlyWithIgnore)
		{
			oListView.BeginUpdate();

			try
			{
				if (bClearListView)
					oListView.Items.Clear();

				// giGetMaxProgramOrder is re-evaluated on every iteration of the loop condition.
				for (int i=1; i <= oDeviceList.giGetMaxProgramOrder(); i++)
				{
					foreach (Device oDevice in oDeviceList)
					{
						if(oDevice.pbIgnore && !bOnlyWithIgnore || !oDevice.pbIgnore && bOnlyWithIgnore) continue;

						if (oDevice.psDeviceSystem  != CZWVGlobals.poDeviceHandler.psSystem)
						{
							continue;
						}// if

						if (oDevice.piProgramOrder == i) 
						{
							ListViewItem oItem = goAddDeviceToListView(oListView, oDevice);
							if (oSelectedDevs != null) oItem.Selected = oSelectedDevs.IndexOf(oDevice) >= 0;
						}
					}// foreach
				}// for 

				// Devices with program order 0 are listed last. Like the loop above, this pass
				// filters by system. Devices in oSelectedDevs are reselected.
				foreach (Device oDevice in oDeviceList)
				{
					if(oDevice.pbIgnore && !bOnlyWithIgnore || !oDevice.pbIgnore && bOnlyWithIgnore) continue;

					if (oDevice.psDeviceSystem  != CZWVGlobals.poDeviceHandler.psSystem) continue;

					if (oDevice.piProgramOrder == 0) 
					{
						ListViewItem oItem = goAddDeviceToListView(oListView, oDevice);
						if (oSelectedDevs != null) oItem.Selected = oSelectedDevs.IndexOf(oDevice) >= 0;
					}
				}// foreach
			}
			finally 
			{
				oListView.EndUpdate();
			}

			
			
		}// mFillDLVProgramOrder

		#endregion //DeviceListview
	}
}
