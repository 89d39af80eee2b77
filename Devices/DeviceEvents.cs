/*
 * Records which event types apply to each device event, as a flat list of pairs. gbCheckEvent
 * finds the first pair for an event and tests whether its type shares any bit with the requested
 * mask.
 */
using System.Collections;
using System.Windows.Forms;

namespace Devices {
	public class DeviceEvents : System.Collections.ArrayList {
		public struct DeviceEventItem {
			public DeviceEvent		eEvent;
			public DeviceEventType	eType;
		}

		private struct DeviceEventDef {
			public DeviceEvent	peEvent;
			public string			psName;
			
			public DeviceEventDef(DeviceEvent eEvent, string sName) {
				peEvent	= eEvent;
				psName	= sName;
			}
		}

		public DeviceEvents()
		{}

		public void gAddEvent(DeviceEvent eEvent, DeviceEventType eType) {
			DeviceEventItem oItem;
			
			oItem.eEvent = eEvent;
			oItem.eType = eType;
			
			this.Add(oItem);
		}

		public bool gbCheckEvent(DeviceEvent eEvent, DeviceEventType eEventType) {
			foreach(DeviceEventItem oItem in this) {
				// Only the first entry for an event counts. gAddEvent does not reject duplicates,
				// so later entries for the same event are never consulted.
				if(oItem.eEvent == eEvent) return (oItem.eType & eEventType) != 0;
			}

			return false;
		}
	}
}
