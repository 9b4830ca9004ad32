using System.Threading.Tasks;

/// <summary>
/// The project view's components that the user shows or hides (the profile view and the material
/// editor) and the drawing of the selection set: each change is asked for, and reported back
/// through IObservableFlags.
/// </summary>
internal interface IAsyncToggle2
{
    Task UpdateShowProfileView(bool show);

    Task UpdateShowMaterialEditor(bool show);

    Task RenderSelectionSetAsync(bool render);
}
