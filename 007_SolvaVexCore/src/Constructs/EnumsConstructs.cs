/*
 * Declares two plain enums, a scaling choice between fitting and overflowing content, and an
 * authorization kind.
 */
using System;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Constructs
{
    [Serializable()]
    public enum ScalingMode
    {
        FitContent,
        Overflow
    }

    public enum AuthorizationType
    {
        Basic_User,
        Windows_Authentication,
        Windows_Current_User
    }
}
