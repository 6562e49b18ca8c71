/*
 * Turns each DataRow of a DataTable into a new T, copying every column whose name matches a
 * writable public instance property or a non-readonly public field. Each value is converted to the
 * member type by ChangeType before it is set. Reflection over T is done once per call, before the
 * row loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Common
{
    /// <summary>
    /// DataTable 转实体列表：列按名称赋给同名的公共属性或字段，没有的列和 DBNull 跳过
    /// </summary>
    public class ConvertHelper<T> where T : new()
    {
        public List<T> ConvertToList(DataTable dt)
        {
            List<T> list = new List<T>();
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
            foreach (DataRow dr in dt.Rows)
            {
                T t = new T();
                foreach (PropertyInfo p in props)
                {
                    // Indexers are skipped because SetValue is called with no index arguments. A
                    // missing column or a DBNull cell leaves the member at whatever new T() gave
                    // it.
                    if (p.CanWrite && p.GetIndexParameters().Length == 0 && dt.Columns.Contains(p.Name) && dr[p.Name] != DBNull.Value)
                        p.SetValue(t, ChangeType(dr[p.Name], p.PropertyType), null);
                }
                foreach (FieldInfo f in fields)
                {
                    if (!f.IsInitOnly && dt.Columns.Contains(f.Name) && dr[f.Name] != DBNull.Value)
                        f.SetValue(t, ChangeType(dr[f.Name], f.FieldType));
                }
                list.Add(t);
            }
            return list;
        }

        private static object ChangeType(object value, Type type)
        {
            // For an int? member the target becomes int, so a long 5 read from the database goes
            // through Convert.ChangeType(5L, int) and yields 5.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum)
                return value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, value);
            return Convert.ChangeType(value, type);
        }
    }
}
