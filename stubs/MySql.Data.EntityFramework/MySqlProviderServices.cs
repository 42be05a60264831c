// STAND-IN: a small replacement for the EF6 provider for MySQL (the MySql.Data.EntityFramework
// package), which no registry here serves. It turns EF's command trees into MySQL SQL for the
// query, insert and update shapes the web app produces (see SqlGenerator) and hands every
// connection, command and reader to MySql.Data.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    public sealed class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new MySqlCommand();
            new SqlGenerator(command).Generate(commandTree);
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "5.7";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }
    }
}
