using System;
using UnityEngine;

namespace ValviLix.UnityDatabase.Tables
{
    /// <summary>
    /// A table asset; RecordType names the records it holds.
    /// </summary>
    public abstract class ScriptableObjectTable : ScriptableObject
    {
        public abstract Type RecordType { get; }
    }
}
