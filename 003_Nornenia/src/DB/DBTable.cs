/*
 * Holds the definition of one table for DDL: its columns, an optional description, statement type
 * and creation flag, a primary key name and a list of indexes. Key and foreign-key lists are not
 * stored but derived from the columns each time they are read.
 */
using System.Collections.Generic;
using System.Linq;

namespace Nornenia.DB
{
	public class DBTable : DBTableBase, IDDLStatement
	{
		private List<DBColumn> _columns;
		private string _description = null;

		private DDLStatementType _ddlStatementType;
		private ObjectCreationFlag _objectCreationFlag;
		/// <summary>
		/// Set by DBKeyBuilder.SetPrimaryKeyWithName.
		/// </summary>
		internal string PrimaryKeyName;
		/// <summary>
		/// Starts as an empty list, unlike Columns, so DBIndexBuilder can add to it directly.
		/// </summary>
		private List<DBIndex> _indexes = new List<DBIndex>();

		public DBTable(string owner, string name, DDLStatementType ddlStatementType, ObjectCreationFlag objectCreationFlag)
			: base(owner, name)
		{
			this.DDLStatementType = ddlStatementType;
			this.ObjectCreationFlag = objectCreationFlag;
			// Columns stays null until a builder fills it, so PrimaryKeys and ForeignKeys return
			// null and HasPrimaryKey and HasForeignKey return false.
			Columns = null;
		}
		public DBTable(string fullTableName, DDLStatementType ddlStatementType, ObjectCreationFlag objectCreationFlag):base(fullTableName)
		{
			this.DDLStatementType = ddlStatementType;
			this.ObjectCreationFlag = objectCreationFlag;
			Columns = null;
		}

		public List<DBColumn> Columns
		{
			get { return _columns; }
			set { _columns = value; }
		}

		public List<DBColumn> PrimaryKeys
		{
			get
			{
				// Builds a new list on each read, so adding to it does not mark a column; set
				// IsPrimaryKey instead.
				return Columns?.Where(p => p.IsPrimaryKey).ToList();
			}
		}
		public bool HasPrimaryKey
		{
			get
			{
				return PrimaryKeys?.Any() == true;
			}
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public DDLStatementType DDLStatementType
		{
			get { return _ddlStatementType; }
			set
			{
				_ddlStatementType = value;
			}
		}
		public ObjectCreationFlag ObjectCreationFlag
		{
			get { return _objectCreationFlag; }
			set
			{
				_objectCreationFlag = value;
			}
		}

		public bool HasForeignKey
		{
			get
			{
				return ForeignKeys?.Any() == true;
			}
		}

		public List<DBForeignKeyColumn> ForeignKeys
		{
			get
			{
				return Columns?.Where(p => p.IsForeignKeyColumn).Select(p => p.ForeignKey).ToList();
			}
		}

		public bool HasIndex
		{
			get
			{
				return Indexes?.Any() == true;
			}
		}

		public List<DBIndex> Indexes
		{
			get { return _indexes; }
			set { _indexes = value; }
		}
	}
}
