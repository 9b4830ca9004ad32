namespace DorveTo.Core.WPF.ViewModel.PreprocessList
{
    /// <summary>
    /// The preprocess boxes report what the user did to them, each with the box's id.
    /// </summary>
    internal interface IPreprocessBoxEmitterService
    {
        void EmitUserAcceptedError(int id);

        void EmitUserInsertedPreprocessedFile(int id);

        void EmitUserCanceledPreprocess(int id);

        void EmitUserClickedRunPreprocess(int id);

        void EmitUserClickedSettingsForPreprocess(int id);
    }
}
