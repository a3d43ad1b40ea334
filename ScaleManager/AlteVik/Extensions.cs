using System;
using Zaldetor;

namespace AlteVik
{
    public static class Extensions
    {
        /// <summary>
        /// The value as T (a database cell as text), or tDefault when it is null or does not convert.
        /// </summary>
        public static T ToType<T>(this object objValue, T tDefault)
        {
            return objValue == null ? tDefault : Convert.ToString(objValue).StringConvertTo<T>(tDefault);
        }

        /// <summary>
        /// The text as T ("12".ConvertTo&lt;int&gt;(0) gives 12), or tDefault when it does not convert.
        /// </summary>
        public static T ConvertTo<T>(this string strValue, T tDefault)
        {
            return strValue.StringConvertTo<T>(tDefault);
        }
    }
}
