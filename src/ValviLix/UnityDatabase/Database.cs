/*
 * Finds and caches record tables in two steps. GetTable maps a record type to a concrete table
 * class found by reflection. LoadTable turns that class into a loaded asset. Both dictionaries
 * remember their answers, so each type is scanned and loaded at most once per Database instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ValviLix.UnityDatabase.Records;
using ValviLix.UnityDatabase.Tables;

namespace ValviLix.UnityDatabase
{
    /// <summary>
    /// Tables are assets in Resources named after their table type, loaded once per run on first
    /// use; the same record objects are handed out on every call.
    /// </summary>
    public sealed class Database : IRuntimeDatabase
    {
        private static Database runtimeInstance;

        private readonly Dictionary<Type, ScriptableObjectTable> tables = new Dictionary<Type, ScriptableObjectTable>();
        private readonly Dictionary<Type, Type> tableTypes = new Dictionary<Type, Type>();

        public static IRuntimeDatabase RuntimeInstance
        {
            get { return runtimeInstance ?? (runtimeInstance = new Database()); }
        }

        public ITable<TRecord> GetTable<TRecord>() where TRecord : IRecord
        {
            Type tableType;
            if (!tableTypes.TryGetValue(typeof(TRecord), out tableType))
            {
                // Only the record type's own assembly is scanned; if several classes match,
                // FirstOrDefault takes whichever GetTypes lists first.
                tableType = typeof(TRecord).Assembly.GetTypes()
                    .FirstOrDefault(t => !t.IsAbstract && typeof(ScriptableObjectTable).IsAssignableFrom(t) && typeof(ITable<TRecord>).IsAssignableFrom(t));
                // A failed lookup is cached as null too, so the scan isn't repeated and later
                // calls keep returning null.
                tableTypes[typeof(TRecord)] = tableType;
            }
            return tableType == null ? null : (ITable<TRecord>)LoadTable(tableType);
        }

        public TRecord GetRecord<TRecord>(int recordId) where TRecord : IRecord
        {
            var table = GetTable<TRecord>();
            // Linear search by Id; a missing table or id gives default(TRecord), which is null for
            // class records.
            return table == null ? default(TRecord) : table.Records.FirstOrDefault(r => r.Id == recordId);
        }

        public TTable GetTableDirectly<TTable>() where TTable : ScriptableObjectTable
        {
            return (TTable)LoadTable(typeof(TTable));
        }

        private ScriptableObjectTable LoadTable(Type tableType)
        {
            ScriptableObjectTable table;
            if (!tables.TryGetValue(tableType, out table))
            {
                table = (ScriptableObjectTable)Resources.Load(tableType.Name, tableType);
                if (table == null)
                {
                    Debug.LogError(string.Format("Table {0} isn't found in Resources.", tableType.Name));
                    // The empty instance is cached like a loaded asset, so the error is logged
                    // once per table type and callers get a table instead of null.
                    table = (ScriptableObjectTable)ScriptableObject.CreateInstance(tableType);
                }
                tables[tableType] = table;
            }
            return table;
        }
    }
}
