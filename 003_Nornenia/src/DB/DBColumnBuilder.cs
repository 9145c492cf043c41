/*
 * Applies fluent column edits to a wrapped table, with each method returning the same builder for
 * chaining; SetIdentity clears identity from every column first.
 */
namespace Nornenia.DB
{
    public class DBColumnBuilder : DBTableBuilder
    {
        public DBColumnBuilder(DBTable table)
        {
            this.table = table;
        }

        public DBColumnBuilder SetDefaultValue(string columnName, string defaultValue)
        {
            GetColumn(columnName).DefaultValue = defaultValue;
            return this;
        }

        public DBColumnBuilder SetIdentity(string columnName, int increment = 1, int seed = 1)
        {
            // Clearing first leaves the named column as the only identity; if GetColumn returns
            // null, no column keeps one.
            ClearIdentity();
            GetColumn(columnName)?.SetIdentity(increment, seed);
            return this;
        }

        public DBColumnBuilder ClearIdentity()
        {
            // A null Columns list leaves everything unchanged.
            table.Columns?.ForEach(c => c.ClearIdentity());
            return this;
        }
    }
}
