using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Quabemex;

namespace Devices.Diagnostic
{
    //<summary>
    //Representation of a single unit in the diagram. Diagram is made out of many of these units.
    //Each of these units represents a connection between a sensor and an actuator.
    //</summary>
    public class DiagDiagramUnit
    {
        private const int ciHatchStep=8;

        private DiagnosticDiagramControl foControl;
        private DiagnosticOptions foDiagOptions;
        private Brush foBrush;
        private Font foFont;

        private Brush foBrushCache_Black;
        private Brush foBrushCache_Gray;
        private Brush foBrushCache_LightGray;

        private static Bitmap foHatchBitmap;

        static DiagDiagramUnit()
        {
            // The hatch is rendered once into a shared 40x40 bitmap, which DrawImage stretches to
            // each unit rectangle.
            HatchBrush oHatchBrush=new HatchBrush(HatchStyle.DiagonalCross, Color.Black, Color.White);
            foHatchBitmap=new Bitmap(40, 40);
            Graphics g=Graphics.FromImage(foHatchBitmap);
            g.FillRectangle(oHatchBrush, 0, 0, foHatchBitmap.Width, foHatchBitmap.Height);
        }
        
		protected Device foDevice1=null;
		protected Device foDevice2=null;
		private DevicePart foSensor=null;
		private DevicePart foActuator=null;
        protected int fiRowPosition =0;//row in matrix
        protected int fiColPosition =0;//column in matrix        

		//variable for diagnostics

		protected int	fiDiagRowPosition=-1;
		protected int	fiDiagColPosition=-1;
		
		//if true, the device 1 = device2, therefore this unit represtents a connection betwee two serialports/modems etc. within one deivce
		//used for purpose of producing hatching diagonal on the matrix
		private bool fbDevDev;

		public DiagDiagramUnit(DiagnosticDiagramControl oControl, DiagnosticOptions oDiagOptions,
            Font oUnitFont)
        {
            foBrush=Brushes.GhostWhite;
            foControl=oControl;
            foFont=oUnitFont;    
			foDiagOptions=oDiagOptions;

			foBrushCache_Gray=Brushes.LightGray;
			foBrushCache_LightGray=Brushes.LightGray;
			foBrushCache_Black=Brushes.Black;

        }

		//if diagnostics by device, thsi represents the name of the device, otherwise this represents the name of the sensor
		public string psRowName{ get { return fbDevDev ? foDevice1.psName : foSensor.poOwner.psName;} }
		//same for the col
		public string psColName { get { return fbDevDev ? foDevice2.psName : foActuator.poOwner.psName; } }
		//if diagnostics by device, thsi represents the description of the device, otherwise this  represents the description of the sensor
		public string psRowDescription {get{ return fbDevDev ? foDevice1.psDeviceName : foSensor.psName;}}
		//same for the col
		public string psColDescription {get{ return fbDevDev ? foDevice2.psDeviceName : foActuator.psName;}}


        public string psRowLocation {get{return fbDevDev?"("+foDevice1.psLocationText+")":"";}}
        public string psColLocation {get{return fbDevDev?"("+foDevice2.psLocationText+")":"";}}
		//power supply image
		public Image poRowSupplyImage{
			get{
				Device device=null;
				if(fbDevDev)
					device=foDevice1;
				else
					device=foSensor.poOwner;
				Image image=null;
				// Power types other than AC or DC give a null image.
				switch(device.pePowerSource)
				{
					case PowerType.ptAC:
						image = foControl.poACSupplyImage;
						break;
					case PowerType.ptDC:
						image = foControl.poDCSupplyImage;
						break;
				}
				return image;
			}
		}
		//device icon
		public Image poRowDeviceImage{get{return fbDevDev?IconManagers.oSmall[foDevice1.piIconSmallIndex]:IconManagers.oSmall[poSensor.piIconSmallIndex];}}
        //power supply image
		public Image poColSupplyImage{
            get
            {
                Device device = null;
                if (fbDevDev)
                    device = foDevice2;
                else
                    device = foActuator.poOwner;
                Image image = null;
                switch (device.pePowerSource)
                {
                    case PowerType.ptAC:
                        image = foControl.poACSupplyImage;
                        break;
                    case PowerType.ptDC:
                        image = foControl.poDCSupplyImage;
                        break;
                }
                return image;
            }
		}
		//device icon
		public Image poColDeviceImage{get{return fbDevDev?IconManagers.oSmall[foDevice2.piIconSmallIndex]:IconManagers.oSmall[poActuator.piIconSmallIndex];}}

		public bool pbDevDev{get{return fbDevDev;}set{fbDevDev=value;}}		
		public Device poDevice1{get{return foDevice1;}set{foDevice1=value;}}
        public Device poDevice2{get{return foDevice2;}set{foDevice2=value;}}
        public DevicePart poSensor{get{return foSensor;}set{foSensor=value;}}
        public DevicePart poActuator{get{return foActuator;}set{foActuator=value;}}
        //rw. position in the visual matrix
        public int piRowPosition{get{return fiRowPosition;}set{fiRowPosition=value;}}
        public int piColPosition{get{return fiColPosition;}set{fiColPosition=value;}}

