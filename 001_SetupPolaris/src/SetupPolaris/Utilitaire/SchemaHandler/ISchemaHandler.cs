/*
 * Contract for filling InfoTables from a connection's schema, returning success.
 */
using System.Data;
using SetupPolaris.Utilitaire.RepCommon;

namespace SetupPolaris.Utilitaire.SchemaHandler
{
    public interface ISchemaHandler
    {
        bool ComputeSchema(ref InfoTables infoTables, IDbConnection Connection);
    }
}
