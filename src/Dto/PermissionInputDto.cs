/*
 * Holds lists of organisation and entity IDs, an entity kind drawn from any enum type, and a date,
 * as permission input.
 */
using System;
using System.Collections.Generic;

namespace BRINOVIO.Common.Dto
{
    public class PermissionInputDto<TEnum>
    where TEnum: Enum
    {
        public List<long> AllowedOrgs { get; set; }
        public TEnum EntityType { get; set; }
        public List<long> EntityIDs { get; set; }
        public DateTime OnDate { get; set; }
    }
}
