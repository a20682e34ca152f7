// Stand-in for the SQLiteDatabase / SQLiteDatabaseReader wrapper over C#-SQLite: a real SQLite file through Sqlite3 (SQLitePCLRaw).
using System;
using System.Collections.Generic;
using SQLitePCL;

namespace Community.CsharpSqlite
{
	public class SQLiteDatabase
	{
		Sqlite3.sqlite3 db;

		public SQLiteDatabase() { }
		public SQLiteDatabase(string filename) { OpenDatabase(filename); }

		// The file is created when missing; an error throws and leaves the object closed.
		public void OpenDatabase(string filename)
		{
			CloseDatabase();
			Sqlite3.sqlite3 h = null;
			int rc = Sqlite3.sqlite3_open(filename, ref h);
			if (rc != Sqlite3.SQLITE_OK) throw new Exception("cannot open " + filename + ": " + raw.sqlite3_errstr(rc).utf8_to_string());
			db = h;
		}

		public void CloseDatabase()
		{
			if (db == null) return;
			Sqlite3.close(db);
			db = null;
		}

		public Sqlite3.sqlite3 Connection() { return db; }

		// Runs every statement of sql, in order; an error throws.
		public void ExecuteNonQuery(string sql)
		{
			if (db == null) throw new Exception("database is not open");
			if (Sqlite3.sqlite3_exec(db, sql, 0, 0, 0) != Sqlite3.SQLITE_OK) throw new Exception(Sqlite3.errmsg(db));
		}

		// Compiles the first statement of sql. A statement that can't be compiled (a missing table,
		// a file that is not a database) gives a reader with no rows whose binds and Execute do nothing.
		public SQLiteDatabaseReader ExecuteQuery(string sql)
		{
			if (db == null) throw new Exception("database is not open");
			Sqlite3.Vdbe vm = null;
			int rc = Sqlite3.sqlite3_prepare_v2(db, sql, -1, ref vm, 0);
			return new SQLiteDatabaseReader(db, rc == Sqlite3.SQLITE_OK ? vm : null);
		}
	}

	public class SQLiteDatabaseReader
	{
		readonly Sqlite3.sqlite3 db;
		Sqlite3.Vdbe vm;
		int nextBind = 1;
		readonly Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		internal SQLiteDatabaseReader(Sqlite3.sqlite3 db, Sqlite3.Vdbe vm) { this.db = db; this.vm = vm; }

		// Binds fill the statement's '?' parameters in order.
		public void BindText(string value) { if (vm != null) Sqlite3.sqlite3_bind_text(vm, nextBind++, value, -1, null); }
		public void BindDouble(double value) { if (vm != null) Sqlite3.sqlite3_bind_double(vm, nextBind++, value); }

		// Runs the statement to its end (for statements that return no rows).
		public void Execute()
		{
			if (vm == null) return;
			int rc;
			while ((rc = Sqlite3.sqlite3_step(vm)) == Sqlite3.SQLITE_ROW) { }
			if (rc != raw.SQLITE_DONE) throw new Exception(Sqlite3.errmsg(db));
		}

		// Steps to the next row and keeps its columns by name: INTEGER as int (long past int's range),
		// FLOAT as double, TEXT as string, BLOB as byte[], NULL as null.
		public bool ReadNextRow()
		{
			row.Clear();
			if (vm == null) return false;
			int rc = Sqlite3.sqlite3_step(vm);
			if (rc == raw.SQLITE_DONE) return false;
			if (rc != Sqlite3.SQLITE_ROW) throw new Exception(Sqlite3.errmsg(db));
			sqlite3_stmt st = vm.stmt;
			for (int i = 0; i < raw.sqlite3_column_count(st); i++)
			{
				object value;
				switch (raw.sqlite3_column_type(st, i))
				{
					case raw.SQLITE_INTEGER:
						long l = raw.sqlite3_column_int64(st, i);
						value = l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
						break;
					case raw.SQLITE_FLOAT: value = raw.sqlite3_column_double(st, i); break;
					case raw.SQLITE_TEXT: value = raw.sqlite3_column_text(st, i).utf8_to_string(); break;
					case raw.SQLITE_BLOB: value = raw.sqlite3_column_blob(st, i).ToArray(); break;
					default: value = null; break;
				}
				row[raw.sqlite3_column_name(st, i).utf8_to_string()] = value;
			}
			return true;
		}

		public object this[string column] { get { return row.TryGetValue(column, out object v) ? v : null; } }

		public void Cleanup()
		{
			Sqlite3.sqlite3_finalize(vm);
			vm = null;
			row.Clear();
		}
	}
}
