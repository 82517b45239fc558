// Stand-in for SQLiteNetExtensions (not served): the ForeignKey and ManyToOne attributes, and
// UpdateWithChildren and GetChildren over the ManyToOne foreign keys. A ManyToOne property is an
// [Ignore] for sqlite-net, so only its key column is stored.
using System;
using System.Linq;
using System.Reflection;
using SQLite.Net;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class ForeignKeyAttribute : Attribute
	{
		public Type ForeignType { get; private set; }

		public ForeignKeyAttribute(Type foreignType)
		{
			ForeignType = foreignType;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class ManyToOneAttribute : SQLite.IgnoreAttribute
	{
		public string ForeignKey { get; private set; }

		public ManyToOneAttribute(string foreignKey = null)
		{
			ForeignKey = foreignKey;
		}
	}
}

namespace SQLiteNetExtensions.Extensions
{
	public static class WriteOperations
	{
		/// <summary>
		/// Writes the Id of each ManyToOne object into its foreign key, then updates the row.
		/// </summary>
		public static void UpdateWithChildren(this SQLiteConnection conn, object element)
		{
			foreach (var relation in Relations(element.GetType()))
			{
				var child = relation.Item1.GetValue(element);
				if (child != null)
				{
					relation.Item2.SetValue(element, Key(child.GetType()).GetValue(child));
				}
			}
			conn.Update(element);
		}

		/// <summary>
		/// Loads each ManyToOne object back by its foreign key; one level deep.
		/// </summary>
		public static void GetChildren<T>(this SQLiteConnection conn, T element)
		{
			foreach (var relation in Relations(element.GetType()))
			{
				relation.Item1.SetValue(element, conn.Find(relation.Item2.GetValue(element), relation.Item1.PropertyType));
			}
		}

		static PropertyInfo Key(Type type)
		{
			return type.GetRuntimeProperties().First(p => p.GetCustomAttribute<SQLite.Net.Attributes.PrimaryKeyAttribute>() != null);
		}

		// Each ManyToOne property with its key: the one it names, else the ForeignKey to its type.
		static Tuple<PropertyInfo, PropertyInfo>[] Relations(Type type)
		{
			var properties = type.GetRuntimeProperties().ToList();
			return properties.Where(p => p.GetCustomAttribute<ManyToOneAttribute>() != null).Select(p =>
			{
				var name = p.GetCustomAttribute<ManyToOneAttribute>().ForeignKey;
				var key = name != null ? properties.First(k => k.Name == name)
					: properties.First(k => k.GetCustomAttribute<ForeignKeyAttribute>()?.ForeignType == p.PropertyType);
				return Tuple.Create(p, key);
			}).ToArray();
		}
	}
}
