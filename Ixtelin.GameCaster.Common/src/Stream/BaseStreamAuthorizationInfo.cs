/*
 * Fills a derived credential record from loosely typed data. ImportData looks up each public
 * instance property of T by name on the dynamic object and stores the value's string form, or
 * null. Any exception from the lookup or assignment is swallowed, keeping properties assigned
 * before it.
 */
using System;
using System.Reflection;

namespace Ixtelin.GameCaster.Common.Stream
{
    public class BaseStreamAuthorizationInfo<T> : StreamAuthorizationInfo where T : StreamAuthorizationInfo, new()
    {
        public override string AccoutName { get; set; }
        public override void ImportData(object obj)
        {
            try
            {
                dynamic dynamicObj = obj;
                T t = new T();
                var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo item in properties)
                {
                    var value = dynamicObj[item.Name];
                    item.SetValue(this, value != null ? value.ToString() : null);
                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
