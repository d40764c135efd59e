using System;
using System.Collections.Generic;

namespace SolvaVex.Core.Utilities
{
    /// <summary>
    /// Name/value dictionary used to bind user editable settings; each entry is a setting name and its value.
    /// </summary>
    [Serializable()]
    public class CustomDictionary : Dictionary<string, object>
    {
    }
}
