/*
 * Contract for a date range with required start SDate and nullable end EDate.
 */
using System;

namespace BRINOVIO.Common.Interfaces
{
    public interface IPeriod
    {
        DateTime SDate { get; set; }
        DateTime? EDate { get; set; }
    }
}
