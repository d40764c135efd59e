/*
 * Copies a sequence of objects into an in-memory DataTable, one row per object, and returns a
 * reader over that table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace SolvaVex.Core.SQL
{
    public static class DataReaderExtensions
    {
        /// <summary>
        /// Exposes a list of objects as a data reader: one row per object, one column per public readable property.
        /// </summary>
        public static IDataReader AsDataReader<T>(this IEnumerable<T> Items)
        {
            DataTable table = new DataTable(typeof(T).Name);
            List<PropertyInfo> properties = new List<PropertyInfo>();
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Write-only properties and indexers are skipped, because GetValue without index
                // arguments would fail on an indexer.
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    properties.Add(property);
                    // DataTable columns cannot be Nullable types, so an int? property becomes an
                    // int column and its null values are stored as DBNull.
                    table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                }
            }
            foreach (T item in Items)
            {
                DataRow row = table.NewRow();
                foreach (PropertyInfo property in properties)
                {
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            // An empty sequence still gives a reader with every column but no rows.
            return table.CreateDataReader();
        }
    }
}
