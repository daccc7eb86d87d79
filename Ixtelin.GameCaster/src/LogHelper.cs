/*
 * Turns an object graph into indented text through reflection, for logging. Simple values print
 * through ToString, collections list each item with an index label, and other objects list their
 * type and then each property as name(type):value inside braces. Recursion stops at a depth limit
 * and at values that match the object being expanded. The shared currentObj field makes this state
 * per call, so the public entry point is synchronized.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;

namespace Ixtelin.GameCaster
{
    public class LogHelper
    {
        public LogHelper() { }

        /// <summary>
        /// maxDeep must be between 0 and 10 inclusive, otherwise ArgumentOutOfRangeException is
        /// thrown; without it the limit is 5.
        /// </summary>
        public LogHelper(int maxDeep)
        {
            if (maxDeep < 0 || maxDeep > 10)
            {
                throw new ArgumentOutOfRangeException();
            }
            this._maxDeep = maxDeep;
        }
        /// <summary>
        /// The object whose properties are being expanded, used by the same-object and same-type
        /// checks; it is shared across the recursion.
        /// </summary>
        private object currentObj = null;

        private readonly string StringSpan = "------";

        private int _maxDeep = 5;

        /// <summary>
        /// Synchronized locks on the instance, so concurrent calls on one LogHelper run one at a
        /// time. On any exception this returns a message with the exception text instead of
        /// throwing, and currentObj is cleared in every case.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public string GetObjectInfo(object o)
        {
            this.currentObj = o;
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine();
                builder.AppendLine(GetObjectInfo(o, 0));
                builder.AppendLine();
                return builder.ToString();
            }
            catch (Exception ex)
            {
                //record log fail
                return "GetObjectInfo 出现异常所以数据丢失" + ex.ToString();
            }
            finally
            {
                this.currentObj = null;
            }
        }


        private string GetObjectInfo(object o, int deep)
        {
            if (o == null)
            {
                return null;
            }
            StringBuilder sb = null;
            string result = null;
            if (ReturnNow(o, out result))
            {
                return result;
            }
            if (o is IEnumerable)
            {
                IEnumerable arr = o as IEnumerable;
                if (arr == null)
                {
                    return null;
                }
                sb = new StringBuilder();
                sb.AppendLine();
                int i = 0;
                var enume = arr.GetEnumerator();
                bool canNext = enume.MoveNext();
                while (canNext)
                {
                    // Each item is rendered and then labelled "------Index:n". A line break
                    // separates item and label only for nested non-string collections, and entries
                    // are separated by a break, with none after the last.
                    sb.Append(GetObjectInfo(enume.Current, deep + 1));
                    var str = string.Format("{0}Index:{1}", StringSpan, i);
                    if (enume.Current is IEnumerable && !(enume.Current is string))
                    {
                        sb.AppendLine();
                    }
                    sb.Append(str);
                    i++;
                    canNext = enume.MoveNext();
                    if (!canNext)
                    {
                        break;
                    }
                    sb.AppendLine();
                }

                return sb.ToString();
            }
            var propertyInfo = o.GetType().GetProperties();
            sb = new StringBuilder();

            // deep is incremented twice: the type name sits at indent deep, "{" at deep+1,
            // properties at deep+2, and the closing brace back at deep+1.
            sb.Append(GetSpanString(deep++));
            sb.AppendLine(o.GetType().ToString());

            sb.Append(GetSpanString(deep++));
            sb.AppendLine("{");
            foreach (var info in propertyInfo)
            {
                var name = info.Name; //属性对应的名称
                var fullName = info.PropertyType.FullName;
                var value = info.GetValue(o, null); //属性值
                if (value == null)
                {
                    value = "null";
                }
                else if (!(value is string))
                {
                    // A value equal to currentObj, or of the same type, is printed with " Same obj
                    // limit" instead of being expanded; currentObj then becomes each expanded
                    // value and is not restored afterward.
                    if (value == this.currentObj)
                    {
                        value = value.ToString() + " Same obj limit";
                    }
                    else
                    {
                        if (value.GetType() == this.currentObj.GetType())
                        {
                            value = value.ToString() + " Same obj limit";
                        }
                        else
                        {
                            // Worked with the default of 5: root properties sit at deep 2 and
                            // expand with deep 3, their properties sit at 5 and expand with 6, and
                            // the properties at 8 exceed 5 and print "... Max limit5".
                            if (deep > _maxDeep)
                            {
                                value = string.Format("{0} Max limit{1}", value.ToString(), _maxDeep);
                            }
                            else
                            {
                                this.currentObj = value;
                                value = GetObjectInfo(value, deep + 1);
                            }
                        }
                    }
                }
                sb.Append(GetSpanString(deep));
                sb.AppendLine(string.Format("{0}({1}):{2}", name, fullName, value.ToString()));
            }
            if (string.IsNullOrEmpty(sb.ToString()))
            {
                sb.Append(o.ToString());
            }
            sb.Append(GetSpanString(deep = deep - 1));
            sb.Append("}");
            return sb.ToString();

        }

        private bool ReturnNow(object o, out string result)
        {
            result = null;
            // Types outside this list, such as decimal or char, take the property path instead.
            if (o is Int32 ||
               o is Int16 ||
               o is Int64 ||
               o is int ||
               o is Double ||
               o is long ||
               o is float ||
               o is bool ||
               o is string ||
               o is Guid ||
               o is DateTime ||
               o is Enum)
            {
                result = o.ToString();
                return true;
            }
            return false;
        }

        private string GetSpanString(int count)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                sb.Append(StringSpan);
            }
            return sb.ToString();
        }
    }
}
