/*
 * Base record whose id is kept by Unity serialization, read-only to code, and starts as
 * IdGenerator.INVALID_ID.
 */
using System;
using UnityEngine;

namespace ValviLix.UnityDatabase.Records
{
    [Serializable]
    public abstract class BaseRecord : IRecord
    {
        [SerializeField]
        private int id = IdGenerator.INVALID_ID;

        public int Id
        {
            get { return id; }
        }
    }
}
