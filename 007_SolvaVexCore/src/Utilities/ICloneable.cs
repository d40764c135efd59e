/*
 * Generic cloning contract whose Clone returns T directly, so callers need no cast.
 */
using System;

namespace SolvaVex.Core.Utilities
{
    public interface ICloneable<T>
    {
        T Clone();
    }
}
