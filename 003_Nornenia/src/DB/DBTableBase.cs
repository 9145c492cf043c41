/*
 * Names a database object by owner and table name, and both constructors reject it when either
 * part is null, empty or whitespace.
 */
using System;
using Nornenia.Common;

namespace Nornenia.DB
{
	public class DBTableBase
	{
		private readonly string _owner;
		private readonly String _name;

		public DBTableBase(string owner, string name)
		{
			_owner = owner;
			_name = name;
			DBTableBase_CheckConsistency();
		}
		public DBTableBase(string fullTableName)
		{
			// The parts come from SplitObjectName and are checked only afterwards.
			DBAccess.SplitObjectName(fullTableName, out string owner, out string name);
			_owner = owner;
			_name = name;
			DBTableBase_CheckConsistency();
		}


		public string Owner
		{
			get { return _owner; }
		}

		public string TableName
		{
			get { return _name; }
		}

		public string FullName
		{
			// Joins the parts with a dot, e.g. owner S and table T give S.T.
			get { return (Owner ?? string.Empty) + "." + (TableName ?? string.Empty); }
		}

		private void DBTableBase_CheckConsistency()
		{
			if (string.IsNullOrWhiteSpace(Owner))
				throw new NorneniaArgumentException(Res.NoOwnersName, LangString.CreateOwnRes(Res.Exception000_ErrorMsg, Owner));
			if (string.IsNullOrWhiteSpace(TableName))
				throw new NorneniaArgumentException(Res.NoTablesName, LangString.CreateOwnRes(Res.Exception000_ErrorMsg, TableName));
		}
	}
}
