/*
 * Builds a DataTable by reflection on T. It reads each public instance property once to define the
 * columns, then reads every item's values into one row per item.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace DALMEVIA.VALMENO.Common.Controls
{
    /// <summary>
    /// Turns a list of models into a DataTable, one column per public readable property, for the pagers.
    /// </summary>
    public static class DataTableExtensionsHelper
    {
        public static DataTable ToDataTable<T>(List<T> list)
        {
            // A null list gives null, while an empty list gives a table that has its columns but
            // no rows.
            if (list == null)
                return null;
            DataTable dt = new DataTable(typeof(T).Name);
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo p in props)
            {
                // Write-only properties and indexers are skipped because they cannot be read as a
                // single value per item.
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                // DataColumn cannot take a Nullable type, so the column uses the underlying type;
                // for example, an int? Age property becomes an int column.
                System.Type t = System.Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                dt.Columns.Add(p.Name, t);
            }
            foreach (T item in list)
            {
                DataRow row = dt.NewRow();
                foreach (DataColumn c in dt.Columns)
                    row[c.ColumnName] = typeof(T).GetProperty(c.ColumnName).GetValue(item, null) ?? System.DBNull.Value;
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
