/*
 * Models link functions and lists of them. A DeviceFunction has an id, a name, a hardware
 * instance, a size and its own parameter list. DeviceFunctionList treats two functions as the same
 * when their ids match. Functions are copied by gDeepClone, which gives the copy fresh parameter
 * objects. gAppendRelocateParams pulls the relocatable parameters of the two linked parts into the
 * function and marks them as moved. gAssign with bLocaliseOnly refreshes only the name and the
 * parameter localisation from a template.
 */
using System;
using System.Collections;

namespace Devices
{
	public class ExceptionFunction : ExceptionDevice {
		public ExceptionFunction(string sMessage)
			: base (sMessage) {}
	}

	public class DeviceFunctionList : System.Collections.ArrayList {
		public DeviceFunctionList()
		{}

		public int giAddFunction(DeviceFunction oFunc) {
			return this.Add(oFunc);
		}

		/// <summary>
		/// Containment of a DeviceFunction is by psId, not by reference; any other object falls
		/// back to ArrayList's equality check.
		/// </summary>
		public override bool Contains(object item) {
			if (item is DeviceFunction)
				return gbFunctionExist((DeviceFunction)item);
			else
				return base.Contains(item);
		}

		public bool gbFunctionExist(DeviceFunction oFunc) {
			
			if(oFunc == null) return false;

			foreach(DeviceFunction oItem in this) {
				if(oItem.psId == oFunc.psId) return true;
			}

			return false;
		}

		public bool gbFunctionExist(string sId) {
			foreach(DeviceFunction oFunc in this) {				
				if(oFunc.psId == sId) return true;
			}

			return false;
		}

		/// <summary>
		/// The list is emptied first. With bCreateNew each entry is a clone owned by oOwner;
		/// otherwise the same function objects are shared with oList.
		/// </summary>
		public void gAssign(DeviceFunctionList oList, bool bCreateNew, IParamList oOwner) {
			Clear();
			
			foreach(DeviceFunction oFunc in oList) {
				if(bCreateNew)
					this.Add(oFunc.gDeepClone(oOwner));
				else
					this.Add(oFunc);
			}
		}


		public DeviceFunction this[int index] {
			get { return (DeviceFunction) base[ index ]; }
			set { base [ index ] = value; }
		}

		public DeviceFunction goFindById(string sId) {
			foreach(DeviceFunction oFunc in this) {
				if(oFunc.psId == sId) return oFunc;
			}
			return null;
		}

	}

	public class DeviceFunction : IParamList {
		public const string csXmlSizeNode			= "size";
		public const string csXmlSizeValueAttr		= "value";

		public DeviceFunction(IParamList oOwner) {
			this.foUsedParams = new DeviceParamList(oOwner); 
		}

		public DeviceParamList	poUsedParams { 
			get { return this.foUsedParams; } 
		}

		public string psId {
			get { return this.fsId; }
			set { this.fsId = value; }
		}

		public string psName {
			get { return this.fsName; }
			set { this.fsName = value; }
		}

		public string psHwInstance {
			get { return this.fsHwInstance; }
			set { this.fsHwInstance = value; }
		}

		public string psSize {
			get { return this.fsSize; }
			set { this.fsSize = value; }
		}

		#region Private variable
		private string				fsName;
		private string				fsHwInstance;
		private string				fsId;
		private string				fsSize;
		private DeviceParamList	foUsedParams;
		#endregion

		public override string ToString() {
			return psName; //for show into ComboBox
		}

		#region Deep Clone

		/// <summary>
		/// psSize is not copied. The parameter list is filled by gAssign with bLocalizeOnly false, so
		/// the clone gets new parameter objects copied from those of this function.
		/// </summary>
		public DeviceFunction gDeepClone(IParamList oOwner) {
			DeviceFunction oCloneFunc = new DeviceFunction(oOwner);

			oCloneFunc.psId = this.psId;
			oCloneFunc.psName = this.psName;
			oCloneFunc.psHwInstance = this.psHwInstance;

			oCloneFunc.poUsedParams.Clear();
			oCloneFunc.poUsedParams.gAssign(this.poUsedParams, false, null);

			return oCloneFunc;
		}
		#endregion

		#region Relocate params

		/// <summary>
		/// The source part contributes parameters whose out-function is this id, and the
		/// destination part those whose in-function is this id.
		/// </summary>
		public void gAppendRelocateParams(DevicePart oSrc, DevicePart oDst) {
			mAppendRelocatedParams(oSrc, false);
			mAppendRelocatedParams(oDst, true);
		}

		//compute relocated parameters
		protected void mAppendRelocatedParams(DevicePart oPart, bool bInParams) {

			int i = 0;

			foreach( DeviceParam oParam in oPart.poUsedParams) {
				if(oParam.peFunctionBind == DeviceParamFunctionBind.fbRelocate) { 

					bool bNewParam = false;

					if(oParam.psInFunction != null) {
						if(bInParams)
							if(oParam.psInFunction == psId) bNewParam = true;
					}

					if(oParam.psOutFunction != null) {
						if(!bInParams)
							if(oParam.psOutFunction == psId) bNewParam = true;
					}

					if(!bNewParam) continue;

					// Parameters the list already resolves by id are skipped, so calling this
					// again for the same parts adds no duplicates.
					if (poUsedParams[oParam.psId] != null) continue;

					// Creates a parameter of the same runtime type, which needs a public
					// parameterless constructor. The values are copied from the original, cleared,
					// and the parameter is then marked as moved.
					DeviceParam oNewParam = (DeviceParam) Activator.CreateInstance(oParam.GetType());

					oNewParam.poOwner = this;
					oNewParam.poOriginOwner = oPart;
					oNewParam.gAssign(oParam, false);
					oNewParam.gClear();
					oNewParam.peFunctionBind = DeviceParamFunctionBind.fbMoved;

					// i restarts at 0 on each call, so the destination's parameters end up ahead
					// of the source's. Example: the source gives A, B and the destination gives C;
					// the list then starts C, A, B.
					poUsedParams.Insert(i, oNewParam);
					i++;
				}
			}
		}
		#endregion

		/// <summary>
		/// With bLocaliseOnly false nothing is changed.
		/// </summary>
		public void gAssign(DeviceFunction oFunc, bool bLocaliseOnly) {
			if (bLocaliseOnly) {
				psName = oFunc.psName;
				poUsedParams.gAssign(oFunc.poUsedParams, true, null);
			}
		}

		public void gReplaceSharedParams(SharedParamList oSharedParams) {
			poUsedParams.gReplaceSharedParams(oSharedParams, this);
		}
	}
}
