/*
 * Defines language IDs as public string constants, each a key for a piece of text. The keys are
 * grouped by prefix: lngAct_ for actions, lngDevType_ for numbered device types, lngMode_ for
 * modes, a single lngHandler key, and lngMsg_ for messages. The class has no fields, methods or
 * state, and nothing in it looks keys up, so callers only read the constants and pass the values
 * on. Because the members are const, the compiler copies each value into every assembly that uses
 * it. A changed value therefore reaches other assemblies only after they are rebuilt.
 */
namespace Devices
{
    /// <summary>
    /// Language ID´s
    /// </summary>
    public class CLngId
    {
        #region Constants

        /// <summary>
        /// Action keys, kept in alphabetical order. As with almost every constant here, the value
        /// is the constant's name without the leading cs. For example, csLngAct_Connect holds
        /// "lngAct_Connect".
        /// </summary>
        public const string csLngAct_Connect = "lngAct_Connect";
        public const string csLngAct_Disconnect = "lngAct_Disconnect";
        public const string csLngAct_Program = "lngAct_Program";
        public const string csLngAct_Rediscovery = "lngAct_Rediscovery";
        public const string csLngAct_Remove = "lngAct_Remove";
        public const string csLngAct_Reset = "lngAct_Reset";
        /// <summary>
        /// ResetLock and ResetUnlock have their own keys, separate from the plain Reset key above,
        /// so each of the three texts can differ.
        /// </summary>
        public const string csLngAct_ResetLock = "lngAct_ResetLock";
        public const string csLngAct_ResetUnlock = "lngAct_ResetUnlock";
        public const string csLngAct_Scan = "lngAct_Scan";
        /// <summary>
        /// There are six device type keys, numbered 0 to 5 in both name and value. A key made from
        /// any other number has no matching constant in this class.
        /// </summary>
        public const string csLngDevType_0 = "lngDevType_0";
        public const string csLngDevType_1 = "lngDevType_1";
        public const string csLngDevType_2 = "lngDevType_2";
        public const string csLngDevType_3 = "lngDevType_3";
        public const string csLngDevType_4 = "lngDevType_4";
        public const string csLngDevType_5 = "lngDevType_5";
        /// <summary>
        /// This is the only key whose value has no underscore and no category after lng.
        /// </summary>
        public const string csLngHandler = "lngHandler";
        /// <summary>
        /// The two mode keys differ only in the word after lngMode_.
        /// </summary>
        public const string csLngMode_Device = "lngMode_Device";
        public const string csLngMode_Diagnose = "lngMode_Diagnose";
        /// <summary>
        /// The lngMsg_ keys start here. They are mostly, but not strictly, alphabetical; for
        /// example, QueryConnect comes before connected. Search the whole class before adding a
        /// key, so the same value does not end up on two constants.
        /// </summary>
        public const string csLngMsg_AutoLockDevice = "lngMsg_AutoLockDevice";
        public const string csLngMsg_QueryConnect = "lngMsg_QueryConnect";
        /// <summary>
        /// The value uses a lowercase "connected". C# string equality is case-sensitive by default,
        /// so "lngMsg_connected" and "lngMsg_Connected" would count as different keys.
        /// </summary>
        public const string csLngMsg_connected = "lngMsg_connected";
        /// <summary>
        /// Connecting is a different key from connected just above: the spelling and the case of
        /// the first letter both differ.
        /// </summary>
        public const string csLngMsg_Connecting = "lngMsg_Connecting";
        public const string csLngMsg_CreateParamLog = "lngMsg_CreateParamLog";
        public const string csLngMsg_DefaultDiagColors = "lngMsg_DefaultDiagColors";
        public const string csLngMsg_DeviceCantBeDeleted = "lngMsg_DeviceCantBeDeleted";
        public const string csLngMsg_DeviceDeleteLast = "lngMsg_DeviceDeleteLast";
        public const string csLngMsg_DeviceDoesntSupportSecurity = "lngMsg_DeviceDoesntSupportSecurity";
        /// <summary>
        /// Each key with the Close suffix is paired with a key of the same stem. The
        /// QueryDisconnect pair further down follows the same pattern.
        /// </summary>
        public const string csLngMsg_DeviceChangedReallyDisconnect = "lngMsg_DeviceChangedReallyDisconnect";
        public const string csLngMsg_DeviceChangedReallyDisconnectClose = "lngMsg_DeviceChangedReallyDisconnectClose";
        /// <summary>
        /// DeviceLock and DeviceUnlock are separate keys, distinct from the lngAct_ ResetLock and
        /// ResetUnlock values.
        /// </summary>
        public const string csLngMsg_DeviceLock = "lngMsg_DeviceLock";
        public const string csLngMsg_DeviceUnlock = "lngMsg_DeviceUnlock";
        /// <summary>
        /// Diag_ subgroup. Its key names carry markers such as btn, pop, Tab, Level and Routing
        /// after Diag_, and the value keeps each marker exactly.
        /// </summary>
        public const string csLngMsg_Diag_btnDelete = "lngMsg_Diag_btnDelete";
        public const string csLngMsg_Diag_btnDiagnose = "lngMsg_Diag_btnDiagnose";
        public const string csLngMsg_Diag_btnOpen = "lngMsg_Diag_btnOpen";
        public const string csLngMsg_Diag_btnSnapshot = "lngMsg_Diag_btnSnapshot";
        public const string csLngMsg_Diag_Comment = "lngMsg_Diag_Comment";
        /// <summary>
        /// Connected, ConnectedNo and ConnectedYes are three separate keys with a shared stem.
        /// </summary>
        public const string csLngMsg_Diag_Connected = "lngMsg_Diag_Connected";
        public const string csLngMsg_Diag_ConnectedNo = "lngMsg_Diag_ConnectedNo";
        public const string csLngMsg_Diag_ConnectedYes = "lngMsg_Diag_ConnectedYes";
        public const string csLngMsg_Diag_CreateSnapshot = "lngMsg_Diag_CreateSnapshot";
        public const string csLngMsg_Diag_DestinationDevice = "lngMsg_Diag_DestinationDevice";
        public const string csLngMsg_Diag_DetailInfo = "lngMsg_Diag_DetailInfo";
        public const string csLngMsg_Diag_DiagnosticDiagram = "lngMsg_Diag_DiagnosticDiagram";
        public const string csLngMsg_Diag_EditorCaption = "lngMsg_Diag_EditorCaption";
        public const string csLngMsg_Diag_LevelExplanation = "lngMsg_Diag_LevelExplanation";
        /// <summary>
        /// LevelText keys are numbered 1 to 4. The RoutingLevel keys below use the same numbers.
        /// </summary>
        public const string csLngMsg_Diag_LevelText1 = "lngMsg_Diag_LevelText1";
        public const string csLngMsg_Diag_LevelText2 = "lngMsg_Diag_LevelText2";
        public const string csLngMsg_Diag_LevelText3 = "lngMsg_Diag_LevelText3";
        public const string csLngMsg_Diag_LevelText4 = "lngMsg_Diag_LevelText4";
        /// <summary>
        /// RoutingLevel1 to RoutingLevel4 are followed by RoutingEmpty and RoutingError, which
        /// carry no number.
        /// </summary>
        public const string csLngMsg_Diag_RoutingLevel1 = "lngMsg_Diag_RoutingLevel1";
        public const string csLngMsg_Diag_RoutingLevel2 = "lngMsg_Diag_RoutingLevel2";
        public const string csLngMsg_Diag_RoutingLevel3 = "lngMsg_Diag_RoutingLevel3";
        public const string csLngMsg_Diag_RoutingLevel4 = "lngMsg_Diag_RoutingLevel4";
        public const string csLngMsg_Diag_RoutingEmpty = "lngMsg_Diag_RoutingEmpty";
        /// <summary>
        /// Unlike the other constants, this value does not repeat the name. The key text is
        /// "lngMsg_Diag_RoutingLevelProblem", so a text search for Diag_RoutingError finds only
        /// this declaration and never the key itself. The value still differs from the four
        /// numbered RoutingLevel keys.
        /// </summary>
        public const string csLngMsg_Diag_RoutingError = "lngMsg_Diag_RoutingLevelProblem";
        public const string csLngMsg_Diag_NotMeasured = "lngMsg_Diag_NotMeasured";
        public const string csLngMsg_Diag_NoUnitSelected = "lngMsg_Diag_NoUnitSelected";
        /// <summary>
        /// The pop keys are not sorted: popMeasureSelectedCell comes before popMeasureMissing.
        /// </summary>
        public const string csLngMsg_Diag_popMeasureAllLinks = "lngMsg_Diag_popMeasureAllLinks";
        public const string csLngMsg_Diag_popMeasureSelectedCell = "lngMsg_Diag_popMeasureSelectedCell";
        public const string csLngMsg_Diag_popMeasureMissing = "lngMsg_Diag_popMeasureMissing";
        public const string csLngMsg_Diag_popMeasureSelectedRow = "lngMsg_Diag_popMeasureSelectedRow";
        public const string csLngMsg_Diag_popDeviceInfo = "lngMsg_Diag_popDeviceInfo";
        public const string csLngMsg_Diag_popShowGraph = "lngMsg_Diag_popShowGraph";
        /// <summary>
        /// SelectSnap, SnapshotName, StoredSnaps and CreateSnapshot all share the Snap stem in
        /// different forms, and each has its own key.
        /// </summary>
        public const string csLngMsg_Diag_SelectSnap = "lngMsg_Diag_SelectSnap";
        public const string csLngMsg_Diag_SnapshotName = "lngMsg_Diag_SnapshotName";
        public const string csLngMsg_Diag_SourceDevice = "lngMsg_Diag_SourceDevice";
        public const string csLngMsg_Diag_State = "lngMsg_Diag_State";
        public const string csLngMsg_Diag_StoredSnaps = "lngMsg_Diag_StoredSnaps";
        /// <summary>
        /// TabGraph and TabPaths end the Diag_ subgroup.
        /// </summary>
        public const string csLngMsg_Diag_TabGraph = "lngMsg_Diag_TabGraph";
        public const string csLngMsg_Diag_TabPaths = "lngMsg_Diag_TabPaths";
        /// <summary>
        /// The value repeats the constant name letter for letter, spelling included. Other code
        /// receives the value, not the name, so renaming the constant leaves the key as it is,
        /// while editing the value makes a different key. The same holds for the Display keys
        /// below.
        /// </summary>
        public const string csLngMsg_DiagramNoColums = "lngMsg_DiagramNoColums";
        /// <summary>
        /// These two keys share a stem and differ only by the Close suffix, like the DeviceChanged
        /// pair above.
        /// </summary>
        public const string csLngMsg_QueryDisconnect = "lngMsg_QueryDisconnect";
        public const string csLngMsg_QueryDisconnectClose = "lngMsg_QueryDisconnectClose";
        public const string csLngMsg_Disconnecting = "lngMsg_Disconnecting";
        /// <summary>
        /// Four Display keys: Quality, Range, SignalStrenght and XAsisLegendDown, each value
        /// spelled exactly as its name.
        /// </summary>
        public const string csLngMsg_DisplayQuality = "lngMsg_DisplayQuality";
        public const string csLngMsg_DisplayRange = "lngMsg_DisplayRange";
        public const string csLngMsg_DisplaySignalStrenght = "lngMsg_DisplaySignalStrenght";
        public const string csLngMsg_DisplayXAsisLegendDown = "lngMsg_DisplayXAsisLegendDown";
        /// <summary>
        /// The StatusConnected and StatusDisconnected values are distinct from "lngMsg_connected"
        /// and from "lngMsg_Diag_Connected".
        /// </summary>
        public const string csLngMsg_StatusConnected = "lngMsg_StatusConnected";
        public const string csLngMsg_StatusDisconnected = "lngMsg_StatusDisconnected";
        /// <summary>
        /// The value is an ordinary key text, not an empty string.
        /// </summary>
        public const string csLngMsg_Empty = "lngMsg_Empty";
        public const string csLngMsg_FoundDevices = "lngMsg_FoundDevices";
        /// <summary>
        /// The two Group keys both appear before the H-prefixed block in the alphabetical order.
        /// </summary>
        public const string csLngMsg_GroupDiagramAppearance = "lngMsg_GroupDiagramAppearance";
        public const string csLngMsg_GroupRangesColors = "lngMsg_GroupRangesColors";
        /// <summary>
        /// H-prefixed keys start here. They are grouped by stem, and most stems have Init, Done and
        /// Failed variants. Some stems add Detected, WakeUp, Incomplete or other suffixes. Within
        /// each stem the suffixes are in alphabetical order.
        /// </summary>
        public const string csLngMsg_HAddDeviceDetected = "lngMsg_HAddDeviceDetected";
        public const string csLngMsg_HAddDeviceDone = "lngMsg_HAddDeviceDone";
        public const string csLngMsg_HAddDeviceFailed = "lngMsg_HAddDeviceFailed";
        public const string csLngMsg_HAddDeviceIncomplete = "lngMsg_HAddDeviceIncomplete";
        public const string csLngMsg_HAddDeviceInit = "lngMsg_HAddDeviceInit";
        /// <summary>
        /// The ControllerAddress, ControllerCheck and ControllerInfo stems each have a Done, Failed
        /// and Init key.
        /// </summary>
        public const string csLngMsg_HControllerAddressDone = "lngMsg_HControllerAddressDone";
        public const string csLngMsg_HControllerAddressFailed = "lngMsg_HControllerAddressFailed";
        public const string csLngMsg_HControllerAddressInit = "lngMsg_HControllerAddressInit";
        public const string csLngMsg_HControllerCheckDone = "lngMsg_HControllerCheckDone";
        public const string csLngMsg_HControllerCheckFailed = "lngMsg_HControllerCheckFailed";
        public const string csLngMsg_HControllerCheckInit = "lngMsg_HControllerCheckInit";
        public const string csLngMsg_HControllerInfoDone = "lngMsg_HControllerInfoDone";
        public const string csLngMsg_HControllerInfoFailed = "lngMsg_HControllerInfoFailed";
        public const string csLngMsg_HControllerInfoInit = "lngMsg_HControllerInfoInit";
        /// <summary>
        /// ControllerInfo has more variants than Init, Done and Failed: IsPrimary and IsNotPrimary,
        /// DongleNo and DongleYes, Unwanted with Confirm1 and Confirm2, and WrongDongle.
        /// </summary>
        public const string csLngMsg_HControllerInfoIsNotPrimary = "lngMsg_HControllerInfoIsNotPrimary";
        public const string csLngMsg_HControllerInfoIsPrimary = "lngMsg_HControllerInfoIsPrimary";
        public const string csLngMsg_HControllerInfoBriritorDongleNo = "lngMsg_HControllerInfoBriritorDongleNo";
        public const string csLngMsg_HControllerInfoBriritorDongleYes = "lngMsg_HControllerInfoBriritorDongleYes";
        public const string csLngMsg_HControllerInfoUnwanted = "lngMsg_HControllerInfoUnwanted";
        public const string csLngMsg_HControllerInfoUnwantedConfirm1 = "lngMsg_HControllerInfoUnwantedConfirm1";
        public const string csLngMsg_HControllerInfoUnwantedConfirm2 = "lngMsg_HControllerInfoUnwantedConfirm2";
        public const string csLngMsg_HControllerInfoWrongDongle = "lngMsg_HControllerInfoWrongDongle";
        /// <summary>
        /// DeviceUnknown stands alone, with no Init, Done or Failed partners.
        /// </summary>
        public const string csLngMsg_HDeviceUnknown = "lngMsg_HDeviceUnknown";
        /// <summary>
        /// The Factory and IdentifyDevice stems follow the Done, Failed, Init triple.
        /// IdentifyNodeDetected is a separate stem with only a Detected key.
        /// </summary>
        public const string csLngMsg_HFactoryDone = "lngMsg_HFactoryDone";
        public const string csLngMsg_HFactoryFailed = "lngMsg_HFactoryFailed";
        public const string csLngMsg_HFactoryInit = "lngMsg_HFactoryInit";
        public const string csLngMsg_HIdentifyDeviceDone = "lngMsg_HIdentifyDeviceDone";
        public const string csLngMsg_HIdentifyDeviceFailed = "lngMsg_HIdentifyDeviceFailed";
        public const string csLngMsg_HIdentifyDeviceInit = "lngMsg_HIdentifyDeviceInit";
        public const string csLngMsg_HIdentifyNodeDetected = "lngMsg_HIdentifyNodeDetected";
        /// <summary>
        /// The Measure stem adds Detected and WakeUp to the usual triple, which makes five keys.
        /// </summary>
        public const string csLngMsg_HMeasureDetected = "lngMsg_HMeasureDetected";
        public const string csLngMsg_HMeasureDone = "lngMsg_HMeasureDone";
        public const string csLngMsg_HMeasureFailed = "lngMsg_HMeasureFailed";
        public const string csLngMsg_HMeasureInit = "lngMsg_HMeasureInit";
        public const string csLngMsg_HMeasureWakeUp = "lngMsg_HMeasureWakeUp";
        /// <summary>
        /// Net keys use action words such as Connecting, Created, Reading and Failed instead of the
        /// triple. Only the NetLibrary and NetProblem sub-stems have paired keys.
        /// </summary>
        public const string csLngMsg_HNetConnecting = "lngMsg_HNetConnecting";
        public const string csLngMsg_HNetCreated = "lngMsg_HNetCreated";
        public const string csLngMsg_HNetDisconnecting = "lngMsg_HNetDisconnecting";
        public const string csLngMsg_HNetFailed = "lngMsg_HNetFailed";
        public const string csLngMsg_HNetLibraryDetecting = "lngMsg_HNetLibraryDetecting";
        public const string csLngMsg_HNetLibraryFailed = "lngMsg_HNetLibraryFailed";
        public const string csLngMsg_HNetLibraryFound = "lngMsg_HNetLibraryFound";
        public const string csLngMsg_HNetProblemDone = "lngMsg_HNetProblemDone";
        public const string csLngMsg_HNetProblemInit = "lngMsg_HNetProblemInit";
        public const string csLngMsg_HNetReading = "lngMsg_HNetReading";
        /// <summary>
        /// NetworkCompare has only Done and Init keys, with no Failed key.
        /// </summary>
        public const string csLngMsg_HNetworkCompareDone = "lngMsg_HNetworkCompareDone";
        public const string csLngMsg_HNetworkCompareInit = "lngMsg_HNetworkCompareInit";
        /// <summary>
        /// NoPrimaryController is a single key with no Init, Done or Failed variants.
        /// </summary>
        public const string csLngMsg_HNoPrimaryController = "lngMsg_HNoPrimaryController";
        /// <summary>
        /// PrimaryBack and PrimaryShift each have four keys: Detected, Done, Failed and Init.
        /// </summary>
        public const string csLngMsg_HPrimaryBackDetected = "lngMsg_HPrimaryBackDetected";
        public const string csLngMsg_HPrimaryBackDone = "lngMsg_HPrimaryBackDone";
        public const string csLngMsg_HPrimaryBackFailed = "lngMsg_HPrimaryBackFailed";
        public const string csLngMsg_HPrimaryBackInit = "lngMsg_HPrimaryBackInit";
        public const string csLngMsg_HPrimaryShiftDetected = "lngMsg_HPrimaryShiftDetected";
        public const string csLngMsg_HPrimaryShiftDone = "lngMsg_HPrimaryShiftDone";
        public const string csLngMsg_HPrimaryShiftFailed = "lngMsg_HPrimaryShiftFailed";
        public const string csLngMsg_HPrimaryShiftInit = "lngMsg_HPrimaryShiftInit";
        /// <summary>
        /// ReadRoutingTable has exactly the Done, Failed and Init triple.
        /// </summary>
        public const string csLngMsg_HReadRoutingTableDone = "lngMsg_HReadRoutingTableDone";
        public const string csLngMsg_HReadRoutingTableFailed = "lngMsg_HReadRoutingTableFailed";
        public const string csLngMsg_HReadRoutingTableInit = "lngMsg_HReadRoutingTableInit";
        /// <summary>
        /// Rediscovery adds Question and Range to the Detected, Done, Failed and Init keys. Its
        /// values are separate from the plain "lngMsg_Rediscovery" key and from
        /// "lngAct_Rediscovery".
        /// </summary>
        public const string csLngMsg_HRediscoveryDetected = "lngMsg_HRediscoveryDetected";
        public const string csLngMsg_HRediscoveryDone = "lngMsg_HRediscoveryDone";
        public const string csLngMsg_HRediscoveryFailed = "lngMsg_HRediscoveryFailed";
        public const string csLngMsg_HRediscoveryInit = "lngMsg_HRediscoveryInit";
        public const string csLngMsg_HRediscoveryQuestion = "lngMsg_HRediscoveryQuestion";
        public const string csLngMsg_HRediscoveryRange = "lngMsg_HRediscoveryRange";
        /// <summary>
        /// RemoveDevice has four keys; Detected sorts first.
        /// </summary>
        public const string csLngMsg_HRemoveDeviceDetected = "lngMsg_HRemoveDeviceDetected";
        public const string csLngMsg_HRemoveDeviceDone = "lngMsg_HRemoveDeviceDone";
        public const string csLngMsg_HRemoveDeviceFailed = "lngMsg_HRemoveDeviceFailed";
        public const string csLngMsg_HRemoveDeviceInit = "lngMsg_HRemoveDeviceInit";
        /// <summary>
        /// RxCtrlInfo has an Init, Done and Failed triple plus WakeUp. RxCtrlShift has the four
        /// keys plus Invalid.
        /// </summary>
        public const string csLngMsg_HRxCtrlInfoDone = "lngMsg_HRxCtrlInfoDone";
        public const string csLngMsg_HRxCtrlInfoFailed = "lngMsg_HRxCtrlInfoFailed";
        public const string csLngMsg_HRxCtrlInfoInit = "lngMsg_HRxCtrlInfoInit";
        public const string csLngMsg_HRxCtrlInfoWakeUp = "lngMsg_HRxCtrlInfoWakeUp";
        public const string csLngMsg_HRxCtrlShiftDetected = "lngMsg_HRxCtrlShiftDetected";
        public const string csLngMsg_HRxCtrlShiftDone = "lngMsg_HRxCtrlShiftDone";
        public const string csLngMsg_HRxCtrlShiftFailed = "lngMsg_HRxCtrlShiftFailed";
        public const string csLngMsg_HRxCtrlShiftInit = "lngMsg_HRxCtrlShiftInit";
        public const string csLngMsg_HRxCtrlShiftInvalid = "lngMsg_HRxCtrlShiftInvalid";
        /// <summary>
        /// SecureDevice has four keys, in the same Detected, Done, Failed, Init pattern as
        /// RemoveDevice.
        /// </summary>
        public const string csLngMsg_HSecureDeviceDetected = "lngMsg_HSecureDeviceDetected";
        public const string csLngMsg_HSecureDeviceDone = "lngMsg_HSecureDeviceDone";
        public const string csLngMsg_HSecureDeviceFailed = "lngMsg_HSecureDeviceFailed";
        public const string csLngMsg_HSecureDeviceInit = "lngMsg_HSecureDeviceInit";
        /// <summary>
        /// Update has seven keys. FailedCentral and WakeUpCentral each sit right after the key they
        /// extend.
        /// </summary>
        public const string csLngMsg_HUpdateDetected = "lngMsg_HUpdateDetected";
        public const string csLngMsg_HUpdateDone = "lngMsg_HUpdateDone";
        public const string csLngMsg_HUpdateFailed = "lngMsg_HUpdateFailed";
        public const string csLngMsg_HUpdateFailedCentral = "lngMsg_HUpdateFailedCentral";
        public const string csLngMsg_HUpdateInit = "lngMsg_HUpdateInit";
        public const string csLngMsg_HUpdateWakeUp = "lngMsg_HUpdateWakeUp";
        public const string csLngMsg_HUpdateWakeUpCentral = "lngMsg_HUpdateWakeUpCentral";
        /// <summary>
        /// WakeUp ends the H block with its Done, Failed and Init keys. WrongDeviceSelected is a
        /// single key.
        /// </summary>
        public const string csLngMsg_HWakeUpDone = "lngMsg_HWakeUpDone";
        public const string csLngMsg_HWakeUpFailed = "lngMsg_HWakeUpFailed";
        public const string csLngMsg_HWakeUpInit = "lngMsg_HWakeUpInit";
        public const string csLngMsg_HWrongDeviceSelected = "lngMsg_HWrongDeviceSelected";
        /// <summary>
        /// Measure_RoutingTable and MeasureRoutingTable, a few lines below, are two different keys.
        /// Their values differ only by the underscore, so check which one is meant before using it.
        /// </summary>
        public const string csLngMsg_Measure_Measurement = "lngMsg_Measure_Measurement";
        public const string csLngMsg_Measure_MeasurementPaths = "lngMsg_Measure_MeasurementPaths";
        public const string csLngMsg_Measure_Progress = "lngMsg_Measure_Progress";
        public const string csLngMsg_Measure_RoutingTable = "lngMsg_Measure_RoutingTable";
        public const string csLngMsg_MeasureRoutingTable = "lngMsg_MeasureRoutingTable";
        /// <summary>
        /// These values keep the doubled "Msg" that appears in the names, as in
        /// "lngMsg_MsgDeviceProgramNotAllowed".
        /// </summary>
        public const string csLngMsg_MsgDeviceProgramNotAllowed = "lngMsg_MsgDeviceProgramNotAllowed";
        public const string csLngMsg_MsgDeviceScanNotAllowed = "lngMsg_MsgDeviceScanNotAllowed";
        public const string csLngMsg_MsgProjectOverwriteDiffNetID = "lngMsg_MsgProjectOverwriteDiffNetID";
        public const string csLngMsg_NewProjectConnect = "lngMsg_NewProjectConnect";
        public const string csLngMsg_NoDeviceSelected = "lngMsg_NoDeviceSelected";
        /// <summary>
        /// PercentEstimation and TimeEstimation, further down, are separate keys; ProgressInfo and
        /// the Scan and Measure progress keys are distinct from both.
        /// </summary>
        public const string csLngMsg_PercentEstimation = "lngMsg_PercentEstimation";
        /// <summary>
        /// Program and Rediscovery under lngMsg_ are separate keys from the lngAct_ values with the
        /// same word.
        /// </summary>
        public const string csLngMsg_Program = "lngMsg_Program";
        public const string csLngMsg_ProgressInfo = "lngMsg_ProgressInfo";
        public const string csLngMsg_Rediscovery = "lngMsg_Rediscovery";
        /// <summary>
        /// The three RepeatDisconnect keys differ only in their last word: Battery, Group and Time.
        /// </summary>
        public const string csLngMsg_RepeatDisconnectBattery = "lngMsg_RepeatDisconnectBattery";
        public const string csLngMsg_RepeatDisconnectGroup = "lngMsg_RepeatDisconnectGroup";
        public const string csLngMsg_RepeatDisconnectTime = "lngMsg_RepeatDisconnectTime";
        public const string csLngMsg_RoutingTableOutOfDate = "lngMsg_RoutingTableOutOfDate";
        /// <summary>
        /// The Scan keys share no common prefix: ScanFormCaption, ScanningAborted and ScanProgress.
        /// </summary>
        public const string csLngMsg_ScanFormCaption = "lngMsg_ScanFormCaption";
        public const string csLngMsg_ScanningAborted = "lngMsg_ScanningAborted";
        public const string csLngMsg_ScanProgress = "lngMsg_ScanProgress";
        /// <summary>
        /// TabDiagnostic and TabRF are separate from the Diag_ Tab keys, which carry the Diag_
        /// segment in their values.
        /// </summary>
        public const string csLngMsg_TabDiagnostic = "lngMsg_TabDiagnostic";
        public const string csLngMsg_TabRF = "lngMsg_TabRF";
        public const string csLngMsg_TimeEstimation = "lngMsg_TimeEstimation";
        public const string csLngMsg_UserInteractivity = "lngMsg_UserInteractivity";
        /// <summary>
        /// The View_ subgroup starts here. It holds near-duplicate names that are still distinct
        /// keys, such as ProgOrder and ProgramOrder, and FunChannel and Channels.
        /// </summary>
        public const string csLngMsg_View_Address = "lngMsg_View_Address";
        public const string csLngMsg_View_BuildingShow = "lngMsg_View_BuildingShow";
        public const string csLngMsg_View_CaptureOrder = "lngMsg_View_CaptureOrder";
        public const string csLngMsg_View_DelModule = "lngMsg_View_DelModule";
        public const string csLngMsg_View_Details = "lngMsg_View_Details";
        public const string csLngMsg_View_DeviceReset = "lngMsg_View_DeviceReset";
        public const string csLngMsg_View_Devices = "lngMsg_View_Devices";
        public const string csLngMsg_View_DevOverview = "lngMsg_View_DevOverview";
        public const string csLngMsg_View_FunChannel = "lngMsg_View_FunChannel";
        public const string csLngMsg_View_Channels = "lngMsg_View_Channels";
        /// <summary>
        /// The Ignore keys come in several forms: Ignore, RestoreIgnore, RestoreIgnoreMsg,
        /// IgnoreLinked, IgnoreMsg and IgnoreExist. None of them shares a value with another, and
        /// they are not in alphabetical order.
        /// </summary>
        public const string csLngMsg_View_Ignore = "lngMsg_View_Ignore";
        public const string csLngMsg_View_RestoreIgnore = "lngMsg_View_RestoreIgnore";
        public const string csLngMsg_View_RestoreIgnoreMsg = "lngMsg_View_RestoreIgnoreMsg";
        public const string csLngMsg_View_IgnoreLinked = "lngMsg_View_IgnoreLinked";
        public const string csLngMsg_View_IgnoreMsg = "lngMsg_View_IgnoreMsg";
        public const string csLngMsg_View_IgnoreExist = "lngMsg_View_IgnoreExist";
        public const string csLngMsg_View_InstallLoc = "lngMsg_View_InstallLoc";
        public const string csLngMsg_View_Name = "lngMsg_View_Name";
        public const string csLngMsg_View_PartsOverview = "lngMsg_View_PartsOverview";
        public const string csLngMsg_View_Power = "lngMsg_View_Power";
        public const string csLngMsg_View_PrgSelection = "lngMsg_View_PrgSelection";
        /// <summary>
        /// ProgOrder and ProgramOrder are two separate keys. A lookup by one text never matches the
        /// other.
        /// </summary>
        public const string csLngMsg_View_ProgOrder = "lngMsg_View_ProgOrder";
        public const string csLngMsg_View_ProgramOrder = "lngMsg_View_ProgramOrder";
        public const string csLngMsg_View_ReProgram = "lngMsg_View_ReProgram";
        public const string csLngMsg_View_RoutingTable = "lngMsg_View_RoutingTable";
        public const string csLngMsg_View_Symbols = "lngMsg_View_Symbols";
        public const string csLngMsg_View_Type = "lngMsg_View_Type";
        public const string csLngMsg_View_UpdRoutingSel = "lngMsg_View_UpdRoutingSel";
        /// <summary>
        /// View_View differs from the ViewView key declared lower down only by the underscore in
        /// its value.
        /// </summary>
        public const string csLngMsg_View_View = "lngMsg_View_View";
        /// <summary>
        /// WasteBasket ends the mostly alphabetical block. The groups below are separated by blank
        /// lines and are not sorted into it.
        /// </summary>
        public const string csLngMsg_WasteBasket = "lngMsg_WasteBasket";

