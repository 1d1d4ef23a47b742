using UnityEngine;

namespace ValviLix.UnityDatabase.Tables
{
    /// <summary>
    /// A table asset, loaded from Resources under its type's name.
    /// </summary>
    public abstract class ScriptableObjectTable : ScriptableObject
    {
    }
}
