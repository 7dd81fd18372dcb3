/*
 * Contract for an item exposing a settable collection of typed children.
 */
using System.Collections.Generic;

namespace BRINOVIO.Common.Interfaces
{
    public interface IFlatable<T>
    {
        ICollection<T> Children { get; set;  }
    }
}
