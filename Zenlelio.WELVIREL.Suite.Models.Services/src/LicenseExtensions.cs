/*
 * Turns license products into semicolon-separated text rows: one header row, then one row for each
 * feature of each product. ToCsvList walks the products in order, ToCsv flattens each product's
 * features into rows, and GetExpirationString builds the shared expiry column.
 */
using System.Globalization;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    using Zenlelio.WELVIREL.Suite.Contracts.Services;

    /// <summary>
    /// extensions for the license product base
    /// </summary>
    internal static class LicenseExtensions
    {
        /// <summary>
        /// transfers the license products to a list of csv elements
        /// </summary>
        /// <param name="products">list of products to transfer</param>
        /// <returns>list with all transferred products</returns>
        public static IReadOnlyList<string> ToCsvList(this IReadOnlyList<ILicenseProduct> products)
        {
            var data = new List<string>();
            // The header names nine columns in the same order as the format placeholders in ToCsv.
            data.Add(
                "Product Name;License Name;Product Key;EntitlementId;License Version;Expiration Date;Quantity;Lock Type;License Technology");

            foreach (var product in products)
            {
                // A product with no features adds no rows.
                data.AddRange(ToCsv(product));
            }

            return data;
        }

        private static string[] ToCsv(ILicenseProduct product)
        {
            // Product-level values repeat on every feature row.
            return product.Features.Select(
                feature => string.Format(
                    CultureInfo.InvariantCulture,
                    "{0};{1};{2};{3};{4};{5};{6};{7};{8}",
                    product.Name,
                    feature.Name,
                    product.Id,
                    product.EntitlementId,
                    feature.VersionRange,
                    GetExpirationString(product),
                    feature.Quantity,
                    product.LockCriteria,
                    product.Technology)).ToArray();
        }

        private static string GetExpirationString(ILicenseProduct product)
        {
            // DateTime.MaxValue marks an unlimited license; any other expiry uses the German
            // general short date-time pattern, followed by " (expired)" when IsExpired reports
            // true.
            return product.ExpiryDate == DateTime.MaxValue
                       ? "unlimited"
                       : product.ExpiryDate.ToString("g", CultureInfo.GetCultureInfo("de"))
                         + (product.IsExpired() ? " (expired)" : string.Empty);
        }
    }
}
