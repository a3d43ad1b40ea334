using Zaldetor;

namespace AlteVik
{
    public static class Extensions
    {
        /// <summary>
        /// The text as T ("12".ConvertTo&lt;int&gt;(0) gives 12), or tDefault when it does not convert.
        /// </summary>
        public static T ConvertTo<T>(this string strValue, T tDefault)
        {
            return strValue.StringConvertTo<T>(tDefault);
        }
    }
}
