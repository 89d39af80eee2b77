/*
 * Keeps one shared parameter object per pair of function id and runtime parameter type, so
 * parameters of the same type under a function id resolve to a single instance.
 */
using System;

namespace Devices
{
	/// <summary>
	/// Description for CSharedParamItem.
	/// </summary>
	public class SharedParamItem
	{
		public string sFunctionId;
		public DeviceParam oSharedParam;
		//************************************************************************
		public SharedParamItem()
		{
		}
	}
	/// <summary>
	/// Description for SharedParamList.
	/// </summary>
	public class SharedParamList : System.Collections.ArrayList
	{
		//************************************************************************
		public SharedParamList()
		{
		}
		//************************************************************************
		public DeviceParam goReplaceParamWithShared(DeviceFunction oFunc, DeviceParam oParam)
		{
			// Matching is by function id and exact runtime type; an existing shared parameter is
			// returned as it is, and oParam is not copied into it again.
			DeviceParam oShared = goFindParam(oFunc, oParam.GetType()) ;
			if (oShared != null)
				return oShared;

			SharedParamItem oSharedParam = new SharedParamItem();
			oSharedParam.sFunctionId = oFunc.psId;
			// A new instance of the same runtime type needs a public parameterless constructor; it
			// is owned by oFunc and takes its values from oParam.
			oSharedParam.oSharedParam = (DeviceParam) System.Activator.CreateInstance(oParam.GetType());
			oSharedParam.oSharedParam.poOwner = oFunc;
			oSharedParam.oSharedParam.gAssign(oParam,false);
			Add(oSharedParam);
			return oSharedParam.oSharedParam;
		}
		//************************************************************************
		public DeviceParam goFindParam(DeviceFunction oFunc, System.Type tParamType)
		{
			foreach (SharedParamItem oItem in this)
			{
				// Functions are matched by psId, not by reference, so functions with the same id
				// share their parameters.
				if (oFunc.psId != oItem.sFunctionId)
					continue;
				if (oItem.oSharedParam.GetType() != tParamType)
					continue;

				return oItem.oSharedParam;
			}
			return null;
		}
	}
}
