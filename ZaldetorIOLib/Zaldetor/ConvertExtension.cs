using System;
using System.ComponentModel;

namespace Zaldetor
{
    public static class ConvertExtension
    {
        /// <summary>
        /// The text as T ("12".StringConvertTo&lt;byte&gt;(0) gives 12), or tDefault when it does not convert.
        /// </summary>
        public static T StringConvertTo<T>(this string strValue, T tDefault)
        {
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(strValue.Trim());
            }
            catch
            {
                return tDefault;
            }
        }
    }
}

/// <summary>
/// In the global namespace so that every project sees it.
/// </summary>
public static class ObjectExtension
{
    /// <summary>
    /// The value as T (a cell's "True" as bool, a number as string), or tDefault when it is null or does not convert.
    /// </summary>
    public static T ToType<T>(this object objValue, T tDefault)
    {
        try
        {
            if (objValue == null || objValue is DBNull)
                return tDefault;
            if (objValue is T)
                return (T)objValue;
            return (T)System.Convert.ChangeType(objValue, typeof(T));
        }
        catch
        {
            return tDefault;
        }
    }
}

/// <summary>
/// Hex text conversion for the interpreters (an extension, also called as Extensions.ConvertHexStringTo).
/// </summary>
internal static class Extensions
{
    /// <summary>
    /// The hex text as T ("1A".ConvertHexStringTo&lt;int&gt;(0) gives 26), or tDefault when it does not convert.
    /// </summary>
    public static T ConvertHexStringTo<T>(this string strValue, T tDefault)
    {
        try
        {
            return (T)System.Convert.ChangeType(System.Convert.ToInt64(strValue.Trim(), 16), typeof(T));
        }
        catch
        {
            return tDefault;
        }
    }
}
