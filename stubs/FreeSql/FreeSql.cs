// Stands in for FreeSql, which no registry here serves. It holds only the members the program
// calls and hands the database work on to Mono's SQLite ADO.NET provider.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace FreeSql
{
    public enum DataType
    {
        Sqlite,
    }

    public interface IFreeSql
    {
        ISelect<T1> Select<T1>() where T1 : class;
    }

    public interface ISelect<T1>
    {
        ISelect<T1> WithSql(string sql);

        List<TReturn> ToList<TReturn>(string field);
    }

    public class FreeSqlBuilder
    {
        private string _connectionString;

        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString)
        {
            // The data type is ignored and every build uses SQLite, whereas FreeSql picks its
            // provider from it.
            this._connectionString = connectionString;
            return this;
        }

        public IFreeSql Build()
        {
            return new SqliteFreeSql(this._connectionString);
        }
    }

    internal class SqliteFreeSql : IFreeSql
    {
        private readonly string _connectionString;

        public SqliteFreeSql(string connectionString)
        {
            this._connectionString = connectionString;
        }

        public ISelect<T1> Select<T1>() where T1 : class
        {
            return new SqliteSelect<T1>(this._connectionString);
        }
    }

    internal class SqliteSelect<T1> : ISelect<T1>
    {
        private readonly string _connectionString;
        private string _sql;

        public SqliteSelect(string connectionString)
        {
            this._connectionString = connectionString;
        }

        public ISelect<T1> WithSql(string sql)
        {
            this._sql = sql;
            return this;
        }

        /// <summary>
        /// Reads the given fields of the WithSql query and puts each column into the property of
        /// the same name, converted to that property's type.
        /// </summary>
        public List<TReturn> ToList<TReturn>(string field)
        {
            List<TReturn> list = new List<TReturn>();
            using (DbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
            {
                connection.ConnectionString = this._connectionString;
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = $"SELECT {field} FROM ({this._sql}) a";
                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        PropertyInfo[] properties = Enumerable.Range(0, reader.FieldCount).Select(i => typeof(TReturn).GetProperty(reader.GetName(i))).ToArray();
                        while (reader.Read())
                        {
                            TReturn item = Activator.CreateInstance<TReturn>();
                            for (int i = 0; i < properties.Length; i++)
                            {
                                properties[i].SetValue(item, Convert.ChangeType(reader.GetValue(i), properties[i].PropertyType));
                            }
                            list.Add(item);
                        }
                    }
                }
            }
            return list;
        }
    }
}
