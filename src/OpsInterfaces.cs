/*
 * Declares the contracts between the Ops layer, its host and its pluggable parts: the UI
 * application context, the processor, command processors, content providers and stackable
 * requests. Only the signatures are fixed here; behaviour comes from the implementers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Hardware;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops
{
    public interface IBulkNotifyPropertiesChanged
    {
        event BulkPropertiesChangedEventHandler BulkPropertiesChanged;
    }

    public interface IBulkPropertiesChangedManagerContext
    {
        void PropertiesChanged(object sender, BulkPropertyValueList properties);
        bool ValidProperty(PropertyInfo pi);
        /// <summary>
        /// The property name is passed by ref, so an implementer can change the name reported for
        /// the property.
        /// </summary>
        object GetProperty(PropertyInfo pi, object context, ref string propertyName);
    }

    public interface ICheckDetailFilter
    {
        object Item { get; }
        string Arguments { get; }
        bool IsExcludeFilter { get; }
        bool IncludeItem { get; set; }
        void CheckItem(object item);
    }

    internal interface ICommandProcessor
    {
        void Initialize();
        void Shutdown();
        CommandResult ProcessCommand(OpsCommand command);
    }

    internal interface IFireNowProcessor
    {
        CommandResult Fire(int tenderMediaID);
    }

    /// <summary>
    /// Surface through which the processor drives the user interface: pages, popups, progress and
    /// message dialogs, beeps and timers. Several calls come in Start and End pairs. StartProgress
    /// and StartMessageDialogExt return an object. UpdateProgress, EndProgress and EndMessageDialog
    /// each have overloads taking an object id, while the other overloads take none.
    /// </summary>
    internal interface IOpsApplicationContext
    {
        string MapRootPath(string fileName);
        void ShowError(string message);
        void MinimizeApplication();
        void CloseApplication();
        void UpdateDynamicContent(object control);
        void StartingLongOperation();
        void OpenRequest(OpsRequest request);
        void CloseCurrentRequest();
        void StartAsyncRequest(OpsRequest request);
        void EndAsyncRequest();
        bool ProcessNonCloseableRequest();
        object DisplayPage(int pageNum, string nextPanel);
        object DisplayPage(int pageNum, string nextPanel, bool alwaysDisplayNextPagePanel);
        void ReloadPageContent();
        void DisplayPageData(object pageData);
        void DisplayErrorPage(string message, Exception ex);
        object DisplayPopupPage(int pageNum, bool forEdit);
        void HidePopupPage();
        object CreatePageContainer(string name, bool canBeDestroyed);
        void DisplayPageContainer(string name);
        object DisplayDefaultPage();
        object DisplayDefaultPage(string pageName, string message);
        void SetEngagePage(object container, string name);
        bool PushStackableRequest(IOpsStackableRequest request);
        void PopCurrentStackableRequest();
        object StartProgress(string title, string message, int span);
        object StartProgress(string title, string message, int span, double messageSize);
        void UpdateProgress(string message, int current);
        void UpdateProgress(string message);
        void EndProgress();
        void StartMessageDialog(string title, string message);
        void EndMessageDialog();
        void UpdateProgress(object id, string message, int current);
        void UpdateProgress(object id, string message);
        void EndProgress(object id);
        object StartMessageDialogExt(string title, string message);
        void EndMessageDialog(object dialogId);
        void UpdateStartupProgress(string text);
        void SetTimerFrequency(int ms);
        void Beep();
        void ErrorBeep();
        void SetNoTranslationMode(bool doNotTranslate);
        void Refresh();
        /// <summary>
        /// Takes a CommandThreadDelegate and its argument array and returns an object, matching the
        /// delegate's own signature.
        /// </summary>
        object InvokeOnCommandThread(CommandThreadDelegate del, object[] data);
        object GetContainer();
        void ClearCaches(IList<string> results);
        int GetWindowHeight();
        int GetWindowWidth();
        Dictionary<string, object> GetContent();
        void SetEnableMouseEventValue(bool value);
        bool GetEnableMouseEventValue();
        DisplayType GetDisplayType();
        void CreateUIServiceLogEntry(object logEntry);
        void ClearUIServiceLog();
        string GetUIServiceLogStats();
    }

    public interface IOpsContentDataContentProvider
    {
        ContentDataID ContentDataID { get; }
    }

    public interface IOpsContextExtender
    {
        bool IsActive { get; }
        List<PropertyChangedEventArgs> UpdateData();
    }

    public interface IOpsContextProvider
    {
        OpsContext GetOpsContext();
    }

    /// <summary>
    /// ApplicationContext and WorkstationID are write-only, so callers cannot read them back
    /// through this interface. HandleMessage answers an incoming datagram with a return code and an
    /// output datagram.
    /// </summary>
    internal interface IOpsProcessor
    {
        IOpsApplicationContext ApplicationContext { set; }
        DataStoreClient DataStore { get; set; }
        IPosDevices DeviceManager { get; set; }
        OpsContext OpsContext { get; }
        int WorkstationID { set; }
        DisplayOrientation CurrentOrientation { get; set; }
        EGatewayDefs.EGatewayRC HandleMessage(NetDatagram dgIn, out NetDatagram dgOut, EGatewayAppParams appParams);
        void Start();
        void Initialize();
        void Stop();
    }

    /// <summary>
    /// Requests of this type are passed to PushStackableRequest of IOpsApplicationContext, which
    /// reports acceptance as a bool; PopCurrentStackableRequest takes no argument.
    /// </summary>
    public interface IOpsStackableRequest
    {
        OpsContext GetOpsContext();
        void Activated();
        void Deactivated();
        void Reactivated();
    }

    public interface IOpsSystemTemplateContentProvider
    {
        string SystemTemplate { get; }
        bool PuMeInTheCache { get; }
    }

    public interface IOpsXamlTextContentProvider
    {
        string Content { get; }
    }
}
