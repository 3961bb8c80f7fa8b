/*
 * The local points database: a SQLite file beside the program (ValdaRio.db), read and written
 * through Dapper. Every call opens its own connection, which creates the tables on first use:
 * Extcredits holds the points per group (ExternalId) and account (QQ) in the columns
 * Extcredits0..Extcredits9, ValdaRioMessage holds the stored official notices. A points column is
 * named by its number; a sort column by its name, or by E0..E9 for Extcredits0..Extcredits9.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dapper
{
	public static class ValdaRioDb
	{
		private const string CreateTables =
			"CREATE TABLE IF NOT EXISTS Extcredits (" +
			"Id INTEGER PRIMARY KEY AUTOINCREMENT, ExternalId INTEGER NOT NULL DEFAULT 0, QQ INTEGER NOT NULL DEFAULT 0, " +
			"Extcredits0 INTEGER NOT NULL DEFAULT 0, Extcredits1 INTEGER NOT NULL DEFAULT 0, Extcredits2 INTEGER NOT NULL DEFAULT 0, " +
			"Extcredits3 INTEGER NOT NULL DEFAULT 0, Extcredits4 INTEGER NOT NULL DEFAULT 0, Extcredits5 INTEGER NOT NULL DEFAULT 0, " +
			"Extcredits6 INTEGER NOT NULL DEFAULT 0, Extcredits7 INTEGER NOT NULL DEFAULT 0, Extcredits8 INTEGER NOT NULL DEFAULT 0, " +
			"Extcredits9 INTEGER NOT NULL DEFAULT 0);" +
			"CREATE TABLE IF NOT EXISTS ValdaRioMessage (Id INTEGER PRIMARY KEY, Title TEXT, Content TEXT, AddTime TEXT);";

		private static readonly string[] SortColumns =
		{
			"Id", "ExternalId", "QQ",
			"Extcredits0", "Extcredits1", "Extcredits2", "Extcredits3", "Extcredits4",
			"Extcredits5", "Extcredits6", "Extcredits7", "Extcredits8", "Extcredits9"
		};

		static ValdaRioDb()
		{
			SQLitePCL.Batteries_V2.Init();
		}

		/// <summary>The database file; tests point it at a temporary file.</summary>
		public static string DataSource { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValdaRio.db");

		private static SqliteConnection Open()
		{
			var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DataSource }.ToString());
			connection.Open();
			connection.Execute(CreateTables);
			return connection;
		}

		/// <summary>Number of point records.</summary>
		public static long GetExtcreditsCount()
		{
			using (var connection = Open())
				return connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Extcredits");
		}

		/// <summary>Number of point records of the given groups (with <paramref name="outside"/>, of all other groups).</summary>
		public static long GetExtcreditsCount(List<long> eids, bool outside = false)
		{
			using (var connection = Open())
				return connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Extcredits WHERE ExternalId " + (outside ? "NOT IN" : "IN") + " @eids", new { eids });
		}

		/// <summary>Deletes the point records of the given groups (with <paramref name="outside"/>, of all other groups) and returns how many went.</summary>
		public static int DeleteExtcredits(List<long> eids, bool outside = false)
		{
			using (var connection = Open())
				return connection.Execute("DELETE FROM Extcredits WHERE ExternalId " + (outside ? "NOT IN" : "IN") + " @eids", new { eids });
		}

		/// <summary>
		/// One page (from 1) of point records, ordered by the sort column ("asc" or "desc", any
		/// case); an unknown sort column orders by Id.
		/// </summary>
		public static List<Extcredits> GetExtcreditsPage(string sort, string order, int page, int size)
		{
			if (sort != null && sort.Length == 2 && sort[0] == 'E')
				sort = "Extcredits" + sort[1];
			string column = SortColumns.Contains(sort) ? sort : "Id";
			string direction = string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase) ? "ASC" : "DESC";
			using (var connection = Open())
				return connection.Query<Extcredits>("SELECT * FROM Extcredits ORDER BY " + column + " " + direction + " LIMIT @size OFFSET @offset",
					new { size, offset = (page - 1) * size }).ToList();
		}

		/// <summary>Sets points column <paramref name="type"/> to 0 in every record; returns the records changed.</summary>
		public static int ClearExtcredits(long type)
		{
			using (var connection = Open())
				return connection.Execute("UPDATE Extcredits SET Extcredits" + type + " = 0");
		}

		/// <summary>Copies points column <paramref name="source"/> into column <paramref name="target"/> in every record; returns the records changed.</summary>
		public static int CopyExtcredits(int source, long target)
		{
			using (var connection = Open())
				return connection.Execute("UPDATE Extcredits SET Extcredits" + target + " = Extcredits" + source);
		}

		/// <summary>
		/// Adds <paramref name="value"/> points in column <paramref name="type"/> to every record of
		/// the account, making a record outside any group (ExternalId 0) when it has none; returns
		/// the account's new points in that column (the highest, when it has several records).
		/// </summary>
		public static long UpdateExtcredits(long qq, long type, long value)
		{
			string column = "Extcredits" + type;
			using (var connection = Open())
			{
				if (connection.Execute("UPDATE Extcredits SET " + column + " = " + column + " + @value WHERE QQ = @qq", new { qq, value }) == 0)
					connection.Execute("INSERT INTO Extcredits (ExternalId, QQ, " + column + ") VALUES (0, @qq, @value)", new { qq, value });
				return connection.ExecuteScalar<long>("SELECT MAX(" + column + ") FROM Extcredits WHERE QQ = @qq", new { qq });
			}
		}

		/// <summary>The stored notice with the highest Id, or null when none is stored.</summary>
		public static ValdaRioMessage GetValdaRioMessage()
		{
			using (var connection = Open())
				return connection.QueryFirstOrDefault<ValdaRioMessage>("SELECT * FROM ValdaRioMessage ORDER BY Id DESC LIMIT 1");
		}
	}
}
