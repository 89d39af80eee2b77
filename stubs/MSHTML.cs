// Stands in for the MSHTML interop declarations (ICustomDoc, IDocHostUIHandler and their structures) that frmDeviceViews
// uses with the browser stand-in AxSHDocVw.AxWebBrowser, whose Document is an HTMLDocument.
using System;

namespace ExConfig
{
	public struct tagPOINT
	{
	}

	public struct tagRECT
	{
	}

	public struct tagMSG
	{
	}

	public struct DOCHOSTUIINFO
	{
	}

	public interface IDocHostUIHandler
	{
		uint ShowContextMenu(uint dwID, ref tagPOINT ppt, object pcmdtReserved, object pdispReserved);
		void GetHostInfo(ref DOCHOSTUIINFO pInfo);
		void ShowUI(uint dwID, IntPtr pActiveObject, IntPtr pCommandTarget, IntPtr pFrame, IntPtr pDoc);
		void HideUI();
		void UpdateUI();
		void EnableModeless(int fEnable);
		void OnDocWindowActivate(int fActivate);
		void OnFrameWindowActivate(int fActivate);
		void ResizeBorder(ref tagRECT prcBorder, IntPtr pUIWindow, int fRameWindow);
		void TranslateAccelerator(ref tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdID);
		void GetOptionKeyPath(ref string pchKey, uint dw);
		void GetDropTarget(IntPtr pDropTarget, ref IntPtr ppDropTarget);
		void GetExternal(out object ppDispatch);
		void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut);
		void FilterDataObject(System.Windows.Forms.IDataObject pDO, ref System.Windows.Forms.IDataObject ppDORet);
	}

	public interface ICustomDoc
	{
		void SetUIHandler(IDocHostUIHandler pUIHandler);
	}

	/// <summary>
	/// A loaded page. It keeps the host's UI handler; the stand-in browser has no context menu or
	/// script to ask it about.
	/// </summary>
	public class HTMLDocument : ICustomDoc
	{
		private IDocHostUIHandler foUIHandler;

		public void SetUIHandler(IDocHostUIHandler pUIHandler)
		{
			foUIHandler = pUIHandler;
		}
	}
}
