/*
 * Table asset holding a Unity-serialized list of records, exposed only as an IEnumerable; Database
 * loads such assets by their type.
 */
using System.Collections.Generic;
using UnityEngine;
using ValviLix.UnityDatabase.Records;

namespace ValviLix.UnityDatabase.Tables
{
    public abstract class BaseTable<TRecord> : ScriptableObjectTable, ITable<TRecord> where TRecord : IRecord
    {
        [SerializeField]
        private List<TRecord> records = new List<TRecord>();

        public IEnumerable<TRecord> Records
        {
            get { return records; }
        }
    }
}
