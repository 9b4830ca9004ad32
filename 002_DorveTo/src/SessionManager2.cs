/*
 * Implements ILocalizationService in two phases. HasPendingChanges starts a user fetch and reads a
 * token from the text stream, keeping both as tasks along with a flag for a missing token.
 * ReloadResources awaits both tasks, clears them, and passes the user, token and flag to a
 * notifier on the scheduler. HasPendingChanges must run first: if the tasks are null, Task.WhenAll
 * throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

internal sealed class SessionManager2 : ILocalizationService
{
  private readonly ITextStream _textStream;
  private readonly IUserProvider _userProvider;
  private readonly ICultureSetter _cultureSetter;
  private readonly Func<IObservableNotifier> _notifierFactory;
  private IObservableNotifier _notifier;
  private Task<string> _tokenTask;
  private Task<HeldValue> _userTask;
  private bool _tokenMissing;

  public SessionManager2(ITextStream textStream, IUserProvider userProvider, ICultureSetter cultureSetter, Func<IObservableNotifier> notifierFactory)
  {
    _textStream = textStream;
    _userProvider = userProvider;
    _cultureSetter = cultureSetter;
    _notifierFactory = notifierFactory;
  }

  private IObservableNotifier GetNotifier()
  {
    // The notifier is created on first use and reused after that.
    return _notifier ?? (_notifier = _notifierFactory.Invoke());
  }

  async Task<bool> ILocalizationService.HasPendingChanges()
  {
    // The user fetch is started here but not awaited; ReloadResources collects it.
    _userTask = _userProvider.GetAsync();

    var token = await _textStream.ReadToEndAsync();
    // A null or empty token returns true, sets the missing flag, and makes a second read,
    // ReadLineAsync, the token task.
    if (string.IsNullOrEmpty(token))
      {
        _tokenMissing = true;
        _tokenTask = _textStream.ReadLineAsync();
        return true;
      }

    _tokenMissing = false;
    _tokenTask = Task.FromResult(token);
    return false;
  }

  void ILocalizationService.SetCultures(CultureInfo culture, CultureInfo uiCulture, CultureInfo defaultCulture, CultureInfo defaultUiCulture, CultureInfo[] availableCultures)
  {
    _cultureSetter.ApplyCultures(culture, uiCulture, defaultCulture, defaultUiCulture, availableCultures);
  }

  async Task ILocalizationService.ReloadResources()
  {
    await Task.WhenAll(new Task[] { _userTask, _tokenTask });

    var user = _userTask.Result;
    var token = _tokenTask.Result;
    // The results are copied to locals before the fields are cleared, so the scheduled lambda does
    // not depend on field state.
    var tokenMissing = _tokenMissing;
    _userTask = null;
    _tokenTask = null;

    await SchedulerBridge.ScheduleTaskFunc(async () => await GetNotifier().Notify(user, token, tokenMissing));
  }
}
