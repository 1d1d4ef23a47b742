/*
 * Read access to a runtime database: tables by record type, single records by integer id, or a
 * ScriptableObjectTable subtype fetched directly by its own type.
 */
using ValviLix.UnityDatabase.Records;
using ValviLix.UnityDatabase.Tables;

namespace ValviLix.UnityDatabase
{
    public interface IRuntimeDatabase
    { 
        ITable<TRecord> GetTable<TRecord>() where TRecord : IRecord;

        TRecord GetRecord<TRecord>(int recordId) where TRecord : IRecord;

        TTable GetTableDirectly<TTable>() where TTable : ScriptableObjectTable;
    }
}
