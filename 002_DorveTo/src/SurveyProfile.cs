/*
 * Immutable holder for one profile's details. The constructor stores each argument as given, with
 * no null checks, and every member only reads a field back.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Read-only set of profile details such as name, identifier, layers and materials
/// </summary>
internal sealed class SurveyProfile
{
    private readonly string name;

    private readonly Guid id;

    private readonly IReadOnlyList<string> layers;

    /// <summary>
    /// The color of undefined materials 
    /// </summary>
    private readonly Color undefinedMaterialColor;

    private readonly string currencySymbol;

    private readonly bool isPrimary;

    private readonly IReadOnlyList<Material> materials;

    public SurveyProfile(
        string name,
        Guid id,
        IReadOnlyList<string> layers,
        Color undefinedMaterialColor,
        string currencySymbol,
        bool isPrimary,
        IReadOnlyList<Material> materials)
    {
        this.name = name;
        this.id = id;
        // The lists are kept by reference and not copied, so a caller that still holds an
        // underlying list and changes it also changes what Layers and Materials return.
        this.layers = layers;
        this.undefinedMaterialColor = undefinedMaterialColor;
        this.currencySymbol = currencySymbol;
        this.isPrimary = isPrimary;
        this.materials = materials;
    }

    public string Name => name;

    /// <summary>
    /// The id and the primary flag are exposed as methods while the rest are properties, but both
    /// forms just return the stored field.
    /// </summary>
    public Guid GetId()
    {
        return id;
    }

    public IReadOnlyList<string> Layers => layers;

    /// <summary>
    /// The color of undefined materials 
    /// </summary>
    public Color UndefinedMaterialColor => undefinedMaterialColor;

    public string CurrencySymbol => currencySymbol;

    public bool IsPrimary()
    {
        return isPrimary;
    }

    public IReadOnlyList<Material> Materials => materials;
}
