// Stands in for FWrapperLib, the central unit's object-model wrapper (the WIse DOM): an in-memory tree of objects with
// ids, names, metadata and datapoint values, built by its owner; only the members Devices/Central calls.
using System;
using System.Collections;
using Devices.Central;

namespace FWrapperLib
{
	public class WIseObject
	{
		private static Hashtable foObjects = new Hashtable();

		private int fiID;
		public string psName;
		public bool pbEnabled = true;
		public Hashtable poMetaData = new Hashtable();

		/// <summary>
		/// Registers the object under its id; a later object with the same id replaces it.
		/// </summary>
		public WIseObject(int iID, string sName)
		{
			fiID = iID;
			psName = sName;
			foObjects[iID] = this;
		}

		/// <summary>
		/// Returns null for an id that no object has.
		/// </summary>
		public static WIseObject GetObjectFromID(int iID)
		{
			return (WIseObject)foObjects[iID];
		}

		public int GetObjectID()
		{
			return fiID;
		}

		public string GetName()
		{
			return psName;
		}

		public bool GetEnabled()
		{
			return pbEnabled;
		}

		/// <summary>
		/// Returns false, and a null value, when the object has no entry under sKey.
		/// </summary>
		public bool GetMetaData(string sKey, out string sValue)
		{
			sValue = (string)poMetaData[sKey];
			return poMetaData.ContainsKey(sKey);
		}
	}

	public class WIseEnum : WIseObject
	{
		public ArrayList poObjects = new ArrayList();

		public WIseEnum(int iID, string sName) : base(iID, sName)
		{
		}

		public uint GetCount()
		{
			return (uint)poObjects.Count;
		}

		public WIseObject GetObjectAt(uint iIndex)
		{
			return (WIseObject)poObjects[(int)iIndex];
		}

		/// <summary>
		/// Returns the direct child enum with the id, or null.
		/// </summary>
		public WIseEnum GetEnumByID(ushort iID)
		{
			foreach (WIseObject oObject in poObjects)
				if (oObject is WIseEnum && oObject.GetObjectID() == iID)
					return (WIseEnum)oObject;
			return null;
		}
	}

	public class WIseRoot
	{
		private WIseEnum foStructure;
		private WIseEnum foAlarms;
		private WIseEnum foProgramDPs;

		public WIseRoot(WIseEnum oStructure, WIseEnum oAlarms, WIseEnum oProgramDPs)
		{
			foStructure = oStructure;
			foAlarms = oAlarms;
			foProgramDPs = oProgramDPs;
		}

		public WIseEnum Structure()
		{
			return foStructure;
		}

		public WIseEnum Alarms()
		{
			return foAlarms;
		}

		public WIseEnum ProgramDPs()
		{
			return foProgramDPs;
		}
	}

	public class WIseDOM
	{
		private WIseRoot foRoot;

		public WIseDOM(WIseRoot oRoot)
		{
			foRoot = oRoot;
		}

		public WIseRoot GetRoot()
		{
			return foRoot;
		}
	}

	public class WIseDP : WIseObject
	{
		public enum WViewElementType
		{
		}

		public string psViewTypeName;

		public WIseDP(int iID, string sName) : base(iID, sName)
		{
		}

		public string GetViewTypeName()
		{
			return psViewTypeName;
		}
	}

	public class WIseAlarmDP : WIseDP
	{
		public string psAlarmSubject;
		public string psAlarmBody;
		public string psAlarmStateName;
		public string psAlarmTypeName;
		public uint piBeepTime;
		public uint piConfirmationTimeout;

		public WIseAlarmDP(int iID, string sName) : base(iID, sName)
		{
		}

		public string GetAlarmSubject()
		{
			return psAlarmSubject;
		}

		public string GetAlarmBody()
		{
			return psAlarmBody;
		}

		public string GetAlarmStateName()
		{
			return psAlarmStateName;
		}

		public string GetAlarmTypeName()
		{
			return psAlarmTypeName;
		}

		public uint GetBeepTime()
		{
			return piBeepTime;
		}

		public uint GetConfirmationTimeout()
		{
			return piConfirmationTimeout;
		}
	}

	public class WIseIpDP : WIseDP
	{
		public string psAddress;
		public string psURL;

		public WIseIpDP(int iID, string sName) : base(iID, sName)
		{
		}

		public string GetAddress()
		{
			return psAddress;
		}

		public string GetURL()
		{
			return psURL;
		}
	}

	public class WIseProgDP : WIseDP
	{
		public ProgramTypes peProgramType;
		public int piTimer1;
		public int piTimer2;
		/// <summary>
		/// One bit per day, one entry per month (0 = January).
		/// </summary>
		public uint[] paiDaysForMonth = new uint[12];

		public WIseProgDP(int iID, string sName) : base(iID, sName)
		{
		}

		public ProgramTypes GetProgramType()
		{
			return peProgramType;
		}

		public string GetProgramTypeName()
		{
			return peProgramType.ToString();
		}

		/// <summary>
		/// Ids of the timer datapoints the program uses.
		/// </summary>
		public int GetTimer1()
		{
			return piTimer1;
		}

		public int GetTimer2()
		{
			return piTimer2;
		}

		public uint GetDaysForMonth(byte iMonth)
		{
			return paiDaysForMonth[iMonth];
		}
	}

	public class Wise_time
	{
		private int fiHour;
		private int fiMinute;
		private int fiSecond;

		public Wise_time(int iHour, int iMinute, int iSecond)
		{
			fiHour = iHour;
			fiMinute = iMinute;
			fiSecond = iSecond;
		}

		/// <summary>
		/// Replaces %H, %M and %S (as in strftime) with the two-digit hour, minute and second.
		/// </summary>
		public string format(string sFormat)
		{
			return sFormat.Replace("%H", fiHour.ToString("00")).Replace("%M", fiMinute.ToString("00")).Replace("%S", fiSecond.ToString("00"));
		}
	}

	public class WIseTimerDP : WIseDP
	{
		public Wise_time poTime = new Wise_time(0, 0, 0);
		/// <summary>
		/// One bit per weekday.
		/// </summary>
		public byte piWeekdays;

		public WIseTimerDP(int iID, string sName) : base(iID, sName)
		{
		}

		public Wise_time GetTime()
		{
			return poTime;
		}

		public byte GetWeekdays()
		{
			return piWeekdays;
		}
	}

	public class WIseTcpOutDP : WIseDP
	{
		public string psHost;
		public string psTcpPort;
		public string psTcpTelegram;

		public WIseTcpOutDP(int iID, string sName) : base(iID, sName)
		{
		}

		public string GetHost()
		{
			return psHost;
		}

		public string GetTcpPort()
		{
			return psTcpPort;
		}

		public string GetTcpTelegram()
		{
			return psTcpTelegram;
		}
	}

	public class WIseZwDP : WIseDP
	{
		public int piRFType;

		public WIseZwDP(int iID, string sName) : base(iID, sName)
		{
		}

		public int GetRFType()
		{
			return piRFType;
		}
	}

	public class WIseMapDP : WIseDP
	{
		public WIseMapDP(int iID, string sName) : base(iID, sName)
		{
		}
	}
}
