// Stand-in for C#-SQLite (Community.CsharpSqlite.Sqlite3): the sqlite3_* calls the game makes, handed on to real SQLite (SQLitePCLRaw.bundle_e_sqlite3).
using SQLitePCL;

namespace Community.CsharpSqlite
{
	public class Sqlite3
	{
		public const int SQLITE_OK = raw.SQLITE_OK;
		public const int SQLITE_ROW = raw.SQLITE_ROW;

		public class sqlite3 { internal SQLitePCL.sqlite3 handle; }
		public class Vdbe { internal sqlite3_stmt stmt; }

		static Sqlite3() { Batteries_V2.Init(); }

		public static int sqlite3_open(string filename, ref sqlite3 db)
		{
			int rc = raw.sqlite3_open(filename, out SQLitePCL.sqlite3 h);
			if (rc != SQLITE_OK) { h.Dispose(); db = null; return rc; }
			db = new sqlite3 { handle = h };
			return rc;
		}

		internal static int close(sqlite3 db) { return db == null ? SQLITE_OK : raw.sqlite3_close_v2(db.handle); }

		// nBytes is the length of sql to compile (a negative value: all of it); tail is unused.
		public static int sqlite3_prepare_v2(sqlite3 db, string sql, int nBytes, ref Vdbe stmt, int tail)
		{
			if (nBytes >= 0 && nBytes < sql.Length) sql = sql.Substring(0, nBytes);
			int rc = raw.sqlite3_prepare_v2(db.handle, sql, out sqlite3_stmt st);
			stmt = rc == SQLITE_OK && st != null && !st.IsInvalid ? new Vdbe { stmt = st } : null;
			return rc;
		}

		public static int sqlite3_step(Vdbe stmt) { return stmt == null ? raw.SQLITE_MISUSE : raw.sqlite3_step(stmt.stmt); }
		public static int sqlite3_finalize(Vdbe stmt) { return stmt == null ? SQLITE_OK : raw.sqlite3_finalize(stmt.stmt); }

		// The three zeros stand for: no callback, no callback argument, no error message wanted.
		public static int sqlite3_exec(sqlite3 db, string sql, int noCallback, int noArgument, int noErrorMessage)
		{
			return raw.sqlite3_exec(db.handle, sql, null, null, out string error);
		}

		// Bind indexes start at 1; the text is copied, so destructor is ignored.
		public static int sqlite3_bind_text(Vdbe stmt, int index, string value, int nBytes, object destructor)
		{
			if (value != null && nBytes >= 0 && nBytes < value.Length) value = value.Substring(0, nBytes);
			return value == null ? raw.sqlite3_bind_null(stmt.stmt, index) : raw.sqlite3_bind_text(stmt.stmt, index, value);
		}
		public static int sqlite3_bind_double(Vdbe stmt, int index, double value) { return raw.sqlite3_bind_double(stmt.stmt, index, value); }
		public static int sqlite3_bind_int(Vdbe stmt, int index, int value) { return raw.sqlite3_bind_int(stmt.stmt, index, value); }

		public static int sqlite3_column_int(Vdbe stmt, int column) { return raw.sqlite3_column_int(stmt.stmt, column); }
		public static double sqlite3_column_double(Vdbe stmt, int column) { return raw.sqlite3_column_double(stmt.stmt, column); }
		public static string sqlite3_column_text(Vdbe stmt, int column) { return raw.sqlite3_column_text(stmt.stmt, column).utf8_to_string(); }

		internal static string errmsg(sqlite3 db) { return raw.sqlite3_errmsg(db.handle).utf8_to_string(); }
	}
}
