// Stand-in for System.Data.Linq (LINQ to SQL over SQL CE on the phone): the same classes, storing
// in SQLite through Microsoft.Data.Sqlite. "isostore:/NAME" is the file isostore/NAME under the
// current directory. Not the real library: only the members that the app calls.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace System.Data.Linq.Mapping
{
    public enum AutoSync { Default, OnInsert = 3 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }

        public bool IsDbGenerated { get; set; }

        public string DbType { get; set; }

        public bool CanBeNull { get; set; }

        public AutoSync AutoSync { get; set; }

        public bool IsVersion { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class AssociationAttribute : Attribute
    {
        public string Storage { get; set; }

        public string ThisKey { get; set; }

        public string OtherKey { get; set; }

        public bool IsForeignKey { get; set; }
    }
}

namespace System.Data.Linq
{
    // The type of the version columns; they are left empty here.
    public sealed class Binary { }

    public struct EntityRef<TEntity> where TEntity : class
    {
        public EntityRef(TEntity entity) { Entity = entity; }

        public TEntity Entity { get; set; }
    }

    public sealed class EntitySet<TEntity> : Collection<TEntity> where TEntity : class
    {
        private readonly Action<TEntity> onAdd;

        /// <summary>
        /// onRemove is dropped, so removing from this set calls nothing, whereas the real EntitySet
        /// calls it for each removed entity.
        /// </summary>
        public EntitySet(Action<TEntity> onAdd, Action<TEntity> onRemove) { this.onAdd = onAdd; }

        public void Assign(IEnumerable<TEntity> entitySource)
        {
            Clear();
            foreach (TEntity entity in entitySource) Add(entity);
        }

        protected override void InsertItem(int index, TEntity item)
        {
            base.InsertItem(index, item);
            onAdd(item);
        }
    }

    public sealed class Table<TEntity> : IEnumerable<TEntity> where TEntity : class
    {
        private readonly DataContext context;

        internal Table(DataContext context) { this.context = context; }

        public void InsertOnSubmit(TEntity entity) => context.Inserts.Add(entity);

        public void DeleteOnSubmit(TEntity entity) => context.Deletes.Add(entity);

        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            foreach (TSubEntity entity in entities) DeleteOnSubmit(entity);
        }

        /// <summary>
        /// Every enumeration runs SELECT * over the whole table, and later Where or First filters
        /// run in memory, whereas the real Table is IQueryable and translates such queries to SQL.
        /// </summary>
        public IEnumerator<TEntity> GetEnumerator() => context.Query(typeof(TEntity), null, null).Cast<TEntity>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DataContext : IDisposable
    {
        private readonly string file;
        private readonly List<Type> tables = new List<Type>();
        private readonly Dictionary<(Type, object), object> tracked = new Dictionary<(Type, object), object>();
        internal readonly List<object> Inserts = new List<object>();
        internal readonly List<object> Deletes = new List<object>();
        private SqliteConnection connection;
        private SqliteTransaction transaction;

        public DataContext(string fileOrConnection)
        {
            string source = new SqliteConnectionStringBuilder(fileOrConnection).DataSource;
            file = Path.GetFullPath(source.StartsWith("isostore:/") ? Path.Combine("isostore", source.Substring(10)) : source);
            foreach (FieldInfo field in GetType().GetFields().Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Table<>)))
            {
                field.SetValue(this, Activator.CreateInstance(field.FieldType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this }, null));
                tables.Add(field.FieldType.GetGenericArguments()[0]);
            }
        }

        public bool DatabaseExists() => File.Exists(file);

        public void CreateDatabase()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Columns get no declared type: DbType, CanBeNull and IsDbGenerated are not read, and
            // the key always becomes INTEGER PRIMARY KEY AUTOINCREMENT, unlike the real
            // CreateDatabase, which uses the mapping's DbType.
            foreach (Mapping map in tables.Select(Mapping.Of))
                Execute("CREATE TABLE " + map.Table + " (" + string.Join(", ", map.Columns.Select(c => c.Name + (c == map.Key ? " INTEGER PRIMARY KEY AUTOINCREMENT" : ""))) + ")");
        }

        // Deletes, then inserts with the generated key written back, then updates every entity
        // that this context tracks; all in one transaction.
        public void SubmitChanges()
        {
            Connect();
            using (transaction = connection.BeginTransaction())
            {
                foreach (object entity in Deletes)
                {
                    Mapping map = Mapping.Of(entity.GetType());
                    object key = Mapping.Get(map.Key, entity);
                    Execute("DELETE FROM " + map.Table + " WHERE " + map.Key.Name + " = $p0", key);
                    tracked.Remove((map.Type, key));
                }
                foreach (object entity in Inserts)
                {
                    Mapping map = Mapping.Of(entity.GetType());
                    List<MemberInfo> columns = map.Columns.Where(c => c != map.Key).ToList();
                    object key = Execute("INSERT INTO " + map.Table + " (" + string.Join(", ", columns.Select(c => c.Name)) + ") VALUES ("
                        + string.Join(", ", columns.Select((c, i) => "$p" + i)) + ") RETURNING " + map.Key.Name, columns.Select(c => Mapping.Get(c, entity)).ToArray());
                    Mapping.Set(map.Key, entity, key);
                    tracked[(map.Type, Mapping.Get(map.Key, entity))] = entity;
                }
                // Every tracked entity is updated whether or not it changed, and version columns
                // are not compared, whereas the real SubmitChanges writes only changed members and
                // reports conflicts.
                foreach (object entity in tracked.Values)
                {
                    Mapping map = Mapping.Of(entity.GetType());
                    List<MemberInfo> columns = map.Columns.Where(c => c != map.Key).Append(map.Key).ToList();
                    Execute("UPDATE " + map.Table + " SET " + string.Join(", ", columns.SkipLast(1).Select((c, i) => c.Name + " = $p" + i))
                        + " WHERE " + map.Key.Name + " = $p" + (columns.Count - 1), columns.Select(c => Mapping.Get(c, entity)).ToArray());
                }
                transaction.Commit();
            }
            transaction = null;
            Inserts.Clear();
            Deletes.Clear();
        }

        // The rows of a table, or those whose column equals the value: one instance per row, each
        // EntityRef filled from its association's keys.
        internal List<object> Query(Type type, string column, object value)
        {
            Mapping map = Mapping.Of(type);
            var rows = new List<object>();
            var read = new List<object>();
            Connect();
            using (SqliteCommand command = Command("SELECT * FROM " + map.Table + (column == null ? "" : " WHERE " + column + " = $p0"), value))
            using (SqliteDataReader reader = command.ExecuteReader())
                while (reader.Read())
                {
                    object key = Mapping.Read(reader, map.Key);
                    if (!tracked.TryGetValue((type, key), out object entity))
                    {
                        entity = Activator.CreateInstance(type, true);
                        foreach (MemberInfo c in map.Columns) Mapping.Set(c, entity, Mapping.Read(reader, c));
                        tracked[(type, key)] = entity;
                        read.Add(entity);
                    }
                    rows.Add(entity);
                }
            foreach (object entity in read)
                foreach ((FieldInfo storage, MemberInfo thisKey, string otherKey) in map.References)
                {
                    Type other = storage.FieldType.GetGenericArguments()[0];
                    // Associations are loaded at once, one query per EntityRef, whereas the real
                    // EntityRef loads its entity when it is first read.
                    storage.SetValue(entity, Activator.CreateInstance(storage.FieldType, Query(other, otherKey, Mapping.Get(thisKey, entity)).FirstOrDefault()));
                }
            return rows;
        }

        public void Dispose() => connection?.Dispose();

        private void Connect()
        {
            if (connection != null) return;
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
            connection.Open();
        }

        private SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("$p" + i, values[i] ?? DBNull.Value);
            return command;
        }

        private object Execute(string sql, params object[] values)
        {
            Connect();
            using (SqliteCommand command = Command(sql, values)) return command.ExecuteScalar();
        }

        // How an entity class maps to its table: [Column] members, the key, the EntityRef associations.
        private sealed class Mapping
        {
            private static readonly Dictionary<Type, Mapping> Known = new Dictionary<Type, Mapping>();

            internal Type Type;
            internal string Table;
            internal List<MemberInfo> Columns;
            internal MemberInfo Key;
            internal List<(FieldInfo Storage, MemberInfo ThisKey, string OtherKey)> References = new List<(FieldInfo, MemberInfo, string)>();

            internal static Mapping Of(Type type)
            {
                if (Known.TryGetValue(type, out Mapping known)) return known;
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                // The table name is always the class name; this TableAttribute has no Name.
                var map = new Mapping { Type = type, Table = type.Name };
                map.Columns = type.GetMembers(all).Where(m => m.GetCustomAttribute<ColumnAttribute>() != null).ToList();
                map.Key = map.Columns.Single(m => m.GetCustomAttribute<ColumnAttribute>().IsPrimaryKey);
                foreach (MemberInfo member in type.GetMembers(all))
                {
                    AssociationAttribute association = member.GetCustomAttribute<AssociationAttribute>();
                    FieldInfo storage = association == null ? null : type.GetField(association.Storage, all);
                    if (storage != null && storage.FieldType.GetGenericTypeDefinition() == typeof(EntityRef<>))
                        map.References.Add((storage, type.GetMember(association.ThisKey, all)[0], association.OtherKey));
                }
                return Known[type] = map;
            }

            private static Type TypeOf(MemberInfo member) => member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;

            internal static object Get(MemberInfo member, object entity) => member is FieldInfo f ? f.GetValue(entity) : ((PropertyInfo)member).GetValue(entity);

            internal static void Set(MemberInfo member, object entity, object value)
            {
                value = value == null ? null : Convert.ChangeType(value, TypeOf(member), CultureInfo.InvariantCulture);
                if (member is FieldInfo f) f.SetValue(entity, value);
                else ((PropertyInfo)member).SetValue(entity, value);
            }

            internal static object Read(SqliteDataReader reader, MemberInfo column)
            {
                int i = reader.GetOrdinal(column.Name);
                if (reader.IsDBNull(i)) return null;
                return TypeOf(column) == typeof(DateTime) ? reader.GetDateTime(i) : reader.GetValue(i);
            }
        }
    }
}
