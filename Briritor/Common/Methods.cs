/*
 * Static Windows Forms helpers that show devices in a ListView and work with list views, tabs,
 * controls and text files. gFillDeviceListView picks one of two fill routines, and each builds
 * rows through goAddDeviceToListView while skipping ignored devices and, when asked, those that
 * are not diagnosable. After the fill it sets the power-source icons on every row and scrolls the
 * first selected row into view. Subitem images go through ListViewUt.gSetSubItemImage, which needs
 * the item to be in a ListView already, so rows are added before their icons are set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Devices;
using Quabemex;
using Briritor.Data;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;


namespace Briritor.Common
{
	public class Methods
	{
		/// <summary>
		/// This overload passes an int array as lParam, and SizeParamIndex=2 makes wParam the
		/// marshalled array length; gaiListViewColumnsOrder uses it.
		/// </summary>
		[DllImport("user32", CharSet=CharSet.Auto)]
		extern static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)]int[] lParam);

		#region Pone un dispositivo en el ListView recibido
		/// <summary>
		/// Builds one row tagged with the device, with subitems in column order: power, security,
		/// status, device name, location, address, scan order, program order. It returns the item
		/// after adding it.
		/// </summary>
		public static ListViewItem goAddDeviceToListView(ListView oListView, Device oDevice)
		{
			Device.TypeDeviceStatus oStatus = oDevice.poStatus;

			ListViewItem oItem = new ListViewItem();
			
			oItem.Tag = oDevice;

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
			// Primary devices stand out in bold; all other rows keep the view's font.
			if (oDevice.pbPrimary) oItem.Font = new Font(oItem.Font, FontStyle.Bold);

			// Adding must come first, because gSetSubItemImage reads the item's Index and its
			// owning ListView, which are only set once the item is in the list.
			oListView.Items.Add(oItem);

			// Subitem 3 is the status column and subitem 2 is security, matching the SubItems
			// order above.
			Quabemex.ListViewUt.gSetSubItemImage(oItem, 3, oStatus.iIcon);
			Quabemex.ListViewUt.gSetSubItemImage(oItem, 2, oDevice.prSecurity.piImageIndex);

			return oItem;

		}
		#endregion

		#region Imágenes Subitems
		/// <summary>
		/// Sets the subitem 1 (power column) icon of every row: a battery for DC, a power icon for
		/// AC, and no change for any other power type.
		/// </summary>
		public static void gSetSubitemsImages(ListView oListView)
		{
			Device oDevice;


			foreach (ListViewItem oItem in oListView.Items)
			{
				oDevice = oItem.Tag as Device;

				switch (oDevice.pePowerSource)
				{
					case PowerType.ptDC:
						{
							Quabemex.ListViewUt.gSetSubItemImage(oItem, 1, IconManagers.oSmall.iSmallBatteryIconIndex);
							break;
						}
					case PowerType.ptAC:
						{
							Quabemex.ListViewUt.gSetSubItemImage(oItem, 1, IconManagers.oSmall.iSmallPowerIconIndex);
							break;
						}
					default:
						break;
				}
			}
		} 
		#endregion

		#region miDeviceIconIndex
		/// <summary>
		/// Only LargeIcon view takes the large image index; every other view takes the small one.
		/// </summary>
		private static int miDeviceIconIndex(Device oDevice, ListView oListView)
		{
			// mostramos iconos grandes
			if (oListView.View == View.LargeIcon) return oDevice.piIconLargeIndex;
			else return oDevice.piIconSmallIndex;
		}
		#endregion

		#region Rellena el ListView sin un orden concreto
		/// <summary>
		/// Adds devices in the enumeration order of oDeviceList.
		/// </summary>
		private static void mFillDLVNoOrder(ListView oListView, DeviceList oDeviceList, DeviceList oSelectedDevs, bool bClearListView, DeviceList oCheckedDevices, bool bOnlyDiagnosticable)
		{
			oListView.BeginUpdate();

			try
			{
				// When bClearListView is false, new rows are appended after the rows already
				// present.
				if (bClearListView) oListView.Items.Clear();

				foreach (Device oDevice in oDeviceList)
				{
					if (bOnlyDiagnosticable && !oDevice.pbDiagnostic) continue;

					if (oDevice.pbIgnore)
						continue; 

					ListViewItem oItem = goAddDeviceToListView(oListView, oDevice);

					// Checked state is restored only when the view shows check boxes.
					if (oCheckedDevices != null && oListView.CheckBoxes && oCheckedDevices.IndexOf(oDevice)>-1) oItem.Checked = true;

					// Selection is set to true or false on each added row, so a device missing
					// from oSelectedDevs ends up unselected.
					if (oSelectedDevs != null) oItem.Selected = oSelectedDevs.IndexOf(oDevice)>=0;
				}
			}
			finally
			{
				oListView.EndUpdate();
			}
		}
		#endregion

		#region mFillDLVProgramOrder
		/// <summary>
		/// Lists devices by piProgramOrder from 1 up to the maximum, then adds those with order 0
		/// at the end. For example, orders 2, 0, 1 are shown as 1, 2, 0, and devices sharing an
		/// order keep their list order.
		/// </summary>
		private static void mFillDLVProgramOrder(ListView oListView, DeviceList oDeviceList, DeviceList oSelectedDevs, bool bClearListView, DeviceList oCheckedDevices, bool bOnlyDiagnosticable)
		{
			oListView.BeginUpdate();

			try
			{
				if (bClearListView) oListView.Items.Clear();

				for (int iPos = 1; iPos <= oDeviceList.giGetMaxProgramOrder(); iPos++)
				{
					foreach (Device oDevice in oDeviceList)
					{
						if (bOnlyDiagnosticable && !oDevice.pbDiagnostic) continue;

						if (oDevice.pbIgnore)
							continue; 

						if (oDevice.piProgramOrder == iPos)
						{
							ListViewItem oItem = goAddDeviceToListView(oListView, oDevice);
							if (oCheckedDevices != null && oListView.CheckBoxes && oCheckedDevices.IndexOf(oDevice)>-1) oItem.Checked = true;
							if (oSelectedDevs != null) oItem.Selected = oSelectedDevs.IndexOf(oDevice)>=0;
						}
					}
				}

				// The second pass adds devices with no program order (0) after all the ordered
				// ones.
				foreach (Device oDevice in oDeviceList)
				{
					if (bOnlyDiagnosticable && !oDevice.pbDiagnostic) continue;

					if (oDevice.pbIgnore)
						continue; 

					if (oDevice.piProgramOrder == 0)
					{
						ListViewItem oItem = goAddDeviceToListView(oListView, oDevice);
						if (oCheckedDevices != null && oListView.CheckBoxes && oCheckedDevices.IndexOf(oDevice)>-1) oItem.Checked = true;
						if (oSelectedDevs != null) oItem.Selected = oSelectedDevs.IndexOf(oDevice)>=0;
					}
				}
			}
			finally
			{
				oListView.EndUpdate();
			}
		}
		#endregion

		#region gFillDeviceListView - Rellena un Device ListView con una lista de dispositivos
		/// <summary>
		/// This is the entry point; bOrderByProgram chooses between the ordered fill and the plain
		/// fill.
		/// </summary>
		public static void gFillDeviceListView(ListView oListView, DeviceList oDeviceList, DeviceList oSelectedDevs, bool bClearListView, DeviceList oCheckedDevices, bool bOrderByProgram, bool bOnlyDiagnosticable)
		{
			if (bOrderByProgram)
				mFillDLVProgramOrder(oListView, oDeviceList, oSelectedDevs, bClearListView, oCheckedDevices, bOnlyDiagnosticable);
			else
				mFillDLVNoOrder(oListView, oDeviceList, oSelectedDevs, bClearListView, oCheckedDevices, bOnlyDiagnosticable);
			
			// Runs over all rows, including any kept when bClearListView is false.
			gSetSubitemsImages(oListView);

			// El dispositivo seleccionado debe ser visible
			if (oListView.SelectedItems.Count>0)
				oListView.EnsureVisible(oListView.SelectedItems[0].Index);
		}
		#endregion


		#region gSetSelectedTab - Selecciona una página en un TabControl a partir de un string
		/// <summary>
		/// Selects the page whose Name equals sSelectedPage. When the name is null or no page
		/// matches, it falls back to oDefaultTab, and only if that tab belongs to the control;
		/// otherwise the selection stays as it was.
		/// </summary>
		public static void gSetSelectedTab(System.Windows.Forms.TabControl oControl, string sSelectedPage, TabPage oDefaultTab)
		{
			if (sSelectedPage == null)
			{
				if (oControl.TabPages.Contains(oDefaultTab))
					oControl.SelectedTab = oDefaultTab;
				return;
			}

			foreach (TabPage oPage in oControl.TabPages)
			{
				if (oPage.Name == sSelectedPage)
				{
					oControl.SelectedTab = oPage;
					return;
				}
			}

			if (oControl.TabPages.Contains(oDefaultTab))
				oControl.SelectedTab = oDefaultTab;
		}
		#endregion

		#region gCheckedChange - Cambia el valor de todos los items de un View al recibido
		public static void gCheckedChange(ListView oView, bool bChecked)
		{
			foreach(ListViewItem oItem in oView.Items)
				oItem.Checked=bChecked;
		}
		#endregion

		#region gCheckedReverse - Invierte el campo Checked del ListView
		public static void gCheckedReverse(ListView oView)
		{
			foreach(ListViewItem oItem in oView.Items)
				oItem.Checked=!oItem.Checked;
		}
		#endregion

		#region gSelectedChange - Cambia el valor de todos los items de un View al recibido
		public static void gSelectedChange(ListView oView, bool bSelected)
		{
			foreach(ListViewItem oItem in oView.Items)
				oItem.Selected=bSelected;
		}
		#endregion

		#region gSelectedReverse - Invierte el campo Selected del ListView
		public static void gSelectedReverse(ListView oView)
		{
			foreach(ListViewItem oItem in oView.Items)
				oItem.Selected=!oItem.Selected;
		}
		#endregion

		#region gSetEqualControlsHeight - Pone la misma altura en dos controles
		/// <summary>
		/// Splits the two heights' total evenly using integer division, so an odd total loses a
		/// pixel: 101 + 100 = 201 gives both controls 100.
		/// </summary>
		public static void gSetEqualControlsHeight(Control oControl1, Control oControl2)
		{
			int iHeight = oControl1.Height + oControl2.Height;

			oControl1.Height = iHeight/2;
			oControl2.Height = iHeight/2;
		}
		#endregion

		/// <summary>
		/// Returns the whole file text, or null when the path is null, the file does not exist, or
		/// reading throws. The finally block still closes the reader when the catch returns.
		/// </summary>
		public static string gsFileToText(string sFile, System.Text.Encoding eEncoding)
		{
			string sRet=null;
			// check if the file exists
			if (sFile == null || !File.Exists(sFile))
				return null;

			TextReader tr = null;
			try
			{
				tr = new StreamReader(sFile, eEncoding);
				sRet = tr.ReadToEnd();
			}
			catch
			{
				return null;
			}
			finally
			{
				// closes the file
				if (tr != null)
					tr.Close();
			}

			return sRet;
		}
//---------------------------------------------------------------------------

		#region gSetListViewSelectedItems - Selecciona varios ítems de un ListView
		public static void gSetListViewSelectedItems(int[] aiIndices, ListView oView)
		{
			// Stops at the first index that is at or beyond Count, so later indices are skipped
			// even if they are valid. For example, {0, 5, 1} on three items selects only item 0.
			// Rows that are already selected stay selected.
			oView.BeginUpdate();

			try
			{

				foreach (int iPos in aiIndices)
				{
					if (iPos >= oView.Items.Count)
						break;

					ListViewItem oItem = oView.Items[iPos];

					if (oItem != null)
						oItem.Selected = true;
				}
			}
			finally
			{
				oView.EndUpdate();
			}
		}
		#endregion
		//-------------------------------------------------------

		#region Orden de las columnas de un ListView
		public static int[] gaiListViewColumnsOrder(ListView oView)
		{
			// Entry i of the result holds the logical index of the column shown at visual position
			// i. For example, dragging column 2 to the front gives {2, 0, 1}. A zero reply from
			// the message raises an exception.
			const int LVM_GETCOLUMNORDERARRAY = 0x1000 + 59;

			// Añadimos un int a cada column header del listview indicando su posición visual actual
			int iColCount = oView.Columns.Count;

			int[] aiColOrder = new int[iColCount];

			// Obtenemos la posición logica de las cabeceras, nos indica para cada posición física la posición lógica.
			// Es decir nos dice cada posición física está ocupada por cada posición lógica
			if ((int) SendMessage(oView.Handle, LVM_GETCOLUMNORDERARRAY, iColCount, aiColOrder)==0)
				throw new Exception("Failed");

			return aiColOrder;

		}
		#endregion
		//-------------------------------------------------------

		#region gShiftControl - Cambia el control de colección
		public static void gShiftControl(Control.ControlCollection oCollectionFrom, Control.ControlCollection oCollectionTo, Control oControl)
		{ 
			// Moves the control only when it is in the source collection and not already in the
			// target; otherwise it does nothing.
			if (!oCollectionFrom.Contains(oControl)) return;

			if (oCollectionTo.Contains(oControl)) return;

			oCollectionFrom.Remove(oControl);
			oCollectionTo.Add(oControl);
		}
		#endregion
//------------------------------------------------------
	}
}