        /// <summary>
        /// Diagnostic keys that are not sorted into the block above. Their values start with
        /// "lngMsg_Diagnostic" instead of "lngMsg_Diag_".
        /// </summary>
        public const string csLngMsg_DiagnosticMeasureVisible = "lngMsg_DiagnosticMeasureVisible";
        public const string csLngMsg_DiagnosticNotSupportDiagnostic = "lngMsg_DiagnosticNotSupportDiagnostic";
        public const string csLngMsg_DiagnosticMeasureRest = "lngMsg_DiagnosticMeasureRest";
        public const string csLngMsg_DiagnosticMeasureSelected = "lngMsg_DiagnosticMeasureSelected";

        /// <summary>
        /// The Recreate keys go beyond the Init, Done and Failed pattern: they add Connect,
        /// Version, Default, IsPrimary, Detected, Incomplete, Complete and Damaged.
        /// </summary>
        public const string csLngMsg_RecreateConnect = "lngMsg_RecreateConnect";
        public const string csLngMsg_RecreateVersion = "lngMsg_RecreateVersion";
        public const string csLngMsg_RecreateDefault = "lngMsg_RecreateDefault";
        public const string csLngMsg_RecreateIsPrimary = "lngMsg_RecreateIsPrimary";
        public const string csLngMsg_RecreateInit = "lngMsg_RecreateInit";
        public const string csLngMsg_RecreateDone = "lngMsg_RecreateDone";
        public const string csLngMsg_RecreateFailed = "lngMsg_RecreateFailed";
        public const string csLngMsg_RecreateDetected = "lngMsg_RecreateDetected";
        /// <summary>
        /// Incomplete and Complete are different keys, even though one value contains the other.
        /// </summary>
        public const string csLngMsg_RecreateIncomplete = "lngMsg_RecreateIncomplete";
        public const string csLngMsg_RecreateComplete = "lngMsg_RecreateComplete";
        public const string csLngMsg_RecreateDamaged = "lngMsg_RecreateDamaged";

