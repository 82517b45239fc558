// Stand-in for SQLite.Net-PCL (not served): the connection, the platform interface and the
// attributes that GameEngine uses. The database work is handed on to sqlite-net-pcl, which
// recognises only its own [PrimaryKey]/[AutoIncrement], so each mapping is built from the flags
// that these attributes give.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite.Net.Interop;

namespace SQLite.Net.Interop
{
	public interface ISQLitePlatform
	{
	}
}

namespace SQLite.Net.Platform.XamarinAndroid
{
	public class SQLitePlatformAndroid : ISQLitePlatform
	{
	}
}

namespace SQLite.Net.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class PrimaryKeyAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class AutoIncrementAttribute : Attribute
	{
	}
}

namespace SQLite.Net
{
	public class SQLiteConnection
	{
		readonly SQLite.SQLiteConnection db;

		public SQLiteConnection(ISQLitePlatform platform, string databasePath)
		{
			db = new SQLite.SQLiteConnection(databasePath);
		}

		// The first mapping of a type is kept by sqlite-net, so it is made here with the key flags.
		internal SQLite.TableMapping Map(Type type)
		{
			var flags = SQLite.CreateFlags.None;
			var key = type.GetRuntimeProperties().FirstOrDefault(p => p.GetCustomAttribute<Attributes.PrimaryKeyAttribute>() != null);
			if (key != null)
			{
				flags = SQLite.CreateFlags.ImplicitPK;
				if (key.GetCustomAttribute<Attributes.AutoIncrementAttribute>() != null)
					flags |= SQLite.CreateFlags.AutoIncPK;
			}
			return db.GetMapping(type, flags);
		}

		public int CreateTable<T>()
		{
			Map(typeof(T));
			return (int)db.CreateTable(typeof(T));
		}

		public int Insert(object obj)
		{
			Map(obj.GetType());
			return db.Insert(obj);
		}

		public int Update(object obj)
		{
			Map(obj.GetType());
			return db.Update(obj);
		}

		public List<T> Query<T>(string query, params object[] args) where T : new()
		{
			Map(typeof(T));
			return db.Query<T>(query, args);
		}

		public void Close()
		{
			db.Close();
		}

		internal object Find(object key, Type type)
		{
			return db.Find(key, Map(type));
		}
	}
}
