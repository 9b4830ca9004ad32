/*
 * Serializable data for one material: a name and a color, plus density and price values that each
 * sit beside a bool property; nothing here ties a flag to its value.
 */
using System;

using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.Engine.Logic.Contract.Material
{
	/// <summary>
	///   DTO class for a material.
	/// </summary>
	[Serializable]
	internal class MaterialDto
	{
		public string Name { get; set; }

		public Color Color { get; set; }

		public bool EnableDensity { get; set; }

		public double Density { get; set; }

		public bool EnablePrice { get; set; }

		public double Price { get; set; }
	}
}
