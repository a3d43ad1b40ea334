/*
 * Holds one PLU as public fields: eight names with font sizes, prices and tare, dates and date
 * flags, barcodes, labels, GTIN and lot data, direct ingredient text, and links to other PLUs and
 * tables. It has no constructor and no checks, so every string stays null and every number stays
 * zero until a caller sets it. GetCode tags it with the PLU data flag.
 */
namespace GaltaVia.Data.Structure
{
    /// <summary>
    /// One PLU (price look-up) record: names, prices, links to the other tables and the label flags.
    /// </summary>
    public class Plu : DataRecord
    {
        /// <summary>
        /// The field widths vary (byte, ushort, uint). Assigning a wider value needs an explicit
        /// cast, and an unchecked cast truncates silently; for example, 70000 cast to ushort
        /// becomes 4464.
        /// </summary>
        public uint nLinkPLUNo2;
        public uint nCouplePLUNo;
        public uint nRefPLUNo;
        public ushort nNutrifact;
        public ushort nRefPLUDept;
        public ushort nLabel1;
        public ushort nLabel2;
        public ushort nBarcode1;
        public ushort nBarcode2;
        public ushort nSaleMSG;
        public uint nSpecialPrice;
        public uint nFixWeight;
        public string strPrefix;
        public byte nSellByDateFlag;
        public byte nSellByTimeFlag;
        public byte nPackedDateFlag;
        public byte nPackedTimeFlag;
        public byte nNameFontSize1;
        public byte nNameFontSize2;
        public byte nNameFontSize3;
        public byte nNameFontSize4;
        public byte nNameFontSize5;
        public byte nNameFontSize6;
        public byte nNameFontSize7;
        public byte nNameFontSize8;
        public byte nTraceItemFlag;
        public string strName1;
        public string strName2;
        public string strName3;
        public string strName4;
        public string strName5;
        public string strName6;
        public string strName7;
        public string strName8;
        public string strBarcodeEx;
        /// <summary>
        /// nNo and nPLU are two separate fields. Setting one does not update the other.
        /// </summary>
        public uint nNo;
        /// <summary>
        /// nDirectSize is stored apart from the two direct ingredient strings below. Nothing here
        /// keeps it consistent with their length.
        /// </summary>
        public ushort nDirectSize;
        public string strDirectIngredient2;
        public string strDirectIngredient;
        public byte btGTINType;
        public string strGTINCode;
        public byte btNetWeightDecimal;
        public string strUnitContained;
        public string strLOTNo;
        public string strSerialNumber;
        public string strPictureFile;
        public uint nPLU;
        public ushort nDepart;
        /// <summary>
        /// pluNo4DirectNutri and deptNo4DirectNutri are separate fields from nPLU and nDepart, and
        /// nothing here keeps them in step.
        /// </summary>
        public uint pluNo4DirectNutri;
        public ushort deptNo4DirectNutri;
        public byte nPLUType;
        public uint nUnitPrice;
        public byte nWeightUnit;
        public ushort nTaxNo;
        public ushort nGroup;
        public uint nItemCode;
        public ushort nTareNo;
        public uint nTare;
        public ushort nPieces;
        public byte nQuatSymbol;
        public uint nSellDate;
        public ushort nSellTime;
        public ushort nPackDate;
        public ushort nPackTime;
        public ushort nProduceDate;
        public ushort nCookDate;
        public uint nTareLimit;
        public uint nPerTare;
        public ushort nIngredient;
        public byte nPriceType;
        public ushort nTraceability;
        public ushort nPicture;
        public ushort nBonus;
        public ushort nOrigin;
        /// <summary>
        /// The link count is stored independently of the two link slots, each a department and
        /// number pair, so it is not derived from how many slots are filled.
        /// </summary>
        public ushort nLinkPLUCount;
        public ushort nLinkPLUDept1;
        public ushort nLinkPLUDept2;
        public ushort nCouplePLUDept;
        public uint nLinkPLUNo1;

        public override int GetCode()
        {
            return Zaldetor.Interpreter.ENUM_SCALE_TYPE.FLAG_FOR_PLU_DATA;
        }
    }
}
