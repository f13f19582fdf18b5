using System.Configuration;

using FreeSql;

namespace Garretor.Dispenser
{
    public sealed class GlobalManager
    {
        public static GlobalManager Instance { get; } = new GlobalManager();

        /// <summary>
        /// Built once from the "Dispenser" connection string of App.config.
        /// </summary>
        public IFreeSql FreeSql { get; } = new FreeSqlBuilder()
            .UseConnectionString(DataType.Sqlite, ConfigurationManager.ConnectionStrings["Dispenser"].ConnectionString)
            .Build();

        private GlobalManager()
        {
        }
    }
}
