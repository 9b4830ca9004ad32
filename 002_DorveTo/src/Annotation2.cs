using System;
using System.Threading.Tasks;

/// <summary>
/// Base of the items saved by the first project file version: name, number, layer and visibility.
/// Each item calls the visitor's overload for its own kind.
/// </summary>
[Serializable]
internal abstract class Annotation2
{
    public string Descriptor { get; set; }

    public int? Number { get; set; }

    public int LayerId { get; set; }

    public bool IsVisible { get; set; }

    protected abstract Task Accept(ItemVisitorBase visitor);

    public Task DispatchAsync(ItemVisitorBase visitor) => Accept(visitor);
}
