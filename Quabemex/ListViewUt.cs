/*
 * Win32 interop for list views: message and style constants, an item structure, and a SendMessage
 * overload that passes that structure by reference. gSetListViewSubIconMode turns on the
 * subitem-images extended style, which lets the icons set per subitem by gSetSubItemImage be
 * displayed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Quabemex
{
    public class ListViewUt
    {

        public const int LVM_FIRST = 0x1000;
        public const int LVM_GETITEM = LVM_FIRST + 5;
        public const int LVM_SETITEM = LVM_FIRST + 6;
        // Item Mask
        public const int LVIF_TEXT = 0x00000001;
        public const int LVIF_IMAGE = 0x00000002;
        public const int LVW_FIRST = LVM_FIRST;

        public const int LVM_GETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 54;
        public const int LVM_SETEXTENDEDLISTVIEWSTYLE = LVM_FIRST + 55;
        // Extended List View Styles
        public const int LVS_EX_GRIDLINES = 0x00000001;
        public const int LVS_EX_SUBITEMIMAGES = 0x00000002;
        public const int LVS_EX_CHECKBOXES = 0x00000004;
        public const int LVS_EX_TRACKSELECT = 0x00000008;
        public const int LVS_EX_HEADERDRAGDROP = 0x00000010;
        public const int LVS_EX_FULLROWSELECT = 0x00000020;
        public const int LVS_EX_ONECLICKACTIVATE = 0x00000040;


        /// <summary>
        /// The fields follow the native list-view item structure in order, because this struct is
        /// handed by reference to SendMessage.
        /// </summary>
        public struct LV_ITEM
        {
            public uint mask;
            public int iItem;
            public int iSubItem;
            public uint state;
            public uint stateMask;
            public string pszText;
            public int cchTextMax;
            public int iImage;
            public IntPtr lParam;
        }

        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, ref LV_ITEM lParam);

        /// <summary>
        /// Reads the current extended style and writes it back with LVS_EX_SUBITEMIMAGES ORed in,
        /// so the other extended flags are kept.
        /// </summary>
        public static void gSetListViewSubIconMode(ListView oView)
        {
            int iRet = Lib.SendMessage(oView.Handle, LVM_GETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, IntPtr.Zero);

            Lib.SendMessage(oView.Handle, LVM_SETEXTENDEDLISTVIEWSTYLE, IntPtr.Zero, (IntPtr)(iRet | LVS_EX_SUBITEMIMAGES));
        }

        /// <summary>
        /// The mask holds only LVIF_IMAGE, so LVM_SETITEM changes just the image of that item and
        /// subitem and leaves its text alone. The item must already belong to a ListView, because
        /// its Index and ListView handle are used.
        /// </summary>
        public static void gSetSubItemImage(ListViewItem oItem, int iSubIndex, int iImageIndex)
        {
            LV_ITEM oLVI = new LV_ITEM();

            oLVI.iItem = oItem.Index;
            oLVI.iSubItem = iSubIndex;
            oLVI.mask = LVIF_IMAGE;
            oLVI.iImage = iImageIndex;

            SendMessage(oItem.ListView.Handle, LVM_SETITEM, 0, ref oLVI);
        }
    }
}
