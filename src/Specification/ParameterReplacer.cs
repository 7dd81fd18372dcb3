using System.Linq.Expressions;

namespace BRINOVIO.Common.Specification
{
    /// <summary>
    /// Puts one parameter in place of every parameter of its type, so the bodies of several
    /// lambdas can stand in one lambda.
    /// </summary>
    internal class ParameterReplacer : ExpressionVisitor
    {
        private readonly ParameterExpression _parameter;

        public ParameterReplacer(ParameterExpression parameter)
        {
            _parameter = parameter;
        }

        protected override Expression VisitParameter(ParameterExpression node)
            => node.Type == _parameter.Type ? _parameter : base.VisitParameter(node);
    }
}
