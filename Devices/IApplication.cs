using System;
using System.Windows.Forms;
using System.Drawing;
using Briritor.Data;

namespace Devices
{
  /// <summary>
  /// Host services that device modules call back into; implementations must be usable before a
  /// project is loaded.
  /// </summary>
  public interface IApplication
  {
    /// <summary>
    /// Save the current project.
    /// </summary>
    /// <param name="oCaller">Caller form or another implementation.</param>
    /// <returns>True on success.</returns>
    bool gbSave(Object oCaller);

    /// <summary>
    /// Signals that the project has unsaved changes, so it can be saved or prompted for on close.
    /// </summary>
    void gProjectChanged();
    void gRefreshDeviceList();
    void gRefreshLinkDiagram();
    /// <summary>
    /// The context id selects the topic inside the help page given by sUrl.
    /// </summary>
    void gHtmlHelpContext(string sUrl, int iContextId);

    /// <summary>
    /// The owner overload keeps the message box modal to a specific window; the other overload
    /// leaves the owner to the implementation.
    /// </summary>
    EnumMessageResult geMessageBox(EnumMessageBox eMsgBox, IWin32Window oOwner, string sMsg);
    EnumMessageResult geMessageBox(EnumMessageBox eMsgBox, string sMsg);

    /// <summary>
    /// This method is called from topology editor after configuring of devices.
    /// </summary>
    void gProgramDevices(DeviceList oDeviceList);

    /// <summary>
    /// Set addresses to ne discovered devices from template.
    /// </summary>
    void gRediscoveryDevices(DeviceList oDeviceList);

    /// <summary>
    /// Remove unactivated device from list and update topology.
    /// </summary>
    /// <param name="oDev">Device to delete.</param>
    /// <returns>Remove state.</returns>
    /// <remarks>State CActive is reset.</remarks>
    bool gbRemoveDevice(Device oDev);

    /// <summary>
    /// Move from generic device to specific object and update topology on the desktop.
    /// </summary>
    /// <param name="oDev">Device to move.</param>
    /// <returns>Move state.</returns>
    /// <remarks>State CActive is kept.</remarks>
    bool gbMakeAsUnknown(Device oDev);

    /// <summary>
    /// Store value for identifica user and key.
    /// </summary>
    /// <param name="sKey">Key name</param>
    /// <param name="sValue">Value</param>
    void gSaveUserDesktop(string sKey, string sValue);

    /// <summary>
    /// Get a value for identificator user and key.
    /// </summary>
    /// <param name="sKey">Key name.</param>
    /// <param name="sDefault">Defautl value to supply.</param>
    /// <returns>Value.</returns>
    string gsLoadUserDesktop(string sKey, string sDefault);

    /// <summary>
    /// Accesss rights to application.
    /// </summary>
    bool gbActionAccess(EnumActionAccess eAction);

    /// <summary>
    /// Opens the project.
    /// </summary>
    /// <param name="sProjectData">Project data.</param>
    /// <param name="sProjectName">Name of the project.</param>
    /// <remarks>
    /// The caller is probably ProjectListForm and the last fil size is updated.
    /// Otherwise NULL.
    /// </remarks>
    /// <returns>True on success.</returns>
    bool gbProjectOpen(string sProjectData, string sProjectName, Object oCaller);

    /// <summary>
    /// Opens the project from own project exchange format.
    /// </summary>
    /// <param name="sFullFileName">Full file name.</param>
    /// <returns>True on success.</returns>
    bool gbProjectOpen(string sFullFileName, Object oCaller);

    /// <summary>
    /// Get a color acording to the part kind.
    /// </summary>
    /// <param name="oPartKind">Decive kind.</param>
    /// <param name="oColor">Color to set by kind type.</param>
    /// <returns>Color assigned.</returns>
    bool gbDrawPartBackground(PartKinds oPartKind, ref Color oColor);

    #region properties
    /// <summary>
    /// Topology window of the project.
    /// </summary>
    Topology poTopology{get;}

    /// <summary>
    /// Runs device operations in the modes listed in HandlerMode.
    /// </summary>
    CDeviceHandler poDeviceHandler{get;}

    /// <summary>
    /// List of all registered devices for the current topology.
    /// </summary>
    DeviceList  poDevices{get;}

    /// <summary>
    /// Calling procedures for accessing the project in running state.
    /// </summary>
    LinkControler poLinkControler{get;}

    /// <summary>
    /// GUI interface adapter to WWW server interface.
    /// </summary>
    IWwwServer poWwwServer{get;set;}

    /// <summary>
    /// Property of the software version.
    /// </summary>
    Version poAppVersion{get;}

    /// <summary>
    /// Get the current project name.
    /// </summary>
    string    psProjectName{get;}

    /// <summary>
    /// File name (only name) excluding the file extention.
    /// </summary>
    string    psProjectFileName{get;}

    /// <summary>
    /// Project brand name. 
    /// </summary>
    /// <remarks>
    /// Typically symbolises the project owner. The property can be use for displaying 
    /// another forms, debugging and so on.
    /// </remarks>
    string psBrand{get;}

