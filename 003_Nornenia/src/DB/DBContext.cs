using System;
using System.Data;

namespace Nornenia.DB
{
	public partial class DBAccess
	{
		/// <summary>The twin of DBContextLogger over a plain NorneniaDBConnection: an own context commits, and on
		/// Dispose releases its transaction and connection; an external one only lends them.</summary>
		public class DBContext : IDisposable
		{
			private NorneniaDBConnection connection;
			private IDbTransaction transaction;
			private readonly bool openOwnConnection;

			private DBContext(NorneniaDBConnection connection, IDbTransaction transaction, bool openOwnConnection)
			{
				this.connection = connection;
				this.transaction = transaction;
				this.openOwnConnection = openOwnConnection;
			}

			public NorneniaDBConnection Connection => connection;
			public IDbTransaction Transaction => transaction;

			public static DBContext CreateExternalDBContext(NorneniaDBConnection connection, IDbTransaction transaction)
			{
				return new DBContext(connection, transaction, false);
			}

			public static DBContext CreateOwnDBContext(NorneniaDBConnection connection, bool openTransaction)
			{
				return new DBContext(connection, openTransaction ? connection.BeginTransaction() : null, true);
			}

			/// <summary>A logger context where a plain one is expected: an external context on its connection and transaction.</summary>
			public static implicit operator DBContext(DBContextLogger context)
			{
				return context == null ? null : CreateExternalDBContext(context.Connection, context.Transaction);
			}

			public void Commit()
			{
				if (openOwnConnection) transaction?.Commit();
				else transaction = null;
			}

			public void Dispose()
			{
				if (openOwnConnection)
				{
					transaction?.Dispose();
					connection?.Dispose();
				}
				transaction = null;
				connection = null;
			}
		}
	}
}
