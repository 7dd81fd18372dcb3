/*
 * Collects the claim type strings used for user permissions. They are grouped into nested static
 * classes whose public static properties each return one claim type: some are bare names and some
 * are prefixed URIs. Each group lists its claims by reflecting over its own public static
 * properties. AllClaims joins those group lists in a fixed order. A marker attribute on properties
 * lets Profile return only a tagged subset.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BRINOVIO.Common.Enums
{
    /// <summary>
    /// Marker with no members; only its presence is tested when GetPropertyValuesFor filters
    /// properties by attribute type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal class UserFormOnlyAttribute : Attribute
    {

    }

    public static class BrinovioClaims
    {
        const string UriPrefix = "http://brinovio.tn/";
        #region Claim lists

        /// <summary>
        /// Returns publicly available constants from given type
        /// </summary>
        /// <param name="onlyForAttributeType">
        /// Returns only properties that has specified attribute
        /// </param>
        private static string[] GetPropertyValuesFor(Type type, Type onlyForAttributeType = null)
        {
            var types = new List<string>();

            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Static);

            // With no filter, every public static property is returned, so adding any public
            // static property to a group adds it to that group's claim list.
            if (onlyForAttributeType == null)
            {
                // GetValue(null) works because every property read here is static; a property that
                // returns null adds a null entry rather than being skipped.
                return properties.Select(prop => prop.GetValue(null)?.ToString()).ToArray();
            }

            // Only an exact attribute type match counts; an attribute derived from the requested
            // type does not match.
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (prop.GetCustomAttributesData().Any(attr => attr.AttributeType == onlyForAttributeType))
                {
                    types.Add(prop.GetValue(null)?.ToString());
                }
            }
            return types.ToArray();
        }

        /// <summary>
        /// Builds a new list on each read. GetAllClaimTypes is called with no filter, so Profile
        /// contributes all of its properties.
        /// </summary>
        public static List<string> AllClaims
        {
            get
            {
                var allClaims = new List<string>();

                allClaims.AddRange(Profile.GetAllClaimTypes());
                allClaims.AddRange(Balances.GetAllClaimTypes());
                allClaims.AddRange(BillMoney.GetAllClaimTypes());
                allClaims.AddRange(MessageService.GetAllClaimTypes());
                allClaims.AddRange(Orem.GetAllClaimTypes());
                return allClaims;

            }
        }
        #endregion
        public static class Profile
        {
            const string UriPrefix = "http://brinovio.tn/Profile/";
            public static string JobPosition => "job_position";
            /// <summary>
            /// Some Profile claims carry the group prefix and others are plain names, so
            /// MobilePhone is a prefixed URI while PhoneNumber stays a bare name.
            /// </summary>
            public static string MobilePhone => UriPrefix + "mobile_phone";
            public static string PhoneNumber => "phone_number";

            public static string GivenName => "given_name";
            public static string MiddleName => "middle_name";
            public static string FamilyName => "family_name";

            public static string Name => "name";
            public static string Email => "email";
            public static string Role => "role";

            public static string OwnOST => UriPrefix + "OwnOST";

            /// <summary>
            /// Written out in full rather than built from the Profile prefix, so a change to that
            /// prefix does not reach it.
            /// </summary>
            public static string TopMenu => "http://brinovio.tn/Lkk/TopMenuItems";
            /// <summary>
            /// The optional attribute type is passed to the filter, for example
            /// typeof(UserFormOnlyAttribute). As written, no Profile property carries that
            /// attribute, so such a call returns an empty array.
            /// </summary>
            public static string[] GetAllClaimTypes(Type onlyForAttributeType = null) => BrinovioClaims.GetPropertyValuesFor(typeof(Profile), onlyForAttributeType);
        }

        public static class Balances
        {
            const string UriPrefix = "http://brinovio.tn/Balances/";
            public static string Privilege => UriPrefix + "Privilege";
            public static string ViewAllowedPoint => UriPrefix + "ViewAllowedPoint";
            public static string EditAllowedPoint => UriPrefix + "EditAllowedPoint";

            public static string[] GetAllClaimTypes() => BrinovioClaims.GetPropertyValuesFor(typeof(Balances));
        }

        public static class BillMoney
        {
            const string UriPrefix = "http://brinovio.tn/BillMoney/";
            public static string Privilege => UriPrefix + "Privilege";
            public static string AllowedOST => UriPrefix + "AllowedOST";
            public static string[] GetAllClaimTypes() => BrinovioClaims.GetPropertyValuesFor(typeof(BillMoney));
        }

        public static class MessageService
        {
            const string UriPrefix = "http://brinovio.tn/Messages/";
            public static string Privilege => UriPrefix + "Privilege";
            public static string[] GetAllClaimTypes() => BrinovioClaims.GetPropertyValuesFor(typeof(MessageService));
        }

        public static class Orem
        {
            const string UriPrefix = "http://brinovio.tn/Orem/";
            public static string AllowedGTP => UriPrefix + "AllowedGTP";
            public static string[] GetAllClaimTypes() => BrinovioClaims.GetPropertyValuesFor(typeof(Orem));
        }
    }
}
