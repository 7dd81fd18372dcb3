/*
 * Builds query filters as expression trees that can be combined. Each And, AndNot, Or, OrNot or
 * Not call merges the operands' expression bodies into a new composite whose constructor stores
 * one lambda, so the result can go to a LINQ provider as an Expression or be compiled for an
 * in-memory check. The static helpers give a match-all start, its negation, and an OR fold over a
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace BRINOVIO.Common.Specification
{
    public static class LinqSpecification
    {
        public static ILinqSpecification<T> Any<T>() => new LinqTrueSpecification<T>();

        /// <summary>
        /// Negating the always-true spec gives a lambda whose body is Not(true), which matches no
        /// candidate.
        /// </summary>
        public static ILinqSpecification<T> None<T>() => Any<T>().Not();
     
        public static ILinqSpecification<T> AnyOf<P, T>(IEnumerable<P> items, Func<P, ILinqSpecification<T>> construct)
        {
            // Starting from None keeps the fold neutral: for items {a, b} the result is Not(true)
            // OR construct(a) OR construct(b), true when either matches. Null or empty items, or a
            // null construct, return None, which matches nothing.
            var result = None<T>();
            if (construct != null && items != null && items.Any())
            {
                foreach (P item in items)
                {
                    result = result.Or(construct(item));
                }
            }
            return result;
        }
        
    }

    public abstract class LinqSpecification<T> : CompositeSpecification<T>, ILinqSpecification<T>
    {
        public abstract Expression<Func<T, bool>> AsExpression();

        /// <summary>
        /// Compiles the expression again on every call, so each check pays the compilation cost.
        /// </summary>
        public override bool IsSatisfiedBy(T candidate) => AsExpression().Compile().Invoke(candidate);
       
        public ILinqSpecification<T> And(ILinqSpecification<T> other) => new LinqAndSpecification<T>(this, other);

        public ILinqSpecification<T> AndNot(ILinqSpecification<T> other) => new LinqAndNotSpecification<T>(this, other);

        public ILinqSpecification<T> Or(ILinqSpecification<T> other) => new LinqOrSpecification<T>(this, other);

        public ILinqSpecification<T> OrNot(ILinqSpecification<T> other) => new LinqOrNotSpecification<T>(this, other);

        public ILinqSpecification<T> Not() => new LinqNotSpecification<T>(this);
    }


    internal class LinqCompositeSpecification<T> : LinqSpecification<T>
    {
        Expression<Func<T, bool>> _compositeExpressionSave;

        /// <summary>
        /// The operands' bodies still refer to their own lambda parameters; the merged body is
        /// visited by a ParameterReplacer built on one fresh parameter, and the stored lambda
        /// declares that same parameter.
        /// </summary>
        protected Expression CompositeExpression { set {

                var paramExpr = Expression.Parameter(typeof(T));
                var exprBody = new ParameterReplacer(paramExpr).Visit(value);
               
                _compositeExpressionSave = Expression.Lambda<Func<T, bool>>(exprBody, paramExpr);
            } }

        /// <summary>
        /// Returns the lambda saved by the constructor; a subclass that never assigns
        /// CompositeExpression returns null.
        /// </summary>
        public override Expression<Func<T, bool>> AsExpression() => _compositeExpressionSave;
    }

    internal class LinqAndSpecification<T> : LinqCompositeSpecification<T>
    {
        public LinqAndSpecification(ILinqSpecification<T> left, ILinqSpecification<T> right)
        {
            // AndAlso and OrElse short-circuit, so the right operand is evaluated only when the
            // left one does not already decide the result.
            CompositeExpression = Expression.AndAlso(left.AsExpression().Body, right.AsExpression().Body);
        }
    }

    internal class LinqAndNotSpecification<T> : LinqCompositeSpecification<T>
    {
        public LinqAndNotSpecification(ILinqSpecification<T> left, ILinqSpecification<T> right)
        {
            CompositeExpression = Expression.AndAlso(left.AsExpression().Body, Expression.Not(right.AsExpression().Body));
        }
    }

    internal class LinqOrSpecification<T> : LinqCompositeSpecification<T>
    {
        public LinqOrSpecification(ILinqSpecification<T> left, ILinqSpecification<T> right)
        {
            CompositeExpression = Expression.OrElse(left.AsExpression().Body, right.AsExpression().Body);
        }
    }

    internal class LinqOrNotSpecification<T> : LinqCompositeSpecification<T>
    {
        public LinqOrNotSpecification(ILinqSpecification<T> left, ILinqSpecification<T> right)
        {
            CompositeExpression = Expression.OrElse(left.AsExpression().Body, Expression.Not(right.AsExpression().Body));
        }
    }


    internal class LinqNotSpecification<T> : LinqCompositeSpecification<T>
    {
        public LinqNotSpecification(ILinqSpecification<T> left)
        {
            CompositeExpression = Expression.Not(left.AsExpression().Body);
        }
    }

    internal class LinqTrueSpecification<T> : LinqSpecification<T>
    {
        public override Expression<Func<T, bool>> AsExpression()
        {
            return  t => true;
        }
    }

}
