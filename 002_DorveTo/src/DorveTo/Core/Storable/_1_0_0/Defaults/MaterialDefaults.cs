using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.Storable._1_0_0.Defaults
{
    internal static class MaterialDefaults
    {
        #region Public Fields

        /// <summary>
        /// Color used for a material that has no color of its own.
        /// </summary>
        public static readonly Color DefaultUndefinedMaterialColor = Colors.White;

        public const string DefaultCurrencySymbol = "EUR";

        public const bool DefaultShowMaterialFill = true;

        #endregion Public Fields
    }
}
