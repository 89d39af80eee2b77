/*
 * These tests load parameter definitions from inline DVC XML, either through a whole Device or
 * straight into one parameter object, and then drive the parameter or its control as the program
 * would. Each asserts on the values that result. The ProgramFixture is requested through the
 * "Program" collection but not kept, and every test builds its own objects, so no test reads
 * another's state.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Devices;
using Xunit;

namespace ExConfig.Tests
{
	/// <summary>
	/// Parameter kinds that no shipped DVC uses, loaded from DVC XML as a device loads them, in
	/// the started program (its parameter types registered).
	/// </summary>
	[Collection("Program")]
	public class ParameterRulesTests
	{
		/// <summary>
		/// The fixture is accepted but not stored, because these tests need only the program it has
		/// started.
		/// </summary>
		public ParameterRulesTests(ProgramFixture oProgram)
		{
		}

		/// <summary>
		/// Parses one XML fragment and returns its root element, which is the shape a single
		/// parameter's gLoadFromDvcXml takes. Malformed text makes LoadXml throw an XmlException.
		/// </summary>
		private static XmlElement moXml(string sXml)
		{
			XmlDocument oDoc = new XmlDocument();
			oDoc.LoadXml(sXml);
			return oDoc.DocumentElement;
		}

		[Fact]
		public void TableDefaultsStayAsLoadedWhenTheRestoredRowsAreEdited()
		{
			XmlDocument oDvc = new XmlDocument();
			// The DVC defines an Int parameter n limited to 0..99 and a Table t whose only field f
			// uses n. The table's default holds two rows whose values are 1 and 2.
			oDvc.LoadXml("<dvc version='1.0'><appchecks><appcheck compare='&gt;=' major='0' minor='0'/></appchecks><parameters>"
				+ "<parameter id='n' type='Int'><name value='N'/><extrainteger><min value='0'/><max value='99'/><default value='0'/></extrainteger></parameter>"
				+ "<parameter id='t' type='Table'><name value='T'/><extratable><fields><field id='f' parameter='n'/></fields>"
				+ "<default><row><field id='f' value='1'/></row><row><field id='f' value='2'/></row></default></extratable></parameter>"
				+ "</parameters><device><type value='ZW_TABLE'/></device></dvc>");
			Device oDevice = new Device();
			oDevice.gLoadFromDvcXml(oDvc, new Version(1, 0));
			// The edits below are made on oTable, which gAssign fills from the device's loaded t.
			// They are not made on oDevice's parameter.
			CDeviceParamTable oTable = new CDeviceParamTable();
			oTable.gAssign(oDevice.poDeviceParams["t"], false);
			CDeviceParamTable.CDeviceParamTableControl oControl = (CDeviceParamTable.CDeviceParamTableControl)oTable.goCreateControl(delegate { }, false);
			// Linking the control to the table lets the restore-default handler called below act
			// on oTable.
			oTable.poControl = oControl;

			// The first restore puts the two default rows in place. Row 0 is then set to 7 and row
			// 1 is removed. The second restore must bring back two rows holding 1 and 2, which
			// holds only if those edits never reached the defaults as loaded.
			oControl.pevOnRestoreDefault(oControl, EventArgs.Empty);
			oTable.poTable[0][0].poParameter.psValue = "7";
			oTable.poTable.gRemoveRow(oTable.poTable[1]);
			oControl.pevOnRestoreDefault(oControl, EventArgs.Empty);
			Assert.Equal(2, oTable.piRowsCount);
			Assert.Equal("1", oTable.poTable[0][0].poParameter.psValue);
			Assert.Equal("2", oTable.poTable[1][0].poParameter.psValue);
		}

		[Fact]
		public void KeyConfigKeepsItsActionsWhenItsTextsAreLocalized()
		{
			DeviceParamKeyConfig oParam = new DeviceParamKeyConfig();
			oParam.gLoadFromDvcXml(moXml("<parameter id='k' type='KeyConfig'><name value='Keys'/><extrakeyconfig>"
				+ "<keys><key id='1' name='Key 1'/></keys><events><event id='p' name='Press'/></events><actions><action id='on' name='On'/></actions>"
				+ "<default><actions><action id='on'/></actions><keyconfigs><keyconfig key='1' event='p' action='on' value='5'/></keyconfigs></default>"
				+ "</extrakeyconfig></parameter>"), false);
			// The second load, passed true, carries only new names for key 1 and action on, with
			// no events and no default. The single item must take "Taste 1" and "Ein" while
			// keeping action id on and value 5 from the first load.
			oParam.gLoadFromDvcXml(moXml("<parameter id='k'><extrakeyconfig><keys><key id='1' name='Taste 1'/></keys>"
				+ "<actions><action id='on' name='Ein'/></actions></extrakeyconfig></parameter>"), true);
			DeviceParamKeyConfigItem oItem = (DeviceParamKeyConfigItem)Assert.Single(oParam.poItems);
			Assert.Equal("Taste 1", oItem.psKey);
			Assert.Equal("on", oItem.psActionId);
			Assert.Equal("Ein", oItem.psAction);
			Assert.Equal("5", oItem.psValue);
		}

		/// <summary>
		/// A selection whose value names no item: the help mark, the value count and saving leave
		/// it be; an object selection compares a dependency's value with its text.
		/// </summary>
		[Fact]
		public void SelectionValueThatNamesNoItemIsLeftAsItIs()
		{
			DeviceParamSelection oSelection = new DeviceParamSelection();
			oSelection.gLoadFromDvcXml(moXml("<parameter id='s' type='Selection'><name value='S'/><extraselection><items>"
				+ "<item id='0' name='Off' mark='off'/></items></extraselection></parameter>"), false);
			// "9" matches no item id, since the only item is 0. gProcessHelpMark therefore has no
			// item mark to apply and must leave "page" as it is, and the value count stays 1.
			oSelection.psValue = "9";
			string sMark = "page";
			oSelection.gProcessHelpMark(ref sMark);
			Assert.Equal("page", sMark);
			Assert.Equal(1, oSelection.piParamValueCount);

			// A new edit selection with no value set must write no child into the value node.
			DeviceParamSelectionEdit oEdit = new DeviceParamSelectionEdit();
			XmlElement oNode = moXml("<value/>");
			oEdit.gValueToXml(oNode);
			Assert.False(oNode.HasChildNodes);

			DeviceParamSelectionObject oObject = new DeviceParamSelectionObject();
			CSelectionObjectBase oValue = new CSelectionObjectBase();
			oValue.fsText = "10.0.0.5";
			typeof(DeviceParam).GetField("foValue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oObject, oValue);
			Assert.True(oObject.gbCheckValue("10.0.0.5"));
			Assert.False(oObject.gbCheckValue("10.0.0.6"));
		}

		[Fact]
		public void MonthWeekDayIsShownWithoutTextsForItsLanguage()
		{
			// The control comes from a parameter never loaded from XML and must still hold three
			// child controls. The using block disposes it.
			using (Control oControl = new DeviceParamMonthWeekDay().goCreateControl(delegate { }, false))
				Assert.Equal(3, oControl.Controls.Count);
		}
	}
}
