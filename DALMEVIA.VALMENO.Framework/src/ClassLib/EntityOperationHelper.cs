/*
 * Copies DataSet rows into instances of a model type by reflection, matching public property names
 * to column names. DataSetToEntity and DataSetToEntityList match the upper-cased property name and
 * assign the raw cell value. FillModel matches the exact name and converts by the column's data
 * type, mostly to strings. Put matches the exact name and converts with Convert.ChangeType to the
 * property type; PutAll and PutOne_Model hand each row to Put. The families treat DBNull
 * differently: the first three set the property to null, while Put leaves it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Reflection;

namespace DALMEVIA.VALMENO.Framework.ClassLib
{
    /// <summary>
    /// 实体操作辅助类
    /// </summary>
    public static class EntityOperationHelper
    {
        #region DataSetToEntity --根据数据集合和需转化的实体，得到实体对象
        /// <summary>
        /// Maps only the first row of the chosen table. It returns default(T) for a null DataSet,
        /// for an index past the last table, or for a table with no rows. A negative index is
        /// treated as 0.
        /// </summary>
        public static T DataSetToEntity<T>(System.Data.DataSet p_DataSet, int p_TableIndex)
        {
            if (p_DataSet == null || p_DataSet.Tables.Count < 0)
            {
                return default(T);
            }

            if (p_TableIndex > p_DataSet.Tables.Count - 1)
            {
                return default(T);
            }
            if (p_TableIndex < 0)
            {
                p_TableIndex = 0;
            }

            if (p_DataSet.Tables[p_TableIndex].Rows.Count <= 0)
            {
                return default(T);
            }

            DataRow p_Data = p_DataSet.Tables[p_TableIndex].Rows[0];
            // T needs a public parameterless constructor; otherwise Activator throws.
            T t_ResultModel = (T)Activator.CreateInstance(typeof(T));
            //得到模型的所有公共属性
            PropertyInfo[] t_Propertys = t_ResultModel.GetType().GetProperties();
            foreach (PropertyInfo t_Property in t_Propertys)
            {
                // The column is looked up under the upper-cased property name, so property Name is
                // read from column NAME.
                if (p_DataSet.Tables[p_TableIndex].Columns.IndexOf(t_Property.Name.ToUpper()) != -1 && p_Data[t_Property.Name.ToUpper()] != DBNull.Value)
                {
                    // The cell value is assigned as it is, with no conversion. SetValue throws
                    // when the cell's runtime type cannot be assigned to the property, for example
                    // an Int64 cell into an int property.
                    t_Property.SetValue(t_ResultModel, p_Data[t_Property.Name.ToUpper()], null);
                }
                else
                {
                    // A missing column or a DBNull cell sets the property to null instead of
                    // leaving it unchanged.
                    t_Property.SetValue(t_ResultModel, null, null);
                }
            }

            return t_ResultModel;
        }
        #endregion


        #region DataSetToEntityList --根据数据集合和需转化的实体，得到实体类型列表
        /// <summary>
        /// 根据数据集合和需转化的实体，得到实体类型列表
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="p_DataSet">数据集合</param>
        /// <param name="p_TableIndex">表序号</param>
        /// <returns></returns>
        public static IList<T> DataSetToEntityList<T>(System.Data.DataSet p_DataSet, int p_TableIndex)
        {
            // Uses the same guards as DataSetToEntity, but returns null rather than an empty list.
            // An empty table therefore gives null, and callers must check for it.
            if (p_DataSet == null || p_DataSet.Tables.Count < 0)
            {
                return null;
            }

            if (p_TableIndex > p_DataSet.Tables.Count - 1)
            {
                return null;
            }
            if (p_TableIndex < 0)
            {
                p_TableIndex = 0;
            }

            if (p_DataSet.Tables[p_TableIndex].Rows.Count <= 0)
            {
                return null;
            }

            DataTable p_Data = p_DataSet.Tables[p_TableIndex];
            // 返回值初始化 
            IList<T> result = new List<T>();
            for (int j = 0; j < p_Data.Rows.Count; j++)
            {

                // A fresh model is created and its properties are read again for each row, so rows
                // never share an instance.
                T t_ResultModel = (T)Activator.CreateInstance(typeof(T));
                PropertyInfo[] t_Propertys = t_ResultModel.GetType().GetProperties();
                foreach (PropertyInfo t_Property in t_Propertys)
                {
                    // Uses the same upper-cased lookup and null-on-missing rule as
                    // DataSetToEntity.
                    if (p_Data.Columns.IndexOf(t_Property.Name.ToUpper()) != -1 && p_Data.Rows[j][t_Property.Name.ToUpper()] != DBNull.Value)
                    {
                        t_Property.SetValue(t_ResultModel, p_Data.Rows[j][t_Property.Name.ToUpper()], null);
                    }
                    else
                    {
                        t_Property.SetValue(t_ResultModel, null, null);
                    }
                }
                result.Add(t_ResultModel);
            }

            return result;
        }
        #endregion

        #region 填充模型
        /// <summary>
        /// 本方法适用于模型字段和数据库字段完全一致情况下的取值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static IList<T> FillModel<T>(System.Data.DataSet ds)
        {
            List<T> models = new List<T>();
            // Reads only table 0. If its first column is named exactly "rowId", that column is
            // removed from the caller's DataSet itself, not from a copy.
            if (ds.Tables[0].Columns[0].ColumnName == "rowId")
            {
                ds.Tables[0].Columns.Remove("rowId");
            }
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                //对实体进行赋值，用反射而不要写死,dr.Table.Columns.IndexOf(x.Name) != -1 实体赋值总和和查询结果一致
                //那下面实体的属性可以用查询列中不存在的字段进行赋值
                T model = (T)Activator.CreateInstance(typeof(T));
                foreach (System.Reflection.PropertyInfo x in model.GetType().GetProperties())
                {
                    // The indexer returns null for a column that does not exist, so properties
                    // with no matching column keep their constructor values.
                    if (dr.Table.Columns[x.Name] != null)
                    {
                        if (dr[x.Name] != DBNull.Value)
                        {
                            Type type = dr.Table.Columns[x.Name].DataType;
                            // Binary columns are decoded as UTF-8 text, so the property must be a
                            // string.
                            if (type.FullName == "System.Byte[]")
                            {
                                byte[] bytes = (byte[])dr[x.Name];
                                x.SetValue(model, System.Text.Encoding.UTF8.GetString(bytes), null);
                            }
                            else if (type.FullName == "System.Int32")
                            {
                                // Int32 cells go through their text form and int.Parse, so the
                                // property must be an int.
                                x.SetValue(model, int.Parse(dr[x.Name].ToString()), null);
                            }
                            else if (type.FullName == "System.DateTime")
                            {
                                // DateTime cells are stored as their culture-formatted string, not
                                // as a DateTime.
                                x.SetValue(model, dr[x.Name].ToString(), null);
                            }
                            else if (type.FullName == "System.Int64")
                            {
                                // The Int64 value is narrowed with Convert.ToInt32 before the try.
                                // A value outside the Int32 range throws OverflowException here
                                // and is not caught.
                                int i = Convert.ToInt32(dr[x.Name].ToString());
                                try
                                {
                                    // If the property is not an int, SetValue throws and the catch
                                    // stores the text instead. For example, a cell holding 42 goes
                                    // into a string property as "42".
                                    x.SetValue(model, i, null);
                                }
                                catch (Exception)
                                {
                                    x.SetValue(model, dr[x.Name].ToString(), null);
                                }
                            }
                            else
                            {
                                // Every other column type is assigned as its ToString() text.
                                x.SetValue(model, dr[x.Name].ToString(), null);
                            }
                        }
                        else
                        {
                            x.SetValue(model, null, null);
                        }
                    }
                }
                models.Add(model);
            }
            return models;
        }
        #endregion 

        #region 把表中数据装载入实体
        /// <summary>
        /// 填充对象列表
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>对象列表</returns>
        public static List<T> PutAll<T>(this System.Data.DataSet ds) where T : new()
        {
            // Any exception, including a null DataSet or a missing table 0, makes this return
            // null. A table 0 with no rows gives an empty list.
            try
            {
                List<T> entitys = new List<T>();

                if (ds.Tables[0].Rows.Count > 0)
                {
                    //默认将一个Model放入List中
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        entitys.Add(Put(new T(), row));
                    }
                }
                return entitys;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 填充对象列表
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <returns>对象列表</returns>
        public static T PutOne_Model<T>(T entity, System.Data.DataSet ds) where T : new()
        {
            // With no rows this returns a freshly constructed T rather than null. With an
            // exception it returns default(T), which is null for class types.
            try
            {
                T model = new T();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    //默认将一个Model放入List中
                    model = Put(new T(), ds.Tables[0].Rows[0]);
                }
                return model;
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// 将值装入对象
        /// </summary>
        /// <typeparam name="T">对象类</typeparam>
        /// <param name="row">数据行</param>
        /// <returns>对象</returns>
        public static T Put<T>(T entity, DataRow row) where T : new()
        {
            // A null entity is replaced with a new T, so callers may pass null and use the
            // returned object.
            if (entity == null)
            {
                entity = new T();
            }
            Type type = typeof(T);
            System.Reflection.PropertyInfo[] properties = type.GetProperties();
            //循环对象中的属性信息，属性名字必须与数据表中的字段名一致。
            foreach (System.Reflection.PropertyInfo p in properties)
            {
                //检查是否属于数据表中的某个字段
                int count = row.Table.Columns.IndexOf(p.Name);
                // IndexOf returns -1 when no column has this property's name, and the property is
                // then skipped.
                if (count != -1)
                {
                    // Null and DBNull cells leave the property unchanged.
                    if (row[p.Name] != null && row[p.Name] != DBNull.Value)
                    {
                        //对模型中的日期型字段做特殊处理
                        if (p.PropertyType == typeof(DateTime))
                        {
                            // Only properties of exactly type DateTime take this path. The cell is
                            // turned into text and parsed back with Convert.ToDateTime under the
                            // current culture. A DateTime? property goes through ChangeType below.
                            p.SetValue(entity, Convert.ToDateTime(row[p.Name].ToString()), null);
                        }
                        else
                        {
                            // ChangeType does not handle Nullable<> targets, so the underlying
                            // type is used for such properties.
                            p.SetValue(entity, Convert.ChangeType(row[p.Name], Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
                        }
                    }
                }
            }
            // The same instance that was passed in is filled and returned, unless null was passed.
            return entity;
        }
        #endregion
    }
}
