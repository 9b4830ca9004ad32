/*
 * Hosts the base form's browser control as a modal dialog whose outcome becomes an auth result or
 * an exception. ResetState clears per-run state and shows the dialog, which is closed through
 * AcceptDialog or ApplyResultCode, and ShowConfirmation then maps the closing DialogResult. Each
 * navigation event first applies DPI zoom, at most once per run.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;
using System.Windows.Forms;

[
  ComVisible(true),
  EditorBrowsable(EditorBrowsableState.Never)
]
public sealed class
BrowserHost : FormBase
{
  private const int
  OpticalZoomCommandId =
  63;

  private const int
  DontPromptUserOption =
  2;

  private int
  resultCode;

  private bool
  isZoomApplied;

  public
  BrowserHost(
    object doc) :
    base(doc)
  {
    Shown +=
    (sender, e) =>
    {
      if (Owner == null)
      {
        Activate();
      }
    };

    GetBrowser().DocumentTitleChanged +=
    (sender, e) =>
    {
      this.Text = GetBrowser().DocumentTitle;
    };

    // Page script reaches this form as its scripting object, which is why the class is
    // COM-visible.
    GetBrowser().ObjectForScripting = this;
  }

  protected override void
  ResetState()
  {
    isZoomApplied = false;
    resultCode = 0;

    ShowConfirmation();

    base.ResetState();
  }

  public void
  ShowConfirmation()
  {
    var
    dialogResult =
    DialogResult.None;

    InvokeOnOwnerThread(
      () =>
      {
        // ShowDialog blocks until DialogResult is set, and runs on the owner's thread.
        dialogResult = ShowDialog(GetOwnerWindow());
      });

    if (dialogResult == DialogResult.OK)
    {
      return;
    }

    if (dialogResult == DialogResult.Cancel)
    {
      SetResult(AuthResult.Create(ResultCode2.Cancelled));

      return;
    }

    // Any other result, such as the Abort set for a nonzero code, throws with the stored code.
    throw CreateUiFailedException(resultCode);
  }

  protected override void
  OnDocumentEvent(
    object sender,
    BeforeNavigateEventArgs e)
  {
    applyDpiZoom();

    base.OnDocumentEvent(sender, e);
  }

  protected override void
  AcceptDialog()
  {
    DialogResult = DialogResult.OK;
  }

  protected override void
  ApplyResultCode(
    int code)
  {
    resultCode = code;

    DialogResult =
    code == 0
     ? DialogResult.Cancel
     : DialogResult.Abort;
  }

  private void
  applyDpiZoom()
  {
    var
    dpiScale =
    DpiHelper.GetDpiScale();

    if (DpiHelper.IsProcessDPIAware()
        && 100 != dpiScale
        && !isZoomApplied)
    {
      // Steps to one below the target and then to it, e.g. 150 becomes 149 then 150; a scale of
      // 100 skips zooming, and the flag stops later navigations from repeating it until
      // ResetState.
      setZoom(dpiScale - 1);
      setZoom(dpiScale);

      isZoomApplied = true;
    }
  }

  private void
  setZoom(
    int zoom)
  {
    var
    commandTarget =
    ((ActiveXWrapper)GetBrowser().ActiveXInstance).Document as CommandTarget;

    if (commandTarget == null)
    {
      return;
    }

    var
    arguments =
    new object[] { zoom };

    Marshal.ThrowExceptionForHR(
      commandTarget.Exec(
        IntPtr.Zero,
        OpticalZoomCommandId,
        DontPromptUserOption,
        arguments,
        IntPtr.Zero));
  }
}
