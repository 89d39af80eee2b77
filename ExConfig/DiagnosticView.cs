/*
 * Holds a named diagnostic view that pairs either devices with devices or sensors with actuators.
 * The constructor chooses which lists are created, and the properties expose or replace those
 * lists and the view type.
 */
using Devices;

namespace ExConfig {
	public class DiagnosticView {
		#region Attributes
		private string fsName;
		private DeviceList foDevices;
		private DevicePartList foSensors;
		private DevicePartList foActuators;
		private DiagnosticViewType feType;
		#endregion Attributes

		#region Constructors
		/// <summary>
		/// Only dvtDevDev gets a device list; any other type value is stored as dvtSenAct and gets
		/// empty sensor and actuator lists. The lists not created stay null until assigned through
		/// the properties.
		/// </summary>
		public DiagnosticView(DiagnosticViewType oType) {
			if(oType == DiagnosticViewType.dvtDevDev)  {
				foDevices	= new DeviceList(false);
				feType = DiagnosticViewType.dvtDevDev;
			} else {
				foSensors		= new DevicePartList();
				foActuators = new DevicePartList();
				feType = DiagnosticViewType.dvtSenAct;
			}
		}
		#endregion Constructors

		#region Properties
		public string psName {
			get { return fsName; }
			set {	fsName = value;	}
		}
		public DeviceList poDevices {
			get { return foDevices; }
			set {	foDevices = value; }
		}
		public DevicePartList poSensors {
			get { return foSensors; }
			set {	foSensors = value; }
		}
		public DevicePartList poActuators {
			get { return foActuators; }
			set {	foActuators = value; }
		}
		public DiagnosticViewType peType {
			get { return feType; }
			set {	feType = value; }
		}
		#endregion Properties

		#region Public Methods
		/// <summary>
		/// Returns the name, which is null until psName is set.
		/// </summary>
		public override string ToString() {
			return fsName;
		}
		#endregion Public Methods
	}

}
