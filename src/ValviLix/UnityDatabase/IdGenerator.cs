/*
 * Defines the constant INVALID_ID with the value -1; record ids are ints, as in
 * IRuntimeDatabase.GetRecord.
 */
using UnityEngine;

namespace ValviLix.UnityDatabase
{
    public static class IdGenerator
    {
        public const int INVALID_ID = -1;
    }
}
