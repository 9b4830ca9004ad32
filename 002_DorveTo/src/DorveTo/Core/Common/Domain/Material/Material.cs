using System;
using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.Common.Domain.Material
{
    /// <summary>
    /// A stockpile material: its name and colour, and a density and a price per mass unit, each
    /// used only when enabled. Values are in the project's backend units.
    /// </summary>
    internal sealed class Material : IEquatable<Material>
    {
        public Material(string name, bool enableDensity, double density, bool enablePrice, double price, Color color)
        {
            Name = name;
            EnableDensity = enableDensity;
            Density = density;
            EnablePrice = enablePrice;
            Price = price;
            Color = color;
        }

        public string Name { get; }

        public bool EnableDensity { get; }

        public double Density { get; }

        public bool EnablePrice { get; }

        public double Price { get; }

        public Color Color { get; }

        public bool Equals(Material other)
        {
            return other is object && Name == other.Name && EnableDensity == other.EnableDensity && Density.Equals(other.Density)
                && EnablePrice == other.EnablePrice && Price.Equals(other.Price) && Equals(Color, other.Color);
        }

        public override bool Equals(object obj) => Equals(obj as Material);

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ Density.GetHashCode() ^ Price.GetHashCode();
    }
}
