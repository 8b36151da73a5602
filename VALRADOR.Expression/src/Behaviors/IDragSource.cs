/*
 * Declares a read-write Value property of type object for implementers.
 */
namespace VALRADOR.Expression.Behaviors
{
    public interface IDragSource
    {
        object Value
        {
            get;
            set;
        }
    }
}
