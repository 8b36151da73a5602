/*
 * Declares a data type, an AllowDrag flag and a Remove operation.
 */
using System;

namespace VALRADOR.Expression.Behaviors
{
    public interface IDragable
    {
        Type DataType { get; }
        void Remove(object item);
        bool AllowDrag { get; }
    }
}