        /// <summary>
        /// The five ChangePrimary keys are separate from the H-prefixed PrimaryShift and
        /// PrimaryBack keys.
        /// </summary>
        public const string csLngMsg_ChangePrimaryNotConnected = "lngMsg_ChangePrimaryNotConnected";
        public const string csLngMsg_ChangePrimaryNoSelection = "lngMsg_ChangePrimaryNoSelection";
        public const string csLngMsg_ChangePrimarySupport = "lngMsg_ChangePrimarySupport";
        public const string csLngMsg_ChangePrimaryIsPrimary = "lngMsg_ChangePrimaryIsPrimary";
        public const string csLngMsg_ChangePrimaryConfirmation = "lngMsg_ChangePrimaryConfirmation";

        /// <summary>
        /// More Diagnostic keys, which come in All and Selected pairs for MeasureEntry and
        /// CheckRouting. RediscoverSelected has no All partner.
        /// </summary>
        public const string csLngMsg_DiagnosticRediscoverSelected = "lngMsg_DiagnosticRediscoverSelected";
        public const string csLngMsg_DiagnosticMeasureEntryAll = "lngMsg_DiagnosticMeasureEntryAll";
        public const string csLngMsg_DiagnosticCheckRoutingAll = "lngMsg_DiagnosticCheckRoutingAll";
        public const string csLngMsg_DiagnosticCheckRoutingSelected = "lngMsg_DiagnosticCheckRoutingSelected";
        public const string csLngMsg_DiagnosticMeasureEntrySelected = "lngMsg_DiagnosticMeasureEntrySelected";

