/*
 * Maps rows of one DataSet table onto new instances of an entity type by reflection. Each public
 * property is read from the column whose name is that property name in upper case. DataSetToEntity
 * builds one object from the first row, and DataSetToEntityList builds one object per row in row
 * order. Both return default/null when the DataSet is null, the index is past the last table, or
 * the table has no rows. A negative index is read as table 0.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

namespace CertificateDetectionService.Common
{
    /// <summary>
    /// 数据集转换
    /// </summary>
    public class EntityOperation
    {
        /// <summary>
        /// DataSet转换Entity实体（含DataTable数量为0判断）
        /// </summary>
        public static T DataSetToEntity<T>(DataSet p_DataSet, int p_TableIndex)
        {
            if (p_DataSet == null || p_DataSet.Tables.Count < 0) return default(T);
            // An index equal to Tables.Count or above gives default; with 2 tables, index 2
            // returns default and index 1 is the last valid one.
            if (p_TableIndex > p_DataSet.Tables.Count - 1) return default(T);
            if (p_TableIndex < 0) p_TableIndex = 0;


            if (p_DataSet.Tables[p_TableIndex].Rows.Count > 0)
            {
                DataRow rows = p_DataSet.Tables[p_TableIndex].Rows[0];
                // T needs a public parameterless constructor, or Activator.CreateInstance throws.
                T obj = (T)Activator.CreateInstance(typeof(T));

                PropertyInfo[] propertyinfo = obj.GetType().GetProperties();
                foreach (PropertyInfo pinfo in propertyinfo)
                {
                    // Property "TaxpayerId" reads column "TAXPAYERID", while all-caps names such
                    // as "P_KEY" map to themselves. The raw column value is assigned as is, so its
                    // runtime type must fit the property type.
                    if (p_DataSet.Tables[p_TableIndex].Columns.IndexOf(pinfo.Name.ToUpper()) != -1 && rows[pinfo.Name.ToUpper()] != DBNull.Value)
                    {
                        pinfo.SetValue(obj, rows[pinfo.Name.ToUpper()], null);
                    }
                    else
                    {
                        // A property with no matching column, or with a DBNull value, is
                        // explicitly set to null rather than left at its constructor value.
                        pinfo.SetValue(obj, null, null);
                    }
                }
                return obj;
            }
            return default(T);
        }
        /// <summary>
        /// DataSet转换LIST<Entity实体>（含DataTable数量为0判断）
        /// </summary>
        public static IList<T> DataSetToEntityList<T>(DataSet p_DataSet, int p_TableIndex)
        {
            // Unlike DataSetToEntity, failures here return null rather than an empty list, so
            // callers must check for null.
            if (p_DataSet == null || p_DataSet.Tables.Count < 0) return null;
            if (p_TableIndex > p_DataSet.Tables.Count - 1) return null;
            if (p_TableIndex < 0) p_TableIndex = 0;

            if (p_DataSet.Tables[p_TableIndex].Rows.Count > 0)
            {
                DataTable data = p_DataSet.Tables[p_TableIndex];
                IList<T> list = new List<T>();
                // Each row gets a fresh object, so entries in the list never share state.
                for (int n = 0; n < data.Rows.Count; n++)
                {
                    T obj = (T)Activator.CreateInstance(typeof(T));
                    PropertyInfo[] propertyinfo = obj.GetType().GetProperties();
                    foreach (PropertyInfo pinfo in propertyinfo)
                    {
                        if (data.Columns.IndexOf(pinfo.Name.ToUpper()) != -1 && data.Rows[n][pinfo.Name.ToUpper()] != DBNull.Value)
                        {
                            pinfo.SetValue(obj, data.Rows[n][pinfo.Name.ToUpper()], null);
                        }
                        else
                        {
                            pinfo.SetValue(obj, null, null);
                        }
                    }
                    list.Add(obj);
                }
                return list;
            }
            return null;
        }
    }


}
