using System.Collections.Generic;

namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// The storage layout of the scale parameters, by parameter ID. No layout is known yet, so
    /// every look-up misses and values pass through unchanged.
    /// </summary>
    public static class dicParameterList
    {
        private static readonly Dictionary<ushort, PARAMETER_DATA> m_dicList = new Dictionary<ushort, PARAMETER_DATA>();

        public static bool TryGetValue(ushort nID, out PARAMETER_DATA stParam)
        {
            return m_dicList.TryGetValue(nID, out stParam);
        }
    }
}
