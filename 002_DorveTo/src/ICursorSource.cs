using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// The viewport's cursors by tool kind: SaveTexts loads the table of cursor resource names,
/// DeleteText shows the cursor of one kind.
/// </summary>
internal interface ICursorSource
{
    Task SaveTexts(IDictionary<int, string> texts);

    Task DeleteText(int key);
}
