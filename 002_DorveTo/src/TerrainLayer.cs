/*
 * Base class for serializable terrain layers. ExecuteAsync awaits the subclass's ProcessAsync with
 * the given visitor.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;

[Serializable]
internal abstract class TerrainLayer
{
  public string? Descriptor { get; set; }

  public int? Number { get; set; }

  public int LayerId { get; set; }

  /// <summary>
  /// When the JSON lacks TerrainStateId, Json.NET sets it to 0.
  /// </summary>
  [DefaultValue(0)]
  [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
  public int TerrainStateId { get; set; }

  public async Task ExecuteAsync(ItemVisitorBase visitor)
  {
    await this.ProcessAsync(visitor);
  }

  protected abstract Task ProcessAsync(ItemVisitorBase visitor);
}
