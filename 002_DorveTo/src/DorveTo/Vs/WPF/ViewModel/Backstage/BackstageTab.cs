namespace DorveTo.Vs.WPF.ViewModel.Backstage
{
    /// <summary>The pages of the backstage (the file menu), as the main window lists them.</summary>
    internal enum BackstageTab
    {
        New,
        Open,
        Save,
        Connections,
        Activate,
        Settings
    }
}
