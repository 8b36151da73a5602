/*
 * Declares a data type and Drop(data, index), whose index defaults to -1.
 */
using System;

namespace VALRADOR.Expression.Behaviors
{
    public interface IDropable
    {
        Type DataType { get; }
        void Drop(object data, int index=-1);
    }
}
