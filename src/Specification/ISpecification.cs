/*
 * A test of one candidate; the composite base leaves IsSatisfiedBy abstract for each subclass.
 */
namespace BRINOVIO.Common.Specification
{
    public interface ISpecification<T>
    {
        bool IsSatisfiedBy(T candidate);
    }

    public abstract class CompositeSpecification<T> : ISpecification<T>
    {
        public abstract bool IsSatisfiedBy(T candidate);
    }
}
