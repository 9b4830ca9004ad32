/*
 * Gives process-wide facts about the running program: full paths of the two executables in the
 * application's base directory, the product version, the product kind, and two fixed mutex
 * identifier strings. Version and product are read from AppPaths on first access and kept in
 * private holders. Later reads then return the cached value without asking AppPaths again.
 */
using System;
using System.IO;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.ProductVersion;

namespace DorveTo.Core.Common.Facade
{
    [NotifyPropertyChanged]
    internal static class ProductInfoHelper
    {
        public static string DorveToExeFileFullName { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DorveTo.exe");
        public static string TerrainCreatorExeFileFullName { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TerrainCreator.exe");
        private static AppVersion productVersionHolder = null;
        public static AppVersion ProductVersion
        {
            get
            {
                if (productVersionHolder == null)
                {
                    productVersionHolder = new AppVersion(AppPaths.GetProductVersion());
                }
                return productVersionHolder;
            }
        }


        /// <summary>
        /// Nullable, so null means the product is not yet resolved. If GetCurrentProduct throws,
        /// the holder stays null, and every later read of Product tries again and throws again.
        /// </summary>
        private static Product? productHolder = null;
        public static Product Product
        {
            get
            {
                if (productHolder == null)
                {
                    productHolder = GetCurrentProduct();
                }
                return productHolder.Value;
            }
        }


        private static Product GetCurrentProduct()
        {
            var startupSourceIdentifier = AppPaths.GetProductName();
            // Only the two known identifiers map to a product. Any other value, including null,
            // ends in ArgumentOutOfRangeException with that value in the message.
            switch (startupSourceIdentifier)
            {
                case StartupSourceIdentifierConstants.DorveToApp:
                    return Product.DorveTo;
                case StartupSourceIdentifierConstants.TerrainCreatorApp:
                    return Product.TerrainCreator;
                default:
                    throw new ArgumentOutOfRangeException("Invalid or missing startup source identifier: " + startupSourceIdentifier + "");
            }
        }

        public static string DorveToApplicationMutexId
        {
            get
            {
                return "91CDE384-7D20-44E2-B8DA-F49E9F6143E9";
            }
        }


        public static string TerrainCreatorApplicationMutexId
        {
            get
            {
                return "18C8CE5E-34BD-4621-99E8-B619E47F31B1";
            }
        }
    }
}
