/*
 * Tracks import preprocessing jobs keyed by an increasing integer id, each an ImportStep kept in a
 * dictionary guarded by _processLock. Add registers a job and reports its state to the job
 * updater. It then either starts the job on a background task or, when a reacquire function is
 * given, parks it in Settings until LoadPageAsync enables it. The running validator gets a
 * callback that throttles progress and tells it to stop once the job is completed. Its result
 * finishes, drops or errors the job, and message-service signals remove every job.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using DorveTo.Core.Common.Domain.ImportPreprocess;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.Common.Domain.CoordinateSystem;

/// <summary>
/// ImportPreprocess グループ
/// </summary>
internal sealed class ImportPreprocessor : IStepController
{
    private readonly IImportJobUpdater _repository;
    private readonly IFileDialogService _dialog;
    private readonly IBrowserInfo _undetectableNotifier;
    private readonly IDictionary<int, ImportStep> _process;
    /// <summary>
    /// Guards every read and write of _process, since jobs are added from the UI side and finished
    /// from Task.Run threads.
    /// </summary>
    private readonly object _processLock = new object();
    /// <summary>
    /// Ids start at 0 and are never reused, so a removed job's id cannot collide with a later one.
    /// </summary>
    private int _newId;

    public ImportPreprocessor(
        IGuiModeSource messageService,
        IImportJobUpdater repository,
        IFileDialogService dialog,
        Cache2 taskControllerRepository,
        IBrowserInfo undetectableNotifier
        )
    {
        _repository = repository;
        _dialog = dialog;
        _undetectableNotifier = undetectableNotifier;
        _process = new Dictionary<int, ImportStep>();
        _newId = 0;

        // Either signal from the message service removes every tracked job and marks each
        // completed so running validators stop.
        IObservable<ObservableBoolean> mainViewDisposing = Observable.Merge(messageService.BooChanges(), messageService.BooUpdates());
        mainViewDisposing.Subscribe(x =>
        {
            DisposePreprocess();
        });

        // Lets the close check warn while any job is still tracked.
        taskControllerRepository.RegisterBeforeCloseCheck(BackgroundTask);
    }

    void IStepController.Configure(
        Func<Func<double, bool>, ValidationMessage> preprocess,
        Func<Task> reprojection,
        bool isRestrictionEnable,
        IDictionary<ImportPreprocessState, string> stateTexts,
        IReadOnlyCollection<string> filePathCollection,
        Func<IFlagProvider, List<string>> getMatchedFileList
        )
    {
        // Adapts the context-free callbacks by ignoring the current data; no reacquire function is
        // passed, so the job starts at once.
        Add(
            (current, status) => preprocess(status),
            current => reprojection(),
            isRestrictionEnable,
            stateTexts,
            filePathCollection,
            getMatchedFileList,
            null,
            null,
            string.Empty);
    }

    void IStepController.ConfigureWithContext(
        Func<IFlagProvider, Func<double, bool>, ValidationMessage> preprocess,
        Func<IFlagProvider, Task> reprojection,
        bool isRestrictionEnable,
        IDictionary<ImportPreprocessState, string> stateTexts,
        IReadOnlyCollection<string> filePathCollection,
        Func<IFlagProvider, List<string>> getMatchedFileList,
        // 以降が、元データ更新のための、元データ再取得用パラメータ
        IFlagProvider originalDTMElevation,
        Func<IFlagProvider, Task<IFlagProvider>> reAcquireDTMElevation,
        string messageCaption)
    {
        Add(preprocess, reprojection, isRestrictionEnable, stateTexts, filePathCollection, getMatchedFileList, originalDTMElevation, reAcquireDTMElevation, messageCaption);
    }

    async Task IStepController.LoadPageAsync(int id)
    {
        ImportStep process;
        lock (_processLock) { process = _process[id]; }
        // The reacquire function is awaited outside the lock; a null result leaves the job
        // untouched.
        var reacquired = await process.GetTransform().Invoke(process.GetCurrent());
        if (reacquired != null)
        {
            // 取れる場合は更新して再取り込み
            process.SetCurrent(reacquired);
            // Only reacquired data with its flag set restarts preprocessing; otherwise the new
            // data is stored and the job stays where it was.
            if (reacquired.IsFlagSet())
            {
                BeginAsyncImportPreprocess(process);
            }
        }
    }

    async Task IStepController.SaveAsync(int id)
    {
        ImportStep process;
        lock (_processLock) { process = _process[id]; }
        // Same reacquire step as LoadPageAsync, but the job is never started here.
        var reacquired = await process.GetTransform().Invoke(process.GetCurrent());
        if (reacquired != null)
        {
            process.SetCurrent(reacquired);
        }
    }

    void IStepController.SetPriority(int id)
    {
        // Marks the job completed before removing it, so a running validator sees completion
        // through its status callback.
        RemovePreprocessInternal(id);
    }

    void IStepController.SetPage(int id)
    {
        // Removes the job and runs its continuation with the current data.
        RemoveCancelledPreprocess(id);
    }

    private static string FormatImportFilePathString(IEnumerable<string> filePaths)
    {
        return string.Join(Environment.NewLine, filePaths.Select(Path.GetFileName));
    }

    private int MakeNewId()
    {
        var newId = _newId++;
        return newId;
    }
    private void NotifyPreprocessProgress(int preprocessId, double progress)
    {
        ImportStep importPreprocess;
        lock (_processLock) { _process.TryGetValue(preprocessId, out importPreprocess); }
        if (importPreprocess != null)
        {
            if (!importPreprocess.IsCompleted())
            {
                // Progress reaches the job updater only after more than 1000 ms since the last
                // restart, so at most about one update per second per job.
                if (importPreprocess.GetStopwatch().ElapsedMilliseconds > 1000)
                {
                    _repository.SetWeight(preprocessId, progress);
                    importPreprocess.GetStopwatch().Restart();
                }
            }
        }
    }
    private void NotifyPreprocessResult(int preprocessId, ValidationMessage vm)
    {
        ImportStep importPreprocess;
        lock (_processLock) { _process.TryGetValue(preprocessId, out importPreprocess); }
        if (importPreprocess != null)
        {
            // A null result means the validator succeeded.
            if (vm == null)
            {
                if (importPreprocess.IsSkippable())
                {
                    // Skippable jobs leave the list and run their continuation instead of showing
                    // a finished state.
                    RemoveCancelledPreprocess(preprocessId);
                }
                else
                {
                    importPreprocess.SetState(ImportPreprocessState.Finished);
                    var fileListString = FormatImportFilePathString(importPreprocess.GetMessages());
                    _repository.SetTitle(preprocessId, fileListString);
                }
            }
            else
            {
                importPreprocess.SetState(ImportPreprocessState.Error);
                _repository.SetDisplayName(preprocessId, vm.DisplayCaption, vm.DisplayMessage);
                // Failed jobs are removed so they no longer count as pending for the close check.
                lock (_processLock) { _process.Remove(preprocessId); }
            }
        }
    }
    private void RemoveCancelledPreprocess(int preprocessId)
    {
        ImportStep preprocess;
        lock (_processLock)
        {
            if (!_process.TryGetValue(preprocessId, out preprocess))
            {
                return;
            }
            _process.Remove(preprocessId);
        }

        // The current data and continuation are read from the entry taken out above.
        var current = preprocess.GetCurrent();
        var continuation = preprocess.GetAsyncAction();

        _repository.ClearPreprocessState(preprocessId);

        // The continuation is posted outside the lock, after the job's state has been cleared.
        SchedulerBridge.PostTaskFunc(() => continuation(current));
    }

    private async Task<bool> BackgroundTask()
    {
        bool hasJobs;
        // Only whether any job remains matters, whatever its state.
        lock (_processLock) { hasJobs = _process.Any(); }
        if (hasJobs)
        {
            var title = ImportExportResources.TerrainCreationInProgressWarningCaption;
            var message = string.Format(ImportExportResources.TerrainCreationInProgressWarningMessage, Environment.NewLine);
            var result = await _dialog.ExistsAsync(message, title);

            // With jobs pending, the result is the negation of the dialog answer; with none it is
            // false and no dialog is shown.
            return !result;
        }

        return false;
    }
    private void RemovePreprocessInternal(int id)
    {
        lock (_processLock)
        {
            // Removal marks the job completed first, which makes the status callback return true
            // and lets a running validator stop.
            if (_process.ContainsKey(id) && _process[id] != null)
            {
                _process[id].SetCompleted(true);
                _process.Remove(id);
            }
        }

        _repository.ClearPreprocessState(id);
    }
    private void DisposePreprocess()
    {
        int[] ids;
        // Keys are copied under the lock, so each removal below can take the lock again without
        // altering a collection being enumerated.
        lock (_processLock) { ids = _process.Keys.ToArray(); }
        foreach (var id in ids)
        {
            RemovePreprocessInternal(id);
        }
    }

    private void Add(
        Func<IFlagProvider, Func<double, bool>, ValidationMessage> preprocess,
        Func<IFlagProvider, Task> reacquire,
        bool isRestrictionEnable,
        IDictionary<ImportPreprocessState, string> stateTexts,
        IReadOnlyCollection<string> filePathCollection,
        Func<IFlagProvider, List<string>> getMatchedFileList,
        IFlagProvider originalDTMElevation,
        Func<IFlagProvider, Task<IFlagProvider>> reAcquireDTMElevation,
        string firstFilePath
        )
    {
        var newId = MakeNewId();
        var initState = ImportPreprocessState.Waiting;
        // A reacquire function marks the job exclusive.
        var isExclusive = reAcquireDTMElevation != null;
        // Jobs that carry a reacquire function start in Settings and do not run here. They start only
        // from LoadPageAsync once the reacquired data is enabled.
        if (isExclusive) // 元データ取得が必要な場合は、ダイアログが出るまで待ち
        {
            initState = ImportPreprocessState.Settings;
        }

        var process = new ImportStep(newId, reacquire, isRestrictionEnable, filePathCollection, getMatchedFileList, preprocess, initState, originalDTMElevation, reAcquireDTMElevation);
        lock (_processLock) { _process.Add(newId, process); }

        // The job updater gets the state texts and the list of file names, one per line, before
        // any processing starts.
        _repository.SetPreprocessState(newId, stateTexts, FormatImportFilePathString(filePathCollection),
            process.GetState(), firstFilePath);
        if (!isExclusive)
        {
            BeginAsyncImportPreprocess(process);
        }
    }
    private void BeginAsyncImportPreprocess(ImportStep preprocess)
    {
        preprocess.SetState(ImportPreprocessState.Busy);

        var importFilePath = FormatImportFilePathString(preprocess.GetMessages());
        _repository.SetLabel(preprocess.GetSequence(), importFilePath);

        // actionは、同期か非同期かわからないし、キャッチもできないので、actionの中でキャッチするしかない。
        Func<double, bool> status = progress =>
        {
            if (!preprocess.IsCompleted())
            {
                NotifyPreprocessProgress(preprocess.GetSequence(), progress);
            }
            return preprocess.IsCompleted();
        };

        // The validator may block, so it runs on the thread pool, and its result or error goes to
        // NotifyPreprocessResult.
        Task.Run(() =>
        {
            ValidationMessage vm;
            try
            {
                vm = preprocess.GetValidator().Invoke(preprocess.GetCurrent(), status);
            }
            catch (Exception e)
            {
                // Cancellations are not logged but still become an error result.
                if (!(e is OperationCanceledException)) { ExceptionReporter.LogException(e, false); }
                var noSpace = IoExceptionFilter.IsIgnorableIoException(e);
                var reproError = e as ExportException;
                string caption, msg;
                // A reprojection failure shows both coordinate system names, for example the
                // data's system and the default one, with an empty caption.
                if (reproError != null)
                {
                    caption = string.Empty;
                    msg = string.Format(
                        MessageResources.ReprojectionNotSuccessful_WarningMessage,
                        CoordinateSystemFacade.GetName(reproError.GetDetails().GetCoordinateSystem()),
                        CoordinateSystemFacade.GetName(reproError.GetDetails().GetDefaultCoordinateSystem()));
                }
                else
                {
                    // Ignorable IO errors report missing disk space on the drive root of the
                    // description path; any other error gets a generic message.
                    caption = noSpace ? MessageResources.ImportErrorStatusMessage_NoDiskSpace : ImportExportResources.ErrorImportPreprocessBoxStatusText;
                    string root = Path.GetPathRoot(_undetectableNotifier.GetDescription());
                    msg = noSpace ?
                        string.Format(MessageResources.ImportErrorInvitationMessage_NoDiskSpace, root) : ImportExportResources.ImportUnexpectedErrorInvitationMessage;
                }

                // The caught error becomes an error-level result, so it takes the same path as a
                // validator that returned a message.
                vm = new ValidationMessage(Validationlevel.Error, string.Empty, msg, caption, string.Empty);
            }
            NotifyPreprocessResult(preprocess.GetSequence(), vm);
        });
    }
}
