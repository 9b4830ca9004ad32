using System.Collections.Generic;
using DorveTo.Core.Common.Domain.ImportPreprocess;

namespace DorveTo.Core.WPF.ViewModel.PreprocessList
{
    /// <summary>
    /// The list of preprocess boxes (one for each raster import job) that the import shows and
    /// updates as the job runs.
    /// </summary>
    internal interface IPreprocessListViewModelService
    {
        bool IsBusyPreprocessing { get; }

        bool AppIsInBusyMode { get; }

        void CreatePreprocessBox(int id, IDictionary<ImportPreprocessState, string> stateMessageLookup, string inputFilesDisplayText, ImportPreprocessState importPreprocessBoxState, string settingsButtonHeader);

        void SetPreprocessBoxOutputFileDisplayNames(int id, string outputFileDisplayNames);

        void SetPreprocessBoxState(int id, ImportPreprocessState state);

        void SetPreprocessBoxErrorMessage(int id, string fileName, string reason);

        void SetPreprocessBoxProgress(int id, double percentComplete);

        void RemovePreprocessBox(int id);
    }
}
