/*
 * Extends the WinForms WebBrowser with a custom site that answers the browser's IDocHostUiHandler
 * calls, and with an event sink that forwards NavigateError and BeforeNavigate2 to handlers
 * registered through the Add and Remove methods. CreateSink connects the sink to the ActiveX
 * instance through a connection point cookie, and DetachSink disconnects it before the base
 * teardown runs. Each forwarded event builds an args object from the raw COM parameters, invokes
 * the handlers, then copies args.Cancel back so a handler can stop the navigation. The site also
 * claims a fixed set of Alt shortcuts and sets host flags for DPI, scroll bars and theming.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

/// <summary>
/// A .Net <see cref="Control"/> wrapper for a legacy ActiveX <c>WebBrowser</c> component.
/// </summary>
internal sealed class WebBrowserHost: WebBrowser {
  /// <summary>
  /// HRESULTs returned to the browser by the site's methods. unchecked is needed because 0x80004001
  /// exceeds int.MaxValue.
  /// </summary>
  private const int S_OK = 0;
  private const int S_FALSE = 1;
  private const int E_NOTIMPL = unchecked((int)0x80004001);

  /// <summary>
  /// Alt with Backspace or an arrow key. TranslateAcceleratorShortcut returns S_OK for these,
  /// marking them as handled, so the browser does not act on them.
  /// </summary>
  private readonly static HashSet<Shortcut> interceptedShortcuts;
  private BrowserEvents? browserEvents;
  private AxHost.ConnectionPointCookie? eventsCookie;

  static WebBrowserHost() {
    interceptedShortcuts = new HashSet<Shortcut>();
    interceptedShortcuts.Add(Shortcut.AltBksp);
    interceptedShortcuts.Add(Shortcut.AltDownArrow);
    interceptedShortcuts.Add(Shortcut.AltLeftArrow);
    interceptedShortcuts.Add(Shortcut.AltRightArrow);
    interceptedShortcuts.Add(Shortcut.AltUpArrow);
  }

  /// <summary>
  /// Replaces the default site so the browser receives BrowserSiteHost's IDocHostUiHandler answers.
  /// </summary>
  protected override WebBrowserSiteBase CreateWebBrowserSiteBase(){
    return new BrowserSiteHost(this);
  }

  protected override void CreateSink(){
    base.CreateSink();
    // When no ActiveX instance exists, no sink is connected and neither forwarded event fires.
    object activeXInstance = ActiveXInstance;
    if(activeXInstance != null) {
      browserEvents = new BrowserEvents(this);
      // The cookie is kept so that DetachSink can disconnect this sink later.
      eventsCookie = new global::System.Windows.Forms.AxHost.ConnectionPointCookie(activeXInstance, browserEvents, typeof(BrowserInterop.IWebBrowserEvents));
    }
  }

  protected override void DetachSink(){
    // This class's own sink is disconnected first; the base then releases its own sink.
    if(eventsCookie != null) {
      eventsCookie.Disconnect();
      eventsCookie = null;
    }
    base.DetachSink();
  }

  #region Event Invocations

  protected void OnNavigateError(CacheEntryEventArgs args) {
    if(navigateErrorHandler != null) {
      navigateErrorHandler.Invoke(this, args);
    }
  }

  protected void OnBeforeNavigate(BeforeNavigateEventArgs args){
    // Copying to a local means a removal between the null check and the call cannot leave the
    // delegate null.
    ItemChangedHandler? handler = beforeNavigateHandler;
    if(handler != null) {
      handler.Invoke(this, args);
    }
  }

  #endregion

  #region C# Eventing

  private SubscriptionCallback? navigateErrorHandler;

  /// <summary>
  /// Lock-free add: combines with a snapshot and publishes it with CompareExchange only if the
  /// field still holds that snapshot. Otherwise it retries against the newer value, so concurrent
  /// adds and removes are not lost.
  /// </summary>
  public void AddNavigateErrorHandler(SubscriptionCallback value) {
    SubscriptionCallback? eventHandler = navigateErrorHandler;
    SubscriptionCallback? eventHandler2;
    do {
      eventHandler2 = eventHandler;
      SubscriptionCallback? eventHandler3 = (SubscriptionCallback)global::System.Delegate.Combine(eventHandler2, value);
      eventHandler = global::System.Threading.Interlocked.CompareExchange(ref navigateErrorHandler, eventHandler3, eventHandler2);
    } while (eventHandler != eventHandler2);
  }

  /// <summary>
  /// Same retry loop as the add. Delegate.Remove returns null once the last handler is gone, hence
  /// the nullable cast.
  /// </summary>
  public void RemoveNavigateErrorHandler(SubscriptionCallback value) {
    SubscriptionCallback? eventHandler = navigateErrorHandler;
    SubscriptionCallback? eventHandler2;
    do {
      eventHandler2 = eventHandler;
      SubscriptionCallback? eventHandler3 = (SubscriptionCallback?)global::System.Delegate.Remove(eventHandler2, value);
      eventHandler = global::System.Threading.Interlocked.CompareExchange(ref navigateErrorHandler, eventHandler3, eventHandler2);
    } while (eventHandler != eventHandler2);
  }

  private ItemChangedHandler? beforeNavigateHandler;

  /// <summary>
  /// Same CompareExchange retry loop as AddNavigateErrorHandler, applied to the before-navigate
  /// handlers.
  /// </summary>
  public void AddBeforeNavigateHandler(ItemChangedHandler value) {
    ItemChangedHandler? eventHandler = beforeNavigateHandler;
    ItemChangedHandler? eventHandler2;
    do {
      eventHandler2 = eventHandler;
      ItemChangedHandler? eventHandler3 = (ItemChangedHandler)global::System.Delegate.Combine(eventHandler2, value);
      eventHandler = global::System.Threading.Interlocked.CompareExchange(ref beforeNavigateHandler, eventHandler3, eventHandler2);
    } while (eventHandler != eventHandler2);
  }

  public void RemoveBeforeNavigateHandler(ItemChangedHandler value) {
    ItemChangedHandler? eventHandler = beforeNavigateHandler;
    ItemChangedHandler? eventHandler2;
    do {
      eventHandler2 = eventHandler;
      ItemChangedHandler? eventHandler3 = (ItemChangedHandler?)global::System.Delegate.Remove(eventHandler2, value);
      eventHandler = global::System.Threading.Interlocked.CompareExchange(ref beforeNavigateHandler, eventHandler3, eventHandler2);
    } while (eventHandler != eventHandler2);
  }

  #endregion

  /// <summary>
  /// The site object the browser queries for host callbacks. It is COM-visible so it can be handed
  /// out as IDocHostUiHandler.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true), ComDefaultInterface(typeof(BrowserInterop.IDocHostUiHandler))]
  protected sealed class BrowserSiteHost : WebBrowserSite, BrowserInterop.IDocHostUiHandler, ICustomQueryInterface {
    private readonly WebBrowser browser;

    public BrowserSiteHost(WebBrowser browser): base(browser) {
      this.browser = browser;
    }
    
    /// <summary>
    /// Answers QueryInterface for IDocHostUiHandler with this object's COM interface. Ignore mode
    /// keeps GetComInterfaceForObject from calling back into this method, which would recurse.
    /// Other IIDs fall through to default handling.
    /// </summary>
    public global::System.Runtime.InteropServices.CustomQueryInterfaceResult GetInterface(ref Guid iid, out IntPtr ppv) {
      ppv = IntPtr.Zero;
      if(iid == typeof(BrowserInterop.IDocHostUiHandler).GUID){
        ppv = Marshal.GetComInterfaceForObject(this, typeof(BrowserInterop.IDocHostUiHandler), CustomQueryInterfaceMode.Ignore);
        return CustomQueryInterfaceResult.Handled;
      }
      return CustomQueryInterfaceResult.NotHandled;
    }

    public int ShowContextMenu(bool activate){
      return E_NOTIMPL;
    }
    /// <summary>
    /// S_FALSE with a null result leaves the data object unchanged.
    /// </summary>
    public int TranslateDataObject(global::System.Runtime.InteropServices.ComTypes.IDataObject? dataObject, out global::System.Runtime.InteropServices.ComTypes.IDataObject? result){
      result = null;
      return S_FALSE;
    }

    public int GetDropTarget(BrowserInterop.DataObjectRef? dropTarget, out BrowserInterop.DataObjectRef? result){
      result = null;
      return S_OK;
    }
    /// <summary>
    /// Exposes the control's ObjectForScripting to page script as window.external.
    /// </summary>
    public int GetExternalObject(out object? external){
      external = browser.ObjectForScripting;
      return S_OK;
    }

    /// <summary>
    /// Fills the flags the browser reads for hosting: two fixed flags, plus choices for DPI
    /// awareness, scroll bars and theming, plus redirect notification.
    /// </summary>
    public int GetHostInfo(BrowserInterop.DocHostInfo info){
      info.cbSize = 0;
      info.dwFlags = (int)(
        0
        | 0x00000010
        | 0x00020000
        );
      
      if(DpiHelper.IsProcessDPIAware()){
        info.dwFlags |= 0x40000000; // DOCHOSTUIFLAG.DOCHOSTUIFLAG_DPI_AWARE
      }

      // Scroll bars are either flat or turned off entirely, following the control's
      // ScrollBarsEnabled.
      if(browser.ScrollBarsEnabled){
        info.dwFlags |= 0x00000080; // DOCHOSTUIFLAG.DOCHOSTUIFLAG_FLAT_SCROLLBAR
      } else {
        info.dwFlags |= 0x00000008; // DOCHOSTUIFLAG.DOCHOSTUIFLAG_SCROLL_NO
      }

      // Theming follows the application's visual styles setting.
      if(Application.RenderWithVisualStyles){
        info.dwFlags |= 0x00040000; // DOCHOSTUIFLAG.DOCHOSTUIFLAG_THEME
      } else {
        info.dwFlags |= 0x00080000; // DOCHOSTUIFLAG.DOCHOSTUIFLAG_NOTHEME
      }

      info.dwFlags |= 0x0400_0000;  // DOCHOSTUIFLAG.DOCHOSTUIFLAG_ENABLE_REDIRECT_NOTIFICATION
      return S_OK;
    }

    public int ShowMessageUi(string[] text, int type){
      return E_NOTIMPL;
    }

    public int HideUi(){
      return E_NOTIMPL;
    }

    public int UpdateUi(bool update){
      return E_NOTIMPL;
    }

    public int EnableModeless(bool enable){
      return E_NOTIMPL;
    }

    public int ResizeBorder(BrowserInterop.ShowDialogOptions options, BrowserInterop.DocumentWindowRef window, bool frameWindow){
      return E_NOTIMPL;
    }

    public int QueryKeyboardHandled(int commandId, BrowserInterop.KeyboardStateInfo state, object input, object output){
      switch(commandId) {
        case 2:
        case 4:
        case 9:
        case 16:
          return S_FALSE;
        default: return S_OK;
      }
    }

    public int HandleTranslateAccelerator(int id, BrowserInterop.UiCommandGroup group, CommandTarget target, BrowserInterop.HostInfoHandle hostInfo, BrowserInterop.DocumentWindowRef window){
      return S_FALSE;
    }

    /// <summary>
    /// Ignores WM_CHAR messages, and only acts when exactly one of Shift, Alt or Control is held.
    /// Any key not claimed returns S_FALSE, so the browser processes it normally.
    /// </summary>
    public int TranslateAcceleratorShortcut(ref BrowserInterop.KeyMessage message, ref Guid group, int commandId){
      if(message.tWhat != 0x0102) {//WM_CHAR
        if(Control.ModifierKeys == Keys.Shift||Control.ModifierKeys == Keys.Alt||Control.ModifierKeys == Keys.Control) {
          // The key code ORed with the modifier mask forms a Shortcut value. For example, Left
          // (0x25) with Alt (0x40000) gives 0x40025, which is Shortcut.AltLeftArrow and is in the
          // intercepted set.
          Shortcut shortcut = (Shortcut)((int)message.tKeyCode | (int)Control.ModifierKeys);
          if(interceptedShortcuts.Contains(shortcut)) {
            return S_OK;
          }
        }
      }
      
      return S_FALSE;
    }

    /// <summary>
    /// A null path with S_FALSE supplies no override registry key.
    /// </summary>
    public int GetOverrideKeyPath(int reserved, string key, out string? path){
      path = null;
      return S_FALSE;
    }

    public int ResetState(){
      return E_NOTIMPL;
    }
  }

  /// <summary>
  /// Sink registered through the connection point. With ClassInterfaceType.None, COM sees only
  /// IWebBrowserEvents. Only NavigateError and BeforeNavigate2 forward anything to the owner.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  private sealed class BrowserEvents: StandardOleMarshalObject, BrowserInterop.IWebBrowserEvents {
    private readonly WebBrowserHost owner;

    public BrowserEvents(WebBrowserHost owner){
      this.owner = owner;
    }

    public void NavigateError(object? browserObject, ref object? url, ref object? frame, ref object? statusCode, ref bool cancel){
      string frameName;
      int status;

      // COM passes these values as objects; null ones become empty strings or 0 before the args
      // are built.
      string urlText = url == null ? string.Empty : (string)url;
      frameName = frame == null ? string.Empty : (string)frame;
      status = statusCode == null ? 0 : (int)statusCode;
      CacheEntryEventArgs args = new CacheEntryEventArgs(urlText, frameName, status, browserObject);
      owner.OnNavigateError(args);
      // Writing Cancel back through the ref parameter is how a handler's decision to cancel
      // reaches the browser.
      cancel = args.Cancel;
    }

    public void BeforeNavigate2(object? browserObject, ref object? url, ref object? flags, ref object? targetFrame, ref object? postData, ref object? headers, ref bool cancel){
      int flagValue;
      string frameName;
      byte[]? data;
      string headerText;

      string urlText = url == null ? string.Empty : (string)url;
      flagValue = flags == null ? 0 : (int)flags;
      frameName = targetFrame == null ? string.Empty : (string)targetFrame;
      // Post data is cast as is and stays null when the navigation sends none.
      data = (byte[]?)postData;
      headerText = headers == null ? string.Empty : (string)headers;
      BeforeNavigateEventArgs args = new BeforeNavigateEventArgs(urlText, data, headerText, flagValue, frameName, browserObject);
      owner.OnBeforeNavigate(args);
      // As with NavigateError, the handler's Cancel value goes back to the browser.
      cancel = args.Cancel;
    }
    /// <summary>
    /// The remaining events are accepted with empty bodies and have no effect on the owner.
    /// </summary>
    public void ClientToHostWindow(ref long width, ref long height){

    }

    public void CommandStateChange(long command, bool enable){

    }

    public void DocumentComplete(object? browserObject, ref object? url){

    }

    public void DownloadBegin(){

    }

    public void DownloadComplete(){

    }

    public void FileDownload(ref bool cancel){

    }

    public void NavigateComplete2(object? browserObject, ref object? url){

    }

    public void NewWindow2(ref object? browserObject, ref bool cancel){

    }

    public void OnFullScreen(bool fullScreen){

    }

    public void OnMenuBar(bool menuBar){

    }

    public void OnQuit(){

    }

    public void OnStatusBar(bool statusBar){

    }

    public void OnTheaterMode(bool theaterMode){

    }

    public void OnToolBar(bool toolBar){

    }

    public void OnVisible(bool visible){

    }

    public void PrintTemplateInstantiation(object? browserObject){

    }

    public void PrintTemplateTeardown(object? browserObject){

    }

    public void PrivacyImpactedStateChange(bool impacted){

    }

    public void ProgressChange(int progress, int progressMax){

    }

    public void PropertyChange(string? property){

    }

    public void SetSecureLockIcon(int secureLockIcon){

    }

    public void StatusTextChange(string? text){

    }

    public void TitleChange(string? text){

    }

    public void UpdatePageStatus(object? browserObject, ref object? page, ref object? done){

    }

    public void WindowClosing(bool isChildWindow, ref bool cancel){

    }

    public void WindowSetHeight(int height){

    }

    public void WindowSetLeft(int left){

    }

    public void WindowSetResizable(bool resizable){

    }

    public void WindowSetTop(int top){

    }

    public void WindowSetWidth(int width){

    }
  }
}