        //for diagnostics
        //return this from DiagnosticData.oDiagMatrix. But for easier usage represent these properties as properties
        //of this unit
        public bool pbMeasured{get { DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(fiDiagRowPosition, fiDiagColPosition); return oItem != null ? oItem.pbMeasured : false; }}
        public bool pbMeasure { get{ DiagMatrixItem oItem= DiagnosticData.poDiagMatrix.goGetItem(fiDiagRowPosition, fiDiagColPosition); return oItem!=null ? oItem.pbMeasure : false; } }
        public double pdQuality { get { DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(fiDiagRowPosition, fiDiagColPosition); return oItem != null ? oItem.pdQuality : 0; } }
        public double pdSignalStrenght {get{ DiagMatrixItem oItem= DiagnosticData.poDiagMatrix.goGetItem(fiDiagRowPosition, fiDiagColPosition); return oItem==null ? 0 : oItem.pdSignalStrenght;}}
        public double pdSignalStrenghtMeasured {get{ DiagMatrixItem oItem=DiagnosticData.poDiagMatrix.goGetItem(fiDiagRowPosition, fiDiagColPosition); return oItem==null ? 0 : oItem.pdSignalStrenghtMeasured;}}
        public bool pbNeighbours{get{ DiagMatrixItem oItem=DiagnosticData.poDiagMatrix.goGetItem(fiDiagRowPosition, fiDiagColPosition); return oItem==null ? false : oItem.pbNeighbours;}}
        /// <summary>
        /// Link check for one unit. In device mode the matrix flag is enough. In sensor/actuator
        /// mode a DeviceLink must also match both owners and both part ids.
        /// </summary>
        public bool pbLinked {get{ DiagMatrixItem oItem=DiagnosticData.poDiagMatrix.goGetItem(fiDiagRowPosition, fiDiagColPosition);
                                 if (oItem==null)
                                    return false;
                                 else if (fbDevDev) return oItem.pbLinked; //treba mi linked pouze u sensoractuatoru, jelikoz linky existuji pouze mezi senzory a actuatory
                                 else if (!oItem.pbLinked)
                                     return false;
                                 else
                                 {
                                     // This is a linear scan of the link list on every call, and
                                     // gDrawState calls it once per unit.
                                     foreach (DeviceLink oLink in foControl.poLinkControler.poList)
                                     {
                                         if (oLink.poSrc != foSensor.poOwner) continue;
                                         if (oLink.poDst != foActuator.poOwner) continue;
                                         if (oLink.psSrcPartId != foSensor.psId) continue;
                                         if (oLink.psDstPartId != foActuator.psId) continue;
                                         return true;
                                     }
                                     return false;
                                 }
                                 } }
        public int piDiagColPosition{get{return fiDiagColPosition;}set{fiDiagColPosition=value;}}
        public int piDiagRowPosition {get{return fiDiagRowPosition;}set{fiDiagRowPosition=value;}}
        #region PRIVATE

        private void mDrawHatches(Graphics g, Rectangle oRect)
        {
            g.DrawImage(foHatchBitmap,oRect);
        }

        private Brush moGetStateBrush(double dQuality)
        {
            // -1 means no value and is drawn white; exactly 0 is drawn as the worst level; after
            // that, higher limits are tested first.
            if(dQuality==-1)
                return Brushes.White;

            if(dQuality==0)
                return foControl.poBrushLevel1;

            if(dQuality>=DiagnosticData.poDiagMatrix.pdLimitGood)
                return foControl.poBrushLevel4;

            if(dQuality>=DiagnosticData.poDiagMatrix.pdLimitMedium)
                return foControl.poBrushLevel3;

            return foControl.poBrushLevel2;
        }
        #endregion
        /// <summary>
        /// Base drawing method of the unit
        /// </summary>
        public virtual void gDrawState(Graphics g,Rectangle oUnitRectangle)
		{			
            //if connection between modems/serilaports/..
            if (fbDevDev && foDevice1==foDevice2)
                mDrawHatches(g, oUnitRectangle);
                //if connection between one device
            else if (!fbDevDev && foActuator.poOwner==foSensor.poOwner)
                mDrawHatches(g, oUnitRectangle);
            else
            {
                //can not test connection between DC powered devices. 
                Device dev2 = poDevice2;
                // In sensor/actuator mode poDevice2 is null, so power is judged from the
                // actuator's owner.
                if (dev2==null) dev2=poActuator.poOwner;
                // Only the second (column) device's power source decides whether the cell is
                // greyed out and its text hidden.
                if (dev2!=null && dev2.pePowerSource!=PowerType.ptAC)
                  g.FillRectangle(foBrushCache_Gray,oUnitRectangle);
                else if (!pbMeasured)
					g.FillRectangle(foBrushCache_LightGray, oUnitRectangle);
                else
					g.FillRectangle(moGetStateBrush(pdQuality),oUnitRectangle);

				//draw icon if link exists
				if (pbLinked)
				{
					Image img=IconManagers.oSmall[IconManagers.oSmall.iSmallLinkIconIndex];
					g.DrawImage(img, oUnitRectangle.X+oUnitRectangle.Width-img.Width, oUnitRectangle.Y);
                    
				}

				//draw text over unit (only for AC powered devices)
				if (dev2 != null && dev2.pePowerSource != PowerType.ptAC) return;

				if(foDiagOptions.pbDisplayQuality)
					g.DrawString(string.Format("{0}", pdQuality), foFont,foBrushCache_Black , oUnitRectangle.X+2, oUnitRectangle.Y+5);

				if (foDiagOptions.pbDisplaySignal)
				{
					string rs;
					// Measured strength is shown raw; otherwise the computed strength is shown as
					// a percentage.
					if (foDiagOptions.peSignalDisplayMode == DiagnosticOptions.SignalDisplayMode.ssDecibel)
					    rs = pdSignalStrenghtMeasured.ToString();
					else
					    rs = pdSignalStrenght + "%"; //measured units are %
					g.DrawString(rs, foFont, foBrushCache_Black, oUnitRectangle.X + 2, oUnitRectangle.Y + 20);
				}
            }

		}
            
    }
}
