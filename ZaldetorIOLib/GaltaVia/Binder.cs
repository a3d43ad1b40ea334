using System.Collections.Generic;

namespace GaltaVia
{
    /// <summary>
    /// Code page entry of Language: Windows code page number and its name.
    /// </summary>
    public class Binder
    {
        public int Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Row of Language's own tables: Unicode value and the scale's bytes for it (high byte first when two).
    /// </summary>
    public class BinderUCToCP
    {
        public ushort UCode { get; set; }
        public ushort CpCode { get; set; }
    }

    /// <summary>
    /// Direct nutrition of one PLU (department, PLU number) read from the database, by field name.
    /// </summary>
    public delegate Dictionary<string, string> DtNutriDataRecvFromDBDelegate(int nDept, int nPlu);
}
