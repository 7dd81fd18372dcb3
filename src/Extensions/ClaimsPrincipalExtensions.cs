using System;
using System.Security.Claims;
using BRINOVIO.Common.Enums;

namespace BRINOVIO.Common.Extensions
{
    public static class ClaimsPrincipalExtensions
    {
        public static string GetUserEmail(this ClaimsPrincipal principal)
            => principal.FindFirst(BrinovioClaims.Profile.Email)?.Value;

        /// <summary>
        /// Идентификатор пользователя из claim "sub"; null, если его нет или он не Guid.
        /// </summary>
        public static Guid? GetUserGUID(this ClaimsPrincipal principal)
            => Guid.TryParse(principal.FindFirst("sub")?.Value, out var guid) ? guid : null;
    }
}