    /// <summary>
    /// True if the current project is in demo mode.
    /// </summary>
    /// <remarks>
    /// This property may be true in the developer version.
    /// </remarks>
    bool  pbProjectDemoMode{get;}

    /// <summary>
    /// True if the log file with parameters must be created to display all rest values.
    /// </summary>
    /// <remarks>
    /// The fiels is writen to the user defined directory when the file dialog is enabled.
    /// Othervise the directory must be explicit defined from the outside class.
    /// 
    /// Cmplete project path with log file is stored in CDirectories.psProgramvarameterLogFile.
    /// </remarks>
    bool  pbCreateParamLog{get;}

    /// <summary>
    /// True if discovery is always necessary for a loaded session.
    /// </summary>
    /// <remarks>
    /// This property determinates, if the program request discovery after loading 
    /// from a saved session file (*.srz)
    /// </remarks>
    bool pbAutoRediscovery{get;}

    /// <summary>
    /// True if all draw lamps in transparent mode.
    /// </summary>
    bool  pbDrawTransparent{get;}

    /// <summary>
    /// Transparency level Alpha for main decives.
    /// </summary>
    int   piDrawTransparency{get;}

    /// <summary>
    /// Row text wrapping for draw text on the main device, type name and so on.
    /// </summary>
    int   piPartWrapText{get;}

    /// <summary>
    /// Draw base common setting.
    /// </summary>
    eDrawText    peDrawText{get;}

    /// <summary>
    /// True if application form is in boot state with demo mode only.
    /// </summary>
    bool pbDemoModeBoot{get;}

    /// <summary>
    /// Installer object shared by the host; callers read it and never replace it.
    /// </summary>
    CInstaller poInstaller{get;}

    /// <summary>
    /// Form to display another dialog. Used also internally for assign callface.
    /// </summary>
    IWin32Window poDialogOwner{get;set;}

    /// <summary>
    /// Implementation of user administration.
    /// </summary>
    RightManager poRightManager{get;}

    /// <summary>
    /// A desktop user expirience. Actual selection.
    /// </summary>
    Desktop poActiveDesktop{get;}

    /// <summary>
    /// Flag what editors should display list of used functions in parameters.
    /// </summary>
    bool pbDisplayFunctionsInPartEdt {get;}

    #endregion properties
    /// <summary>
    /// Get all parts on the projetc represented by the device id.
    /// </summary>
    /// <param name="sGuid">Device GUID.</param>
    /// <returns>all parts of the project represented the device.</returns>
    System.Collections.ArrayList goGetTopologyParts(string sGuid);

    /// <summary>
    /// All devices of the project, or those of one system; a null system gives all.
    /// </summary>
    DeviceList goDevices();
    DeviceList goDevices(string sSystem);

    /// <summary>
    /// Devices removed from the project but kept for the diagnostic snapshots that name them.
    /// </summary>
    DeviceList poDeletedDevices{get;}

    /// <summary>
    /// Save the current project; false when the user cancels or the save fails.
    /// </summary>
    bool gbProjectSave(Object oCaller);

    /// <summary>
    /// Remove a device; with bKeepInProject it goes to poDeletedDevices.
    /// </summary>
    bool gbRemoveDevice(Device oDev, bool bKeepInProject);

    /// <summary>
    /// Add a found device to the project.
    /// </summary>
    void gAddDevice(Device oDevice);

    void gSetProjectToDemo();
    void gUpdateAvailableModules();
    void gUpdateSelectedNodeDetail();
    void gBindDeviceToTopologyTree(Device oDevice);
    void gRemoveDeviceFromMainTree(Device oDevice);

    /// <summary>
    /// Show a handler's mode (view) in the main window.
    /// </summary>
    bool gbActivateMode(string sSystem, string sMode);

    /// <summary>
    /// Enable or disable a handler's action in the main window.
    /// </summary>
    void gSetHandlerActionEnabled(string sSystem, string sAction, bool bEnabled);

    /// <summary>
    /// A new panel on the main status bar, iWidth pixels wide.
    /// </summary>
    System.Windows.Forms.StatusBarPanel goCreateStatusBarPanel(int iWidth);

    /// <summary>
    /// Drag handlers for the navigator of the handlers' modes.
    /// </summary>
    void gAddNavigatorDragDrop(DragEventHandler pDragOver, DragEventHandler pDragDrop);

    void gLog(string sText, EnumLogType eType);

    /// <summary>
    /// Lets the main window process its pending messages during a long operation.
    /// </summary>
    void gIdle();

    /// <summary>
    /// The main window's area where a handler's mode shows its panel.
    /// </summary>
    Control poControl{get;}
    TreeView poTopologyTree{get;}
    bool pbTopologyVisible{get;set;}
    bool pbShowDeviceTooltip{get;}
    bool pbIsAdmin{get;}
    bool pbAdvancedOptions{get;}
  }
}
