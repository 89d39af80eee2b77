/*
 * Turns report template tags into text. gePreprocesTag strips any "(...)" attribute group from the
 * tag and sends the "repeater" tag to gePreprocesRepeaterTag, which puts into o the list that
 * later indexed tags read from. For indexed tags it then picks the current device, part or link
 * out of o, and maps the bare tag to a project, installer, device, link, part, date, topology or
 * diagnostic value. The diagnostic tags build HTML tables from the view selected in the detail
 * diagnostic form. Those tables are split into blocks of columns, mark quality with image names
 * indexed into a five-entry colour list, and end with a legend. Icon tags may write PNG files into
 * the given files folder and return img tags relative to that folder's name.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using Quabemex;

using Briritor.Data;
using Devices;
using Devices.Diagnostic;

namespace ExConfig
{
    //************************************************************************
    public class Tags
    {
        //************************************************************************
        public Tags()
        {
        }

        //********************************************************************
        //обработка тегов для повторения
        static private Quabemex.TagPreprocessor.eProcessTagResult gePreprocesRepeaterTag(string sTag, string sParam, int iIndex, ref object o)
        {
            // Each repeated part tag picks element iIndex of the list. Running past the end
            // returns ptEOF, which marks the end of the repetition.
            if (sParam==csRepeatedParts)
            {
                // For "part", o must still be a device list, such as the one the "device" repeater
                // built. The Device at iIndex replaces it through the ref parameter, so the caller
                // now holds one device, whose parts the "[%device.part." tags then walk.
                if ((o is DeviceList)
                    && (iIndex < ((DeviceList)o).Count))
                {
                    o = ((DeviceList)o)[iIndex];
                    return Quabemex.TagPreprocessor.eProcessTagResult.ptOK;
                }
                else return Quabemex.TagPreprocessor.eProcessTagResult.ptEOF;
            }
            else if (sParam == csRepeatedDevices)
            {
                // Builds a new list holding each device of Globals.poDevices whose pbIgnore is
                // false. Example: three devices with the middle one ignored give a two-entry list,
                // and a "[%device." tag with index 2 then returns ptEOF.
                DeviceList oDev = new DeviceList(false);
                foreach (Device dev in Globals.poDevices)
                {
                    if (dev.pbIgnore)
                    {
                        continue;
                    }
                    oDev.Add(dev);
                }
                o = oDev;
                return Quabemex.TagPreprocessor.eProcessTagResult.ptOK;
            }
            else if (sParam == csRepeatedLinks)
            {
                // For links, o becomes the global link controller itself; "[%link." tags later
                // index into it, with giCount as the bound.
                o = Globals.poLinkControler;
                return Quabemex.TagPreprocessor.eProcessTagResult.ptOK;
            }
            else return Quabemex.TagPreprocessor.eProcessTagResult.ptEOF;
        } //gePreprocessRepeaterTag

        //******************************************************************
        //выделение атрибутов без меняет тега
        static private string msSeparateAttributes(string sText, ArrayList oList)
        {//выделяет атрибуты {abac}{sdsd} с начала строки не меняя тэга
            // Uses only the first '(' and the first ')'. If either is missing, or ')' comes before
            // '(', the text is returned unchanged and nothing is added to oList.
            int j = sText.IndexOf("(");
            int i = sText.IndexOf(")");
            
            if ((j < 0) || (i < 0) || (i < j))
            {
                return sText;
            }
            // Matches one comma at the very start of a piece, which is the separator left between
            // groups such as {a},{b}.
            Regex reg = new Regex(@"^[,]");

            string sAtr = sText.Substring(j + 1, i - j - 1); //между скобками
            // Splitting on '}' gives one piece per group. Example: "{a=1}, {b=2}" splits into
            // "{a=1", ", {b=2" and "". Cleaning turns them into "a=1" and "b=2", and the empty
            // tail is skipped.
            string[] s1 = sAtr.Split(new char[] { '}' });
            string st;

            foreach (string s in s1)
            {
                st = s.Replace("{", "").Replace("}", "").Trim(); //очищаем строки
                st = reg.Replace(st, "").Trim(); //очищаем строки от , в начале

                if (st != "")
                    oList.Add(st); //возвращем массив
            }

            // Removes both parentheses and everything between them. For example,
            // "[%diagnostic.view%]({columns=5})" becomes "[%diagnostic.view%]", which then matches
            // its switch case exactly.
            sText = sText.Remove(j, i - j + 1); //очищаем строку от атрибутов
            return sText;
        }

        /// <summary>
        /// Values of sParam for the repeater tag, compared in gePreprocesRepeaterTag.
        /// </summary>
        private const string csRepeatedDevices = "device";
        private const string csRepeatedLinks = "link";
        private const string csRepeatedParts = "part";

        //устройство в диагностике
        private const string csKeyDiagViewColums = "columns";
        /// <summary>
        /// Together with csKeyDiagViewColums just above, these are the attribute names accepted in
        /// a diagnostic view tag's {name=value} groups, and the keys of the SortedList filled by
        /// mAssignAttributes.
        /// </summary>
        private const string csKeyDiagViewColumnHeader = "columnheader";
        private const string csKeyDiagViewColumnHeaderStyle = "columnheaderstyle";
        private const string csKeyDiagViewRowHeader = "rowheader";
        private const string csKeyDiagViewRowHeaderStyle = "rowheaderstyle";
        private const string csKeyDiagViewCornerStyle = "cornerstyle";
        private const string csKeyDiagViewCellStyle = "cellstyle";



        //********************************************************************
        //препроцесс тегов 
        static public Quabemex.TagPreprocessor.eProcessTagResult gePreprocesTag(string sTag, string sParam, int iIndex, ref object o, out string sText, string sPathToFiles)
        {
            ArrayList oParams = new ArrayList();
            // sText starts as the raw tag, attributes included. Any path that does not assign it
            // hands this text back unchanged, whatever result is returned.
            sText = sTag;
            // From here on sTag is the bare tag. The attributes collected in oParams are used only
            // by the diagnostic view case.
            sTag = msSeparateAttributes(sTag, oParams);

            DeviceLink oLink = null;
            Device oDevice = null;
            DevicePart oDevicePart = null;
            DeviceList oDevList = null;
            LinkControler oLinkControler = null;

            // The repeater check runs on the bare tag, so attributes on it are dropped; only
            // sParam decides what o becomes.
            if (sTag == "repeater")
            {
                return gePreprocesRepeaterTag(sTag, sParam, iIndex, ref o);
            }

            // Position among the parts that pass the filters below, compared with iIndex.
            int rindex = 0; //для поиска по элементу

            // An index above -1 marks a tag inside a repeated block. In that case only the part,
            // device and link families are handled; any other tag, even a project tag, returns
            // ptUnknown here.
            if (iIndex > -1) //если индекс то повторяемый элемент
            {
                //сначала вытаскиваем данные
                if (o is Device)
                {
                    oDevice = (Device)o;
                }
                if (o is DeviceList)
                {
                    oDevList = (DeviceList)o;
                }
                if (o is LinkControler)
                {
                    oLinkControler = (LinkControler)o;
                }

                // The part prefix must be tested before the device prefix, since every part tag
                // also starts with "[%device.". "[%device.parts.count%]" does not match this
                // prefix, because 's' follows "part", so it takes the device branch.
                if (sTag.StartsWith("[%device.part."))
                {
                    rindex = 0;
                    oDevicePart = null;
                    if (oDevice == null)
                        return Quabemex.TagPreprocessor.eProcessTagResult.ptUnknown;

                    // Inactive parts are skipped. When the owner's pbWWWServer is set, parts whose
                    // gbIsModule() is true and whose poModuleData is null are skipped as well, and
                    // iIndex counts only the remaining parts. Example: parts A (inactive), B and C
                    // with iIndex 1 select C.
                    foreach (DevicePart dp in oDevice.poDeviceParts.poPartsList)
                    {
                        if (!dp.pbActive)
                        {
                            continue;
                        }
                        if (dp.poOwner.pbWWWServer && (dp.poModuleData == null) && dp.gbIsModule())
                        {
                            continue; //только модули
                        }

                        if (rindex == iIndex)
                        {
                            oDevicePart = dp;
                            break;
                        }
                        rindex++;
                    } //in
                    // An index past the last visible part returns ptEOF, which ends the
                    // repetition.
                    if (oDevicePart == null)
                        return Quabemex.TagPreprocessor.eProcessTagResult.ptEOF;

                }
                else if (sTag.StartsWith("[%device."))
                {
                    // Here o must be a device list; the device at iIndex becomes the current one,
                    // replacing any Device taken from o above.
                    if ((oDevList != null) && (iIndex < oDevList.Count))
                        oDevice = oDevList[iIndex]; //в списке приборов
                    else
                        return Quabemex.TagPreprocessor.eProcessTagResult.ptEOF;

                }
                else if (sTag.StartsWith("[%link."))
                {
                    // o must be the link controller set by the "link" repeater; the link at iIndex
                    // becomes current, and an index past giCount ends the repetition.
                    if ((oLinkControler != null) && (iIndex < oLinkControler.giCount()))
                        oLink = oLinkControler[iIndex]; //в списке связей
                    else
                        return Quabemex.TagPreprocessor.eProcessTagResult.ptEOF;
                }

                else
                    return Quabemex.TagPreprocessor.eProcessTagResult.ptUnknown;
            } //если индекс


            // Cases are compared exactly and case-sensitively against the bare tag; an unlisted
            // tag returns ptUnknown.
            switch (sTag)
            {
                case "[%project.name%]":
                    // Project and installer values need no current object, so they are filled from
                    // the global project and the application's installer whenever the tag is not
                    // inside a repetition.
                    sText = Globals.poProject.psName;
                    break;
                case "[%project.description%]":
                    sText = Globals.poProject.psDescription;
                    break;
                case "[%project.created.user%]": 
                    sText = Globals.poProject.psCreatedBy.Trim();
                    break;
                case "[%project.created.date%]":  
                    sText = Globals.poProject.psCreatedDateTime;
                    break;
                case "[%project.changed.user%]":  
                    sText = Globals.poProject.psModifiedBy.Trim();
                    break;
                case "[%project.changed.date%]":  
                    sText = Globals.poProject.psModifiedDateTime;
                    break;
                case "[%installer.name%]":
                    sText = CApplication.poApp.poInstaller.psName;
                    break;
                case "[%installer.city%]": 
                    sText = CApplication.poApp.poInstaller.psCity;
                    break;
		case "[%installer.contact%]": 
                    sText = CApplication.poApp.poInstaller.psContact;
                    break;
		case "[%installer.fax%]": 
                    sText = CApplication.poApp.poInstaller.psFax;
                    break;
		case "[%installer.image%]": 
                    sText = CApplication.poApp.poInstaller.psImage;
                    break;
		case "[%installer.mail%]": 
                    sText = CApplication.poApp.poInstaller.psMail;
                    break;
		case "[%installer.phone%]": 
                    sText = CApplication.poApp.poInstaller.psPhone;
                    break;
		case "[%installer.street%]": 
                    sText = CApplication.poApp.poInstaller.psStreet;
                    break;
		case "[%installer.url%]": 
                    sText = CApplication.poApp.poInstaller.psUrl;
                    break;
		case "[%installer.zipcode%]": 
                    sText = CApplication.poApp.poInstaller.psZipCode;
                    break;

                // When the needed device, part or link is null, as for a device tag with iIndex
                // -1, the case still returns ptOK but leaves sText as the original tag text.
                case "[%device.name%]": 
                    if (oDevice != null)
                        sText = oDevice.psName;
                    break;
                case "[%device.location%]": 
                    if (oDevice != null)
                        sText = oDevice.psLocationText;
                    break;
                case "[%device.parts.count%]":
                    // Uses poDeviceParts.Count directly, without the active and module filtering
                    // applied when repeating parts.
                    if (oDevice != null)
                        sText = oDevice.poDeviceParts.Count.ToString();
                    break;
                case "[%device.type%]": 
                    if (oDevice != null)
                        sText = oDevice.psDeviceName;
                    break;
                case "[%device.power%]": 
                    if (oDevice != null)
                        sText = Device.gsPowerToString(oDevice.pePowerSource);
                    break;
                case "[%device.icon%]": 
                    // Device icons and link device icons come from IconManagers.oDeviceLarge, part
                    // icons from oLarge, and security and status icons from oSmall. Each may write
                    // a PNG into sPathToFiles.
                    if (oDevice != null)
                        sText = msIconIndexToNewFileImgTag(oDevice.piIconLargeIndex, IconManagers.oDeviceLarge, sPathToFiles);
                    break;
                case "[%device.part.icon%]": 
                    // oDevicePart is set only in the "[%device.part." branch, so part values are
                    // produced only inside a part repetition.
                    if (oDevicePart != null)
                        sText = msIconIndexToNewFileImgTag(oDevicePart.piIconLargeIndex, IconManagers.oLarge, sPathToFiles);
                    break;
                case "[%device.security.icon%]": 
                    if (oDevice != null)
                        sText = msIconIndexToNewFileImgTag(oDevice.prSecurity.piImageIndex, IconManagers.oSmall, sPathToFiles);
                    break;
                case "[%device.security.state%]": 
                    if (oDevice != null)
                        sText = oDevice.prSecurity.ToString();
                    break;
                case "[%device.status.text%]":
                    if (oDevice != null)
                        sText = oDevice.poStatus.sText;
                    break;
                case "[%device.status.icon%]": 
                    if (oDevice != null)
                        sText = msIconIndexToNewFileImgTag(oDevice.poStatus.iIcon, IconManagers.oSmall, sPathToFiles);
                    break;
                case "[%link.src.device.name%]": 
                    if (oLink != null)
                        sText = oLink.poSrc.psName;
                    break;
                case "[%link.dst.device.name%]": 
                    if (oLink != null)
                        sText = oLink.poDst.psName;
                    break;
                case "[%link.src.device.part.name%]":
                // Each pair of case labels is an alias for the same value.
                case "[%link.src.name%]": 
                    if (oLink != null)
                        sText = oLink.poSrcPart.psName;
                    break;
                case "[%link.dst.device.part.name%]":
                case "[%link.dst.name%]": 
                    if (oLink != null)
                        sText = oLink.poDstPart.psName;
                    break;
                case "[%link.src.device.icon%]":
                    if (oLink != null)
                        sText = msIconIndexToNewFileImgTag(oLink.poSrc.piIconLargeIndex, IconManagers.oDeviceLarge, sPathToFiles);
                    break;
                case "[%link.dst.device.icon%]": 
                    if (oLink != null)
                        sText = msIconIndexToNewFileImgTag(oLink.poDst.piIconLargeIndex, IconManagers.oDeviceLarge, sPathToFiles);
                    break;
                case "[%link.src.device.part.icon%]":
                case "[%link.src.icon%]": 
                    if (oLink != null)
                        sText = msIconIndexToNewFileImgTag(oLink.poSrcPart.piIconLargeIndex, IconManagers.oLarge, sPathToFiles);
                    break;
                case "[%link.dst.device.part.icon%]":
                case "[%link.dst.icon%]": 
                    if (oLink != null)
                        sText = msIconIndexToNewFileImgTag(oLink.poDstPart.piIconLargeIndex, IconManagers.oLarge, sPathToFiles);
                    break;
                case "[%link.function.name%]": 
                    if (oLink != null)
                        sText = oLink.poFunction.ToString();
                    break;
                case "[%report.date%]": 
                    // Uses the current local time at expansion, in the localizer's date-time
                    // format, so two expansions can differ.
                    sText = DateTime.Now.ToString(Localizer.poFormat.psDateTime);
                    break;
                case "[%device.part.name%]": 
                    if (oDevicePart != null)           
                        sText = oDevicePart.psName;
                    break;
                case "[%device.part.location%]": 
                    if (oDevicePart != null)       
                        sText = oDevicePart.psLogicalLocationText;
                    break;
                case "[%topology.tree%]":
                    sText = msGetTopologyTree();
                    break;
                case "[%diagnostic.view%]":
                    // The only case that uses the attributes stripped from the tag.
                    sText = msGetDiagnosticView(oParams, sPathToFiles);
                    break;

                case "[%device.diagcolumn%]":
                    // A null device or part gives an empty string, since null fails the type
                    // checks in msGetDiagColumn.
                    sText = msGetDiagColumn(oDevice);
                    break;
                case "[%device.part.diagcolumn%]":
                    sText = msGetDiagColumn(oDevicePart);
                    break;
                
                default:
                    return Quabemex.TagPreprocessor.eProcessTagResult.ptUnknown;
                    
            } //switch

            return Quabemex.TagPreprocessor.eProcessTagResult.ptOK;
        } //gePreprocessTag

        //********************************************************************
        private static string msGetTopologyTree()
        {
            TopologyItemList cRoots = Globals.poTopology.poRootItems;
            // The <pre> wrapper keeps the box-drawing prefixes and indentation aligned. The
            // project name is the first line and root items start with no indent.
            string sResult = "<pre>\r\n";
            sResult += Globals.poProject.psName + "\r\n";
            sResult += msParseTree(cRoots, "");
            sResult += "</pre>";
            return sResult;
        }

        //********************************************************************
        private static string msParseTree(TopologyItemList oList, string sLevel)
        {
            string sResult = "";

            char prefix;
            bool bNotLast;
            foreach (TopologyItem item in oList)
            {
                prefix = '└';
                // The last item of a list gets '└' and every other item '├'. An item's position is
                // found with IndexOf.
                bNotLast = oList.IndexOf(item) < oList.Count - 1;
                if (bNotLast) 
                    prefix = '├';

                sResult = sResult + sLevel + prefix + item.psText + "\r\n";
                if ((item.poItems != null) && (item.poItems.Count > 0))
                    sResult += msParseTree(item.poItems, sLevel + ((bNotLast) ? "" + '│' + "  " : "   "));
                             
            }
            return sResult;
        }

        //********************************************************************
        private static string msColorToFile(int iColor, ArrayList oColorList)
        {
            string sResult = null;
            // The colour is found by value, so the file name carries its position in the list.
            // With the list from msGetDiagnosticView, gray at position 0 gives ___qual0.png. A
            // colour not in the list gives null.
            int iIndex = oColorList.IndexOf(iColor);
            if (iIndex > -1)
            {
                sResult = String.Format("<img src=\"___qual{0}.png\" />", iIndex);
            }

            return sResult;
        }

        //********************************************************************
        private static string msDrawDiagUnit(ArrayList oColorList, int iRow, int iCol, string sStyle, bool bEmpty)
        {
            // bEmpty marks cells where the row and column map to the same device; these are
            // written as plain cells without the cell style.
            if (bEmpty)
            {
                return "<td></td>";
            }
            // A missing matrix item still gets a styled but empty cell.
            DiagMatrixItem oItem = DiagnosticData.poDiagMatrix.goGetItem(iRow, iCol);
            if (oItem == null)
            {
                return String.Format("<td style=\"{0}\"></td>", sStyle);
            }

            // Unmeasured items keep gray, which is position 0 of the colour list. Measured items
            // take the colour that the diagnostic options choose for their quality.
            Int32 iStateColor = Color.Gray.ToArgb();
            if ((oItem != null) && oItem.pbMeasured)
            {
                iStateColor = Globals.poOptions.poDiagnosticOptions.giGetStateColor(oItem.pdQuality);
            }

            // A state colour not in the list writes no icon span.
            string sCellImage = msColorToFile(iStateColor, oColorList);

            string sTmpl = String.Format("<td style=\"{0}\">", sStyle);

            //иконка
            if (sCellImage != null)
            {
                sTmpl += String.Format(" <span class=\"_quality\">{0}</span>", sCellImage);
            }

            //занчение качества
            if (Globals.poOptions.poDiagnosticOptions.pbDisplayQuality)
            {
                // The quality and signal lines are each written only when their display option is
                // on.
                sTmpl += String.Format("<br>{0}", oItem.pdQuality);
            }

            //значение напряженности
            if (Globals.poOptions.poDiagnosticOptions.pbDisplaySignal)
            {
                string sValue;
                if (Globals.poOptions.poDiagnosticOptions.peSignalDisplayMode == DiagnosticOptions.SignalDisplayMode.ssDecibel)
                {
                    // Decibel mode shows pdSignalStrenghtMeasured as is; the other mode shows
                    // pdSignalStrenght followed by a percent sign.
                    sValue = oItem.pdSignalStrenghtMeasured.ToString();
                }
                else
                {
                    sValue = oItem.pdSignalStrenght.ToString() + "%";
                }

                sTmpl += String.Format("<br>{0}", sValue);
            }

            sTmpl += "</td>\r\n";

            return sTmpl;
        }

        //********************************************************************
        private static string msCheckCellStyle(string sStyle)
        {
            string sResult = "";
            if (sStyle == null)
            {
                return sResult;
            }

            // Keeps only name:value declarations with exactly one colon, drops background and
            // background-color, and ends each kept declaration with ';'. Example:
            // "color:red;background:blue;width:5" gives "color:red;width:5;".
            string[] s1 = sStyle.Split(new char[] { ';' });
            string[] s2;
            string s3;
            foreach (string s in s1)
            {
                s2 = s.Split(new char[] { ':' });
                if (s2.Length != 2)
                {
                    continue;
                }
                s3 = s2[0].Trim();

                if ((s3 == "background") || (s3 == "background-color"))
                {
                    continue;
                }
                sResult += String.Format("{0};", s);
            }

            return sResult;
        }

        //********************************************************************
        private static string msGenerateDiagnosticView(DiagnosticView oView, 
                                                      ArrayList oColorList, int iFrom, int iTo,
                                                      SortedList oAttributesNamed)
        {
            string sDev = msIconIndexToImgTag(IconManagers.oSmall.iSmallPowerIconIndex, IconManagers.oSmall);
            string sBat = msIconIndexToImgTag(IconManagers.oSmall.iSmallBatteryIconIndex, IconManagers.oSmall);

            // Header templates default to "devicename". In a template, the words number (column
            // headers only), devicename, partname and location are replaced, and "<br><br>"
            // collapses to one break. Example: "devicename<br>partname<br>location" in a dvtDevDev
            // view, where partname is empty, gives "Name<br>Loc".
            string sColumnHeader = Lib.gsObjectToStrDef(oAttributesNamed[csKeyDiagViewColumnHeader], "devicename");
            string sColumnHeaderStyle = Lib.gsObjectToStrDef(oAttributesNamed[csKeyDiagViewColumnHeaderStyle], "");
            string sRowHeader = Lib.gsObjectToStrDef(oAttributesNamed[csKeyDiagViewRowHeader], "devicename");
            string sRowHeaderStyle = Lib.gsObjectToStrDef(oAttributesNamed[csKeyDiagViewRowHeaderStyle], "");
            string sCornerStyle = Lib.gsObjectToStrDef(oAttributesNamed[csKeyDiagViewCornerStyle], "");
            string sCellStyle = Lib.gsObjectToStrDef(oAttributesNamed[csKeyDiagViewCellStyle], "");

            // Only the cell style goes through msCheckCellStyle; the other styles are used as
            // given.
            sCellStyle = msCheckCellStyle(sCellStyle);

            // Opens the header row with an empty corner cell. The caller adds the surrounding
            // <table> and the closing tbody and table tags.
            string sHTML = String.Format("<thead><tr><th style=\"{0}\"></th>", sCornerStyle);
            // iBegin starts at iFrom so that column numbers continue across blocks. With three
            // columns per block, the second block shows 4, 5 and 6, matching the 1-based diag_ref
            // anchors from msGetDiagColumn.
            int iBegin = iFrom; //для проставления ссылки
            int i = 0; 

            // For dvtDevDev, columns and rows are both poDevices and are cast to Device. Otherwise
            // columns come from poActuators and rows from poSensors, and both are cast to
            // DevicePart.
            bool bDevView = oView.peType == DiagnosticViewType.dvtDevDev;

            //делаем шапку
            ArrayList oCells;
            if (bDevView)
            {
                oCells = oView.poDevices;
            }
            else
            {
                oCells = oView.poActuators;
            }
                   
            foreach (Object o in oCells)
            {
                // Columns outside [iFrom, iTo) are skipped but still counted, so i stays the
                // position in the full list.
                if ((i < iFrom) || (i >= iTo))
                {
                    i++;
                    continue; //только нужное подмножество
                }
                int iIconIndex = (bDevView) ? ((Device)o).piIconSmallIndex : ((DevicePart)o).piIconSmallIndex;
                
                string sIconFile1 = msIconIndexToImgTag(iIconIndex, IconManagers.oSmall);

                string sIconFile = sDev;
                
                Device oDevChild = (bDevView) ? (Device)o : ((DevicePart)o).poOwner;                
                if (oDevChild.pePowerSource == PowerType.ptDC)
                    sIconFile = sBat;

                // The link targets the anchor that msGetDiagColumn writes for the same position.
                string sLink = String.Format("<a href=\"#diag_ref{0}\">", iBegin + 1) + (iBegin + 1).ToString() + "</a>";

                string sDevName = (bDevView) ? ((Device)o).psName : ((DevicePart)o).poOwner.psName;
                string sPartName = (bDevView) ? "" : ((DevicePart)o).psName;
                string sLocation = (bDevView) ? ((Device)o).psLocationText : ((DevicePart)o).poOwner.psLocationText;


                if (sColumnHeaderStyle != "")
                {
                    sHTML += String.Format("<th style=\"{0}\">", sColumnHeaderStyle);
                }
                else
                {
                    sHTML += "<th>";
                }

                sHTML = sHTML + sIconFile1 + sColumnHeader. 
                        Replace("number", sLink).
                        Replace("devicename", sDevName).
                        Replace("partname", sPartName).
                        Replace("location", sLocation).
                        Replace("<br><br>", "<br>");

                sHTML += "</th>\r\n";
                
                iBegin++;
                i++;
            } //foreach

            sHTML += "</tr></thead>\r\n<tbody>";

            ArrayList oRows;

            if (bDevView)
                oRows = oView.poDevices;
            else
                oRows = oView.poSensors;


            // Every row appears in every block; only the columns are limited to the block's range.
            foreach (Object o in oRows)
            {
                int iIconIndex = (bDevView) ? ((Device)o).piIconSmallIndex : ((DevicePart)o).piIconSmallIndex;
                
                string sIconFile1 = msIconIndexToImgTag(iIconIndex, IconManagers.oSmall);

                string sIconFile = sDev;

                Device oDevChild = (bDevView) ? (Device)o : ((DevicePart)o).poOwner;
         
                if (oDevChild.pePowerSource == PowerType.ptDC)
                    sIconFile = sBat;

                string sDevName = (bDevView) ? ((Device)o).psName : ((DevicePart)o).poOwner.psName;
                string sPartName = (bDevView) ? "" : ((DevicePart)o).psName;
                string sLocation = (bDevView) ? ((Device)o).psLocationText : ((DevicePart)o).poOwner.psLocationText;


                sHTML += "<tr>";
                sHTML += String.Format("<td style=\"{0}\">", sRowHeaderStyle); 
                sHTML = sHTML + sIconFile1 + sRowHeader.
                        Replace("devicename", sDevName).
                        Replace("partname", sPartName).
                        Replace("location", sLocation).
                        Replace("<br><br>", "<br>");
                sHTML += "</td>\r\n";

                // The counters restart for each row so that the same column window applies.
                iBegin = iFrom;
                i = 0; //внутренний счетчик

                Device oDevP = (bDevView) ? (Device)o : ((DevicePart)o).poOwner;


                foreach (Object co in oCells)
                {
                    if ((i < iFrom) || (i >= iTo))
                    {
                        i++;
                        continue; //только нужное подмножество
                    }
                    // Parts are mapped to their owner device, and each device is looked up in
                    // DiagnosticData.poDiagDevices. Matrix cells therefore exist per device pair,
                    // not per part pair.
                    Device oDevC = (bDevView) ? (Device)co : ((DevicePart)co).poOwner; 

                    int iRow = DiagnosticData.poDiagDevices.giIndexOf(oDevP);
                    int iCol = DiagnosticData.poDiagDevices.giIndexOf(oDevC); 

                    // The same device on row and column gives an empty cell; in a sensor and
                    // actuator view this includes two parts of one device.
                    bool bEmpty = oDevP == oDevC;
                    sHTML += msDrawDiagUnit(oColorList, iRow, iCol, sCellStyle, bEmpty);

                    iBegin++;
                    i++;
                } //for

                sHTML += "</tr>\r\n";

            } //foreach

            return sHTML;
        }

        //********************************************************************
        private static string msGetDiagnosticLegend(ArrayList oColorList)
        {
            DiagnosticOptions oOpts = Globals.poOptions.poDiagnosticOptions;

            // Localized texts with empty defaults. The first quality row gets no range appended.
            string sQ1 = Localizer.gsText(119, 201, "");
            string sQ2 = Localizer.gsText(119, 202, "");
            string sQ3 = Localizer.gsText(119, 203, "");
            string sQ4 = Localizer.gsText(119, 204, "");

            // Ranges come from the matrix limits. With pdLimitMedium 40 and pdLimitGood 70, the
            // rows read "( < 40)", "(40 - 70)" and "( > 70)".
            if (oOpts.pbDisplayNrInLegend)
            {
                sQ2 += String.Format(" ( < {0})", DiagnosticData.poDiagMatrix.pdLimitMedium);
                sQ3 += String.Format(" ({0} - {1})", DiagnosticData.poDiagMatrix.pdLimitMedium, DiagnosticData.poDiagMatrix.pdLimitGood);
                sQ4 += String.Format(" ( > {0})", DiagnosticData.poDiagMatrix.pdLimitGood);
            }

            string sTxt = Localizer.gsText(119, 200, "");

            string sHtml = String.Format("<p>{0}</p>", sTxt);
            sHtml += "<table>\r\n<tbody>";
            // {1} puts the colour image in the first cell and the text in the second. A colour
            // missing from the list formats as an empty cell.
            sHtml = sHtml + String.Format("<tr><td>{1}</td><td>{0}</td></tr>", sQ1, msColorToFile(oOpts.piColor1, oColorList));
            sHtml = sHtml + String.Format("<tr><td>{1}</td><td>{0}</td></tr>", sQ2, msColorToFile(oOpts.piColor2, oColorList));
            sHtml = sHtml + String.Format("<tr><td>{1}</td><td>{0}</td></tr>", sQ3, msColorToFile(oOpts.piColor3, oColorList));
            sHtml = sHtml + String.Format("<tr><td>{1}</td><td>{0}</td></tr>", sQ4, msColorToFile(oOpts.piColor4, oColorList));
            sHtml += "</tbody></table>\r\n";

            return sHtml;
        }

        //********************************************************************
        private static void mAssignAttributes(ArrayList oAttributes, 
                                              SortedList oAttributesNamed, string[] asAttributesNames)
        {
            // For each wanted name, the first entry with exactly one '=' and an exact,
            // case-sensitive name match wins. A space before '=' prevents the match, and later
            // duplicates are ignored. The break, together with the names array holding each name
            // once, keeps SortedList.Add from seeing a key twice.
            for (int i = 0; i < asAttributesNames.Length; i++)
            {
                string sAttr = asAttributesNames[i];

                foreach (string s in oAttributes)
                {
                    string[] s1 = s.Split(new char[] { '=' });
                    if (s1.Length != 2)
                    {
                        continue;
                    }

                    if (s1[0] == sAttr)
                    {
                        oAttributesNamed.Add(sAttr, s1[1]);
                        break;
                    }
                }
            } //for
        }

        //********************************************************************
        //массивв для диаграмм
        private static string msGetDiagnosticView(ArrayList oAttributes, string sPathToFiles)
        {
            ArrayList oColorList = new ArrayList();
            // The five colours are gray at position 0 and the four option colours at positions 1
            // to 4. These positions are the numbers used in the ___qual image names.
            for (int i = 0; i < 5; i++)
            {
                int iColor = 0;
                switch (i)
                {
                    case 1:
                        iColor = Globals.poOptions.poDiagnosticOptions.piColor1;
                        break;
                    case 2:
                        iColor = Globals.poOptions.poDiagnosticOptions.piColor2;
                        break;
                    case 3:
                        iColor = Globals.poOptions.poDiagnosticOptions.piColor3;
                        break;
                    case 4:
                        iColor = Globals.poOptions.poDiagnosticOptions.piColor4;
                        break;
                    default:
                        iColor = Color.Gray.ToArgb();
                        break;
                }
                oColorList.Add(iColor);
            }

            // With no view selected in the detail diagnostic form, the tag expands to an empty
            // string, legend included.
            DiagnosticView oView = MainApp.oMain.pofrmDetailDiagnostic.poSelectedView;

            if (oView == null)
                return "";

           //наборы атрибутов полей для тегов
           string[] sAttributesNames = new string[] { csKeyDiagViewColums,
                                                        csKeyDiagViewColumnHeader,
                                                        csKeyDiagViewColumnHeaderStyle,
                                                        csKeyDiagViewRowHeader,
                                                        csKeyDiagViewRowHeaderStyle,
                                                        csKeyDiagViewCornerStyle,
                                                        csKeyDiagViewCellStyle
                                                       };


            SortedList oAttributesNamed = new SortedList();
            mAssignAttributes(oAttributes, oAttributesNamed, sAttributesNames);


            // giStrToIntDef is given 1000 as the default for a missing "columns" attribute, and
            // values below 1 are also set to 1000. For most views this puts all columns in one
            // table.
            int iColums = Lib.giStrToIntDef((string)oAttributesNamed[csKeyDiagViewColums], 1000);
            if (iColums < 1)
                iColums = 1000;
            string sMatrix = "";
            int iFrom = 0;
            int iTo = iColums;

            // Writes one table per block of iColums columns. Example: 7 columns with columns=3 run
            // for i = 0, 3 and 6, giving blocks 0-3, 3-6 and 6-9, the last holding one column.
            for (int i = 0; 
                ((oView.peType == DiagnosticViewType.dvtDevDev) ? oView.poDevices.Count : oView.poActuators.Count) > i; 
                i+=iColums)
            {
                sMatrix += "<table>\r\n";
                sMatrix += msGenerateDiagnosticView(oView, oColorList, iFrom, iTo, oAttributesNamed);

                iFrom+=iColums;
                iTo+=iColums;

                // Closes the tbody opened inside msGenerateDiagnosticView.
                sMatrix += "</tbody></table>\r\n";
            }


            // One legend is appended after all blocks.
            sMatrix += msGetDiagnosticLegend(oColorList);

            return sMatrix;
        }


        //********************************************************************
        private static string msIconIndexToImgTag(int iIndex, IconManager oMng)
        {
            // A tag is produced only when the registered path lies under the executable path's IMG
            // folder; any other path returns an empty string. The src is that same path with a
            // leading '#'.
            string sFilePath = (string)oMng.poNames[iIndex];
            string s = null;
            string sOffIcon = CInstallationDir.psExePath + "IMG\\";
            if (sFilePath.StartsWith(sOffIcon))
            {
                s = sFilePath.Substring(sOffIcon.Length);
            }

            if (s == null)
            {
                return "";
            }
            else
            {
                return String.Format("<img src=\"#{0}\" />", CInstallationDir.psExePath + "IMG\\" + s);
            }
        }

        //********************************************************************
        private static string msBmpToFile(string sIcon, System.Drawing.Bitmap oBmp, string sFilesPath)
        {
            // sFilesPath is joined to the name by plain concatenation, so it needs a trailing
            // backslash. An existing file is not overwritten.
            if (!System.IO.File.Exists(sFilesPath + sIcon))
                oBmp.Save(sFilesPath + sIcon, System.Drawing.Imaging.ImageFormat.Png);

            if (sFilesPath.EndsWith("\\"))
                sFilesPath = sFilesPath.Substring(0, sFilesPath.Length - 1);

            //PROJEKТ_files/icon123.png

            string sDir = System.IO.Path.GetFileName(sFilesPath);
            
            // The src is the folder's own name plus the file name. Example: "C:\Out\Proj_files\"
            // with "a.png" gives "Proj_files/a.png".
            return String.Format("<img src=\"{0}\" />", System.IO.Path.Combine(sDir + "/", sIcon));

        }


        //********************************************************************
        private static string msIconIndexToNewFileImgTag(int iIndex, IconManager oMng, string sFilesPath)
        {
            string sFilePath = (string)oMng.poNames[iIndex];
            // Only the extension changes to .png. Names that do not start with '_' are not written
            // out and go to msIconIndexToImgTag instead.
            sFilePath = System.IO.Path.ChangeExtension(sFilePath, ".png");
            if (!sFilePath.StartsWith("_")) //нет зума - не добавляем
              return msIconIndexToImgTag(iIndex, oMng);


            // The registered name is appended to sFilesPath directly, so it is used as a file name
            // inside that folder. The image at iIndex is saved only if no such file exists yet.
            if (!System.IO.File.Exists(sFilesPath + sFilePath))
            {
                System.Drawing.Image oImg = oMng[iIndex];
                oImg.Save(sFilesPath + sFilePath, System.Drawing.Imaging.ImageFormat.Png);
            }

            // The trailing backslash is trimmed so GetFileName returns the folder name, for
            // example "Proj_files" from "C:\Out\Proj_files\".
            if (sFilesPath.EndsWith("\\"))
                sFilesPath = sFilesPath.Substring(0, sFilesPath.Length - 1);

            string sDir = System.IO.Path.GetFileName(sFilesPath);

            return String.Format("<img src=\"{0}\" />", System.IO.Path.Combine(sDir + "/", sFilePath));

        }

        //********************************************************************
        private static string msGetDiagColumn(Object oObject)
        {
            // Writes an anchor only for an object in the selected view's column list: a Device in
            // poDevices for dvtDevDev, otherwise a DevicePart in poActuators.
            DiagnosticView oView = MainApp.oMain.pofrmDetailDiagnostic.poSelectedView;

            string sText = "";

            if (oView == null)
                return sText;

            int iIndex = -1;

            if (oView.peType == DiagnosticViewType.dvtDevDev)
            {
                if (oObject is Device)
                    iIndex = oView.poDevices.IndexOf(oObject);
                else
                    return sText;

            }
            else
            {
                if (oObject is DevicePart)
                    iIndex = oView.poActuators.IndexOf(oObject);
                else
                    return sText;
            }


            // Numbers are 1-based to match the header links. Example: the third actuator gets <a
            // name="diag_ref3">3</a>.
            if (iIndex > -1)
                return String.Format("<a name=\"diag_ref{0}\">{1}</a>", iIndex + 1, iIndex + 1);

            return sText;
           
        }


    } //TAGS
}
