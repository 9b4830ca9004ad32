/*
 * Supplies the current product's name strings and uses them to test and build file names.
 * ProductKeyword, ProjectFilterPrefix and GetProductNames choose by ProductInfoHelper.Product,
 * while GetProductName and IsProductNameFor take the product as an argument. Any other Product
 * value throws ArgumentOutOfRangeException.
 */
using System;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Toolkit.Collection;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

internal static class ProductSettings
{
    /// <summary>
    /// These literals are repeated as the first entries of the name arrays below, so changing one
    /// does not change the other.
    /// </summary>
    public static readonly string PrimaryName = "_VS";
    public static readonly string SecondaryName = "_TM";
    public static readonly string NameSuffix = StringResolver.ResolveString(-1973050827);
    public static readonly string FileExtension = StringResolver.ResolveString(-1973050823);
    /// <summary>
    /// Each array holds the product's short name plus one resolved alternative; IsProductName and
    /// IsProductNameFor match against these.
    /// </summary>
    private static readonly string[] PrimaryProductNames = new[] { "_VS", StringResolver.ResolveString(-1973050421) };
    private static readonly string[] SecondaryProductNames = new[] { "_TM", StringResolver.ResolveString(-1973050394) };
    public static readonly string[] KnownSuffixes = new[] { StringResolver.ResolveString(-1973050379), StringResolver.ResolveString(-1973050489) };

    public static string ProductKeyword()
    {
        switch (ProductInfoHelper.Product)
        {
            case Product.DorveTo:
                return PrimaryName;
            case Product.TerrainCreator:
                return SecondaryName;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static string ProjectFilterPrefix()
    {
        switch (ProductInfoHelper.Product)
        {
            case Product.DorveTo:
                return GeneralProjectFunctionsResources.ProjectFileDialogFilterPrefix;
            case Product.TerrainCreator:
                return StringResources.TerrainCreatorProject;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public static string[] GetProductNames()
    {
        switch (ProductInfoHelper.Product)
        {
            case Product.DorveTo:
                return PrimaryProductNames;
            case Product.TerrainCreator:
                return SecondaryProductNames;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// These three only forward the name and KnownSuffixes to FileUtilities; what is removed or
    /// matched is decided there.
    /// </summary>
    public static string TrimLeading(string fileName)
    {
        return FileUtilities.GetBaseFileName(fileName, KnownSuffixes);
    }

    public static string TrimTrailing(string fileName)
    {
        return FileUtilities.GetUniqueFilePath(fileName, KnownSuffixes);
    }

    public static string TrimBoth(string fileName)
    {
        return FileUtilities.GetMatchingExtension(fileName, KnownSuffixes);
    }

    public static string AppendSuffix(string fileName)
    {
        // Plain concatenation: a null fileName yields NameSuffix alone, and calling it twice
        // appends the suffix twice.
        return fileName + NameSuffix;
    }

    public static bool IsProductFile(string fileName)
    {
        // Path.GetExtension keeps the leading period, so this matches only if FileExtension is
        // given that way in lower case.
        bool hasFileExtension = System.IO.Path.GetExtension(fileName).ToLower() == FileExtension;
        // A substring test, e.g. "Site_VS_final" contains "_vs" when the current product's keyword
        // is "_VS".
        bool hasProductKeyword = fileName.ToLower().Contains(ProductKeyword().ToLower());
        // The non-short-circuit & evaluates both sides, so ProductKeyword runs and can throw even
        // when the extension differs.
        return hasFileExtension & hasProductKeyword;
    }

    public static string GetProductName(Product product)
    {
        switch (product)
        {
            case Product.DorveTo:
                return PrimaryName;
            case Product.TerrainCreator:
                return SecondaryName;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Unlike IsProductFile, the whole name must equal one entry, ignoring case.
    /// </summary>
    public static bool IsProductName(string fileName)
    {
        string[] productNames = GetProductNames();
        return productNames.Contains(fileName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Same whole-name test as IsProductName, but for the given product instead of the current one.
    /// </summary>
    public static bool IsProductNameFor(string fileName, Product product)
    {
        string[] acceptableNameList;
        switch (product)
        {
            case Product.DorveTo:
                acceptableNameList = PrimaryProductNames;
                break;
            case Product.TerrainCreator:
                acceptableNameList = SecondaryProductNames;
                break;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973050487), product, null);
        }

        return acceptableNameList.Contains(fileName, StringComparison.OrdinalIgnoreCase);
    }
}
