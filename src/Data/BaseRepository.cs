/*
 * Base for the SQLite repositories, each of which opens a fresh connection per call from the
 * configured connection string. The static constructor replaces Dapper's Guid mapping so Guids are
 * written and read as text. CreateDatabase runs the schema script in Data under the working
 * directory when no Company table exists.
 */
using System;
using System.Data;
using System.IO;
using Dapper;
using Jalrono.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Options;

namespace Jalrono.Data
{
    public class BaseRepository
    {
        protected readonly IOptions<AppSettings> settings;

        static BaseRepository()
        {
            // Removing the built-in maps lets the text handler below take over for both Guid and
            // Guid?.
            SqlMapper.RemoveTypeMap(typeof(Guid));
            SqlMapper.RemoveTypeMap(typeof(Guid?));
            SqlMapper.AddTypeHandler(new GuidHandler());
        }

        public BaseRepository(IOptions<AppSettings> settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Each access creates a new, unopened connection; callers dispose it with using, and
        /// Dapper opens it as needed.
        /// </summary>
        protected IDbConnection Connection => new SqliteConnection(settings.Value.ConnectionString);

        /// <summary>
        /// Applies Data/schema.sql when its tables are missing.
        /// </summary>
        public static void CreateDatabase(string connectionString)
        {
            using (var db = new SqliteConnection(connectionString))
            {
                // Only an object named Company is probed; if it exists, the whole script is
                // skipped.
                if (db.ExecuteScalar<long>("SELECT count(*) FROM sqlite_master WHERE name = 'Company'") == 0)
                {
                    db.Execute(File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "Data", "schema.sql")));
                }
            }
        }

        private class GuidHandler : SqlMapper.TypeHandler<Guid>
        {
            public override void SetValue(IDbDataParameter parameter, Guid value) => parameter.Value = value.ToString();

            /// <summary>
            /// Parse requires the column to hold text; any other stored type fails the cast.
            /// </summary>
            public override Guid Parse(object value) => Guid.Parse((string)value);
        }
    }
}