        /// <summary>
        /// ViewView and ViewCreated have no underscore after View, so their values differ from the
        /// View_ subgroup keys. In particular, ViewView differs from View_View.
        /// </summary>
        public const string csLngMsg_ViewView = "lngMsg_ViewView";
        public const string csLngMsg_ViewCreated = "lngMsg_ViewCreated";
        public const string csLngMsg_ChangeUser = "lngMsg_ChangeUser";
        /// <summary>
        /// DiagViewRouting and DiagViewLink use the stem DiagView, not Diag_. Only the exact value
        /// text matters when searching for where they are used.
        /// </summary>
        public const string csLngMsg_DiagViewRouting = "lngMsg_DiagViewRouting";
        public const string csLngMsg_DiagViewLink = "lngMsg_DiagViewLink";
        public const string csLngMsg_DiagnosticSave = "lngMsg_DiagnosticSave";
        /// <summary>
        /// LegendEstimated and LegendMeasured are a pair that differ only in the last word.
        /// </summary>
        public const string csLngMsg_LegendEstimated = "lngMsg_LegendEstimated";
        public const string csLngMsg_LegendMeasured = "lngMsg_LegendMeasured";

        /// <summary>
        /// MissingDeviceInfo is the last key in the class. New keys added after it keep the same
        /// form: a public const string whose value is the name without the leading cs.
        /// </summary>
        public const string csLngMsg_MissingDeviceInfo = "lngMsg_MissingDeviceInfo";
        #endregion
    }
}
