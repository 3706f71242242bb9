/*
 * Helpers over ProductCPVersion attributes whose product is exactly "Phoenix": one asks whether
 * every attribute is Phoenix, the other nulls the section of each that is. The tests expect a
 * Phoenix-only method to be absent from the map and a Phoenix and Hydra method to keep only Hydra.
 */
using System.Linq;
using BL.Core.Interface;

namespace BL.Utility
{
    public static class PhoenixTempRemove
    {
        private const string Phoenix = "Phoenix";

        public static bool IsConsForPhoenixOnly(ProductCPVersionAttribute[] attrs)
        {
            // All on an empty array returns true, so a method with no such attributes also counts
            // as Phoenix-only here.
            return attrs.All(attr => IsForPhoenix(attr));
        }

        public static void RemovePhonix(ProductCPVersionAttribute[] attrs)
        {
            foreach (ProductCPVersionAttribute attr in attrs.Where(attr => IsForPhoenix(attr)))
            {
                // A nulled section no longer matches IsForPhoenix and is skipped by
                // ConsMethodInfo.AddProductCPVersionSection.
                attr.ProductCPVersoin = null;
            }
        }

        private static bool IsForPhoenix(ProductCPVersionAttribute attr)
        {
            // String equality is ordinal and case-sensitive, so "phoenix" does not match.
            return attr.ProductCPVersoin != null && attr.ProductCPVersoin.Product == Phoenix;
        }
    }
}
