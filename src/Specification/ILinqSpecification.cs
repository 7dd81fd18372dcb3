/*
 * Extends a specification with a LINQ expression form for use in queryable filters, and with
 * combinators that merge another specification with this one, or negate this one, into a new
 * ILinqSpecification.
 */
using System;
using System.Linq.Expressions;

namespace BRINOVIO.Common.Specification
{
    public interface ILinqSpecification<T> : ISpecification<T>
    {
        Expression<Func<T, bool>> AsExpression();
        ILinqSpecification<T> And(ILinqSpecification<T> other);
        ILinqSpecification<T> AndNot(ILinqSpecification<T> other);
        ILinqSpecification<T> Or(ILinqSpecification<T> other);
        ILinqSpecification<T> OrNot(ILinqSpecification<T> other);
        ILinqSpecification<T> Not();
    }
}
