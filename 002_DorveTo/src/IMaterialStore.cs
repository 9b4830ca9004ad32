using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// The material commands of a project: add, change and remove materials, and set the currency
/// symbol, the colour of unknown material and whether material fill shows.
/// </summary>
internal interface IMaterialStore
{
    /// <summary>
    /// Returns false, and adds nothing, when the name is blank or already in use.
    /// </summary>
    Task<bool> SaveMaterial(Material material);
    Task RemoveMaterial(int id);
    Task SetCurrencySymbol(string currencySymbol);
    Task SetMaterialColor(Color color);
    Task SetMaterialVisible(bool isChecked);
    Task ReplaceMaterial(int id, Material material);
}
