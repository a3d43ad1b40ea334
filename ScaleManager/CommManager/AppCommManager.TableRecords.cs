/*
 * Turns single DataRow records into the data objects sent to a scale: PLU items and their image
 * entries, departments, groups, tax rates, sale messages, origins, barcodes, tares, symbols,
 * discounts, discount priorities and discount keys. Each static builder starts from a fresh
 * object, looks up named columns, mostly through CheckAndGetFieldValue, and copies a value only
 * when the lookup returns non-null. Convert narrows the values to the widths the scale record
 * expects. Prices, weights and percents pass through the ConvertPriceValueToScale,
 * ConvertWeightValueToScale and ConvertPercentValueToScale helpers, which take the decimal counts
 * held in AppInformation. The builders keep no state between calls. They only read static
 * AppInformation settings, and a few of those flags change how a column is read, so calls can come
 * in any order.
 */
using GaltaVia.Data.Structure;
using System;
using System.Data;
using System.IO;
using System.Text;
using AlteVik;
using AlteVik.AppDefines;
using AppDefines = AlteVik.AppDefines;
using static AlteVik.AppFunctions;
using static AlteVik.AppInformation;

namespace CommManager
{
    public partial class AppCommManager
    {
        /// <summary>
        /// Builds one Plu record from a row, column by column. Most members are set only when
        /// CheckAndGetFieldValue returns non-null, so a missing or empty column leaves the member
        /// at the value new Plu() gave it. The Convert calls throw OverflowException when a value
        /// does not fit the target width, for example a PluNo above 4294967295 or a TaxNo above
        /// 65535, so one out-of-range cell stops the whole record from being built.
        /// </summary>
        public static Plu MakePLUData(DataRow dtRow)
        {
            // Department 1 is used when the row has no department or gives 0, so the built record
            // always carries a nonzero department number.
            byte defaultDeptNo = 1;
            Object objCheck = null;
            Plu item = new Plu();

            //부서번호
            objCheck = CheckAndGetFieldValue(dtRow, "DeptNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // Zero is handled the same way as a missing value: DeptNo 0 gives nDepart 1, and
                // DeptNo 7 gives nDepart 7.
                if (Convert.ToUInt16(objCheck) == 0)
                {
                    item.nDepart = defaultDeptNo;
                }
                else
                {
                    item.nDepart = Convert.ToUInt16(objCheck);
                }
            }
            else
            {
                //지정하지 않으면 안메아리 현상 발생
                item.nDepart = defaultDeptNo;
            }

            //PLU번호
            objCheck = CheckAndGetFieldValue(dtRow, "PluNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPLU = Convert.ToUInt32(objCheck);
            }

            //아이템코드
            objCheck = CheckAndGetFieldValue(dtRow, "ItemCode", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nItemCode = Convert.ToUInt32(objCheck);
            }

            //개별플라이 코드
            objCheck = CheckAndGetFieldValue(dtRow, "PreFix", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strPrefix = Convert.ToString(objCheck);
            }

            //PLU 종류
            objCheck = CheckAndGetFieldValue(dtRow, "PluType", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPLUType = Convert.ToByte(objCheck);
            }

            //무게단위
            objCheck = CheckAndGetFieldValue(dtRow, "UnitWeight", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nWeightUnit = Convert.ToByte(objCheck);
            }

            //단가
            objCheck = CheckAndGetFieldValue(dtRow, "UnitPrice", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                Decimal fValue = Convert.ToDecimal(objCheck);
                // The decimal price becomes the scale's integer form using the app-wide price
                // decimal count. Point is passed as the delimiter because the value is already
                // numeric and is not locale text.
                item.nUnitPrice = ConvertPriceValueToScale(fValue, AppInformation.AppPriceDecimal, AppDefines.AppDelimiter.Point);
            }

            //TAX 번호
            objCheck = CheckAndGetFieldValue(dtRow, "TaxNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nTaxNo = Convert.ToUInt16(objCheck);
            }

            //그룹번호
            objCheck = CheckAndGetFieldValue(dtRow, "GroupNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nGroup = Convert.ToUInt16(objCheck);
            }

            //TARE 번호
            objCheck = CheckAndGetFieldValue(dtRow, "TareNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nTareNo = Convert.ToUInt16(objCheck);
            }

            //TARE
            objCheck = CheckAndGetFieldValue(dtRow, "Tare", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                Decimal fValue = Convert.ToDecimal(objCheck);
                // Tare is scaled with the weight decimal count, not the price one, so a change to
                // AppWeightDecimal changes how this field is encoded.
                item.nTare = ConvertWeightValueToScale(fValue, AppInformation.AppWeightDecimal, AppDefines.AppDelimiter.Point);
            }

            //고정무게
            objCheck = CheckAndGetFieldValue(dtRow, "FixedWeight", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // 포장육 가격 사용인 경우
                if (AppInformation.AppUsePackingPrice == 1)
                {
                    Decimal fValue = Convert.ToDecimal(objCheck);
                    // In packing-price mode the fixed weight is scaled with the price decimal
                    // count instead of the weight decimal count.
                    item.nFixWeight = ConvertWeightValueToScale(fValue, AppInformation.AppPriceDecimal, AppDefines.AppDelimiter.Point);
                }
                // 고정 입력 무게 Oz 단위 시 소수점 2자리가 아닌 1자리가 입력되어야 함.
                else if (AppInformation.AppUseOzUnitFixedWeight == 1)
                {
                    // In ounce mode the number goes to nFixWeight with no decimal scaling, so the
                    // column must already hold the value in the form the scale expects.
                    item.nFixWeight = Convert.ToUInt32(objCheck);
                }
                else
                {
                    Decimal fValue = Convert.ToDecimal(objCheck);
                    item.nFixWeight = ConvertWeightValueToScale(fValue, AppInformation.AppWeightDecimal, AppDefines.AppDelimiter.Point);
                }
            }

            //입수
            objCheck = CheckAndGetFieldValue(dtRow, "Pieces", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // 포장육 가격 표시(일본향) 사용 시 Area에 40인 경우 자른 후 변환함.
                if (AppInformation.AppUseDisclosureMeatPrice == 1)
                {
                    string sTemp = Convert.ToString(objCheck);
                    // At any other length, such as "1240", neither nPieces nor nNameFontSize5 is
                    // set from this column.
                    if (sTemp.Length == 6)
                    {
                        string sPieces = sTemp.Substring(0, 4);
                        string sArea = sTemp.Substring(4, 2);
                        item.nPieces = Convert.ToUInt16(sPieces);
                        item.nNameFontSize5 = Convert.ToByte(sArea);
                    }
                }
                else
                {
                    // Outside disclosure mode the whole value is the piece count, up to 65535.
                    item.nPieces = Convert.ToUInt16(objCheck);
                }
            }
            
            //입수단위
            objCheck = CheckAndGetFieldValue(dtRow, "QuantityUnitNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nQuatSymbol = Convert.ToByte(objCheck);
            }
            
            //판매일
            objCheck = CheckAndGetFieldValue(dtRow, "SellByDate", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // The sell-by date is widened to 32 bits, while the pack, produce and cook dates
                // below use 16 bits. Values above 65535 are accepted here but throw
                // OverflowException in those fields.
                item.nSellDate = Convert.ToUInt32(objCheck);
            }
            
            //판매시간
            objCheck = CheckAndGetFieldValue(dtRow, "SellByTime", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nSellTime = Convert.ToUInt16(objCheck);
            }

            //포장일자
            objCheck = CheckAndGetFieldValue(dtRow, "PackedDate", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPackDate = Convert.ToUInt16(objCheck);
            }

            //포장시간
            objCheck = CheckAndGetFieldValue(dtRow, "PackedTime", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPackTime = Convert.ToUInt16(objCheck);
            }

            //생산일자
            objCheck = CheckAndGetFieldValue(dtRow, "ProduceDate", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nProduceDate = Convert.ToUInt16(objCheck);
            }

            //제조일자
            objCheck = CheckAndGetFieldValue(dtRow, "CookByDate", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nCookDate = Convert.ToUInt16(objCheck);
            }

            //TARE 허용한계
            objCheck = CheckAndGetFieldValue(dtRow, "TarePercentLimit", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                Decimal fValue = Convert.ToDecimal(objCheck);
                // The tare limit and tare percent both use the percent decimal count, the same
                // setting MakeTaxrateData uses for tax ratios.
                item.nTareLimit = ConvertPercentValueToScale(fValue, AppInformation.AppPercentDecimal, AppDefines.AppDelimiter.Point);
            }

            //TARE %
            objCheck = CheckAndGetFieldValue(dtRow, "TarePercent", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                Decimal fValue = Convert.ToDecimal(objCheck);
                item.nPerTare = ConvertPercentValueToScale(fValue, AppInformation.AppPercentDecimal, AppDefines.AppDelimiter.Point);
            }

            //원산지
            objCheck = CheckAndGetFieldValue(dtRow, "OriginNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nOrigin = Convert.ToUInt16(objCheck);
            }

            //재료번호
            objCheck = CheckAndGetFieldValue(dtRow, "IngredientNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nIngredient = Convert.ToUInt16(objCheck);
            }

            //고정가격
            objCheck = CheckAndGetFieldValue(dtRow, "UseFixedPrice", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // The UseFixedPrice column feeds nPriceType directly, so whatever number the row
                // holds becomes the price type byte.
                item.nPriceType = Convert.ToByte(objCheck);
            }

            //이력추적번호
            objCheck = CheckAndGetFieldValue(dtRow, "TraceabilityNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nTraceability = Convert.ToUInt16(objCheck);
            }

            //라인1
            objCheck = CheckAndGetFieldValue(dtRow, "Name1", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strName1 = Convert.ToString(objCheck);
            }
           
            //라인2
            objCheck = CheckAndGetFieldValue(dtRow, "Name2", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strName2 = Convert.ToString(objCheck);
            }
           
            //라인3
            objCheck = CheckAndGetFieldValue(dtRow, "Name3", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strName3 = Convert.ToString(objCheck);
            }
           
            //라인4
            objCheck = CheckAndGetFieldValue(dtRow, "Name4", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strName4 = Convert.ToString(objCheck);
            }

            //라인5
            objCheck = CheckAndGetFieldValue(dtRow, "Name5", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strName5 = Convert.ToString(objCheck);
            }

            //라인6
            objCheck = CheckAndGetFieldValue(dtRow, "Name6", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strName6 = Convert.ToString(objCheck);
            }

            //라인7
            objCheck = CheckAndGetFieldValue(dtRow, "Name7", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strName7 = Convert.ToString(objCheck);
            }

            //라인8
            objCheck = CheckAndGetFieldValue(dtRow, "Name8", CONVERT_TYPE.String);
            // Name8 is assigned with no null test. Convert.ToString of a null object returns
            // string.Empty, so when the column is absent strName8 is set to empty rather than left
            // at its default.
            item.strName8 = Convert.ToString(objCheck);

            //라인1 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize1", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNameFontSize1 = Convert.ToByte(objCheck);
            }

            //라인2 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize2", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNameFontSize2 = Convert.ToByte(objCheck);
            }

            //라인3 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize3", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNameFontSize3 = Convert.ToByte(objCheck);
            }

            //라인4 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize4", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNameFontSize4 = Convert.ToByte(objCheck);
            }

            //라인5 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize5", CONVERT_TYPE.Numberic);
            // In disclosure mode the FontSize5 column is ignored, so the two-digit value taken
            // from Pieces stays in nNameFontSize5. This check depends on the Pieces block running
            // first.
            if (objCheck != null && AppInformation.AppUseDisclosureMeatPrice == 0) item.nNameFontSize5 = Convert.ToByte(objCheck);

            //라인6 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize6", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNameFontSize6 = Convert.ToByte(objCheck);
            }

            //라인7 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize7", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNameFontSize7 = Convert.ToByte(objCheck);
            }

            //라인8 폰트 크기
            objCheck = CheckAndGetFieldValue(dtRow, "FontSize8", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNameFontSize8 = Convert.ToByte(objCheck);
            }

            //라벨 번호
            objCheck = CheckAndGetFieldValue(dtRow, "LabelNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // The main label and barcode go into nLabel1 and nBarcode1, and the auxiliary ones
                // further down go into nLabel2 and nBarcode2.
                item.nLabel1 = Convert.ToUInt16(objCheck);
            }

            //바코드 번호
            objCheck = CheckAndGetFieldValue(dtRow, "BarcodeID", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nBarcode1 = Convert.ToUInt16(objCheck);
            }

            //판매메시지 번호
            objCheck = CheckAndGetFieldValue(dtRow, "SaleMsgNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nSaleMSG = Convert.ToUInt16(objCheck);
            }

            //직접원재료
            objCheck = (dtRow.Table.Columns.Contains("DtIngredientText")) ? dtRow["DtIngredientText"] : null;
            item.strDirectIngredient = Extensions.ToType(objCheck, string.Empty);
            // nDirectSize is the byte length of the text in the code page AppLanguageCode, not its
            // character count, so characters that need more than one byte count more than once.
            // The cast to ushort keeps only the low 16 bits, and GetEncoding throws if that code
            // page is not available.
            item.nDirectSize = (ushort)System.Text.Encoding.GetEncoding(AppInformation.AppLanguageCode).GetByteCount(item.strDirectIngredient);

            //직접원재료 보조
            objCheck = (dtRow.Table.Columns.Contains("DtIngredientText2")) ? dtRow["DtIngredientText2"] : null;
            item.strDirectIngredient2 = Extensions.ToType(objCheck, string.Empty);

            //그림 파일
            objCheck = (dtRow.Table.Columns.Contains("PictureFile")) ? dtRow["PictureFile"] : null;
            // NUL characters are removed first, then only the final file name is kept; for example
            // "pics\a.bmp" becomes "a.bmp" on Windows. MakePLUImageData reads the same column but
            // builds a full path under the image folder.
            item.strPictureFile = Path.GetFileName(Extensions.ToType(objCheck, string.Empty).Replace("\0", string.Empty));

            //특별가 
            objCheck = CheckAndGetFieldValue(dtRow, "SpecialPrice", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                Decimal fValue = Convert.ToDecimal(objCheck);
                // The special price is encoded exactly like the unit price, with the same price
                // decimal count.
                item.nSpecialPrice = ConvertPriceValueToScale(fValue, AppInformation.AppPriceDecimal, AppDefines.AppDelimiter.Point);
            }

            //영양성분
            objCheck = CheckAndGetFieldValue(dtRow, "NutrifactNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNutrifact = Convert.ToUInt16(objCheck);
            }
            
            //보조라벨 번호 
            objCheck = CheckAndGetFieldValue(dtRow, "AuxLabelNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nLabel2 = Convert.ToUInt16(objCheck);
            }

            //보조바코드 번호
            objCheck = CheckAndGetFieldValue(dtRow, "BarcodeID2", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nBarcode2 = Convert.ToUInt16(objCheck);
            }

            //그림 번호
            objCheck = CheckAndGetFieldValue(dtRow, "PictureNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPicture = Convert.ToUInt16(objCheck);
            }

            //이력추적 유지
            objCheck = CheckAndGetFieldValue(dtRow, "TraceabilityFlag", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nTraceItemFlag = Convert.ToByte(objCheck);
            }

            //실제 바코드
            objCheck = CheckAndGetFieldValue(dtRow, "ExeBarcode", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strBarcodeEx = Convert.ToString(objCheck);
            }

            //보너스 점수
            objCheck = CheckAndGetFieldValue(dtRow, "Bonus", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nBonus = Convert.ToUInt16(objCheck);
            }

            //연동 PLU 카운트
            objCheck = CheckAndGetFieldValue(dtRow, "LinkPluCount", CONVERT_TYPE.Numberic);
            // The link count and the two link department and PLU pairs are copied independently,
            // so nothing here checks that the count matches how many pairs are filled.
            if (objCheck != null)
            {
                item.nLinkPLUCount = Convert.ToUInt16(objCheck);
            }

            //연동 PLU 부서 번호1
            objCheck = CheckAndGetFieldValue(dtRow, "LinkDeptNo1", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nLinkPLUDept1 = Convert.ToUInt16(objCheck);
            }

            //연동 PLU 부서 번호2
            objCheck = CheckAndGetFieldValue(dtRow, "LinkDeptNo2", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nLinkPLUDept2 = Convert.ToUInt16(objCheck);
            }

            //연동 PLU 부서 번호
            objCheck = CheckAndGetFieldValue(dtRow, "CoupleDeptNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nCouplePLUDept = Convert.ToUInt16(objCheck);
            }

            //연동 PLU 번호1
            objCheck = CheckAndGetFieldValue(dtRow, "LinkPluNo1", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nLinkPLUNo1 = Convert.ToUInt32(objCheck);
            }

            //연동 PLU 번호2
            objCheck = CheckAndGetFieldValue(dtRow, "LinkPluNo2", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nLinkPLUNo2 = Convert.ToUInt32(objCheck);
            }

            //연동 PLU 번호
            objCheck = CheckAndGetFieldValue(dtRow, "CouplePLUNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nCouplePLUNo = Convert.ToUInt32(objCheck);
            }

            //참조 부서 번호
            objCheck = CheckAndGetFieldValue(dtRow, "RefDeptNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nRefPLUDept = Convert.ToUInt16(objCheck);
            }

            //참조 PLU 번호
            objCheck = CheckAndGetFieldValue(dtRow, "RefPLUNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nRefPLUNo = Convert.ToUInt32(objCheck);
            }

            //판매 기한
            objCheck = CheckAndGetFieldValue(dtRow, "SellByDateFlag", CONVERT_TYPE.Numberic);
            // The four date and time flags are stored as single bytes, so any value above 255
            // throws OverflowException.
            if (objCheck != null)
            {
                item.nSellByDateFlag = Convert.ToByte(objCheck);
            }

            //판매 시간
            objCheck = CheckAndGetFieldValue(dtRow, "SellByTimeFlag", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nSellByTimeFlag = Convert.ToByte(objCheck);
            }

            //포장 기한
            objCheck = CheckAndGetFieldValue(dtRow, "PackedDateFlag", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPackedDateFlag = Convert.ToByte(objCheck);
            }

            //포장 시간
            objCheck = CheckAndGetFieldValue(dtRow, "PackedTimeFlag", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPackedTimeFlag = Convert.ToByte(objCheck);
            }

            //GTIN Type
            objCheck = CheckAndGetFieldValue(dtRow, "GTINType", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.btGTINType = Convert.ToByte(objCheck);
            }

            //Net Weight Decimal
            objCheck = CheckAndGetFieldValue(dtRow, "NetWeightDecimal", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.btNetWeightDecimal = Convert.ToByte(objCheck);
            }

            //GTIN Code
            objCheck = CheckAndGetFieldValue(dtRow, "GTINCode", CONVERT_TYPE.String);
            // The GTIN, unit-contained, lot and serial fields are requested as String and stored
            // as text, not as numbers.
            if (objCheck != null)
            {
                item.strGTINCode = Convert.ToString(objCheck);
            }

            //Unit contained
            objCheck = CheckAndGetFieldValue(dtRow, "Unitcontained", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strUnitContained = Convert.ToString(objCheck);
            }

            //LOT
            objCheck = CheckAndGetFieldValue(dtRow, "LotNo", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strLOTNo = Convert.ToString(objCheck);
            }

            //Serial Number
            objCheck = CheckAndGetFieldValue(dtRow, "SerialNo", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                item.strSerialNumber = Convert.ToString(objCheck);
            }

            // A Plu is returned even if no column matched. It then holds its defaults, nDepart 1
            // and an empty strName8.
            return item;
        }

        /// <summary>
        /// Builds an image entry for the row's picture file, placed under AppPath.AppImagePath,
        /// only when that file exists on disk. Otherwise it returns null, so callers must test the
        /// result before sending it.
        /// </summary>
        public static Plu_image MakePLUImageData(DataRow dtRow)
        {
            Plu_image item = null;
            //그림 파일
            object objCheck = (dtRow.Table.Columns.Contains("PictureFile")) ? dtRow["PictureFile"] : null;
            // The NUL-stripped name is joined to the image folder. If the name is empty,
            // Path.Combine returns the folder itself, and File.Exists returns false for a
            // directory, so the method returns null.
            string filePath = System.IO.Path.Combine(AppPath.AppImagePath, Extensions.ToType(objCheck, string.Empty).Replace("\0", string.Empty));
            // Plu_image 인 경우 Plu에서 등록한 이미지 id와 실제 이미지 명이 일치하지 않을 경우 메모리 부족을 야기시키는 문제 해결에 따라 체크 로직 추가.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                item = new Plu_image() { strName = filePath };
            return item;
        }

        /// <summary>
        /// Builds a department record from the Code, Speedkey and DeptName columns. A missing
        /// column leaves that member at its default.
        /// </summary>
        public static Depart MakeDepartmentData(DataRow dtRow)
        {
            Depart item = new Depart();
            Object objCheck = null;

            //부서 no
            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }
            
            //speed key
            objCheck = CheckAndGetFieldValue(dtRow, "Speedkey", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nSpeedKey = Convert.ToUInt32(objCheck);
            }

            //부서 명
            objCheck = CheckAndGetFieldValue(dtRow, "DeptName", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strName = Convert.ToString(objCheck);
            }
           
            return item;
        }

        /// <summary>
        /// Builds a group record from the Code and GroupName columns. Either member stays at its
        /// default when its column is missing.
        /// </summary>
        public static Group MakeGroupData(DataRow dtRow)
        {
            Group item = new Group();
            Object objCheck = null;

            //그룹 no
            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }

            //그룹 명
            objCheck = CheckAndGetFieldValue(dtRow, "GroupName", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strName = Convert.ToString(objCheck);
            }

            return item;
        }

        /// <summary>
        /// Builds a tax record: number, type and rate. The rate is the only member that goes
        /// through a scaling helper.
        /// </summary>
        public static Tax MakeTaxrateData(DataRow dtRow)
        {
            Tax item = new Tax();
            Object objCheck = null;

            //Tax no
            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }
           
            //TaxType
            objCheck = CheckAndGetFieldValue(dtRow, "TaxType", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nType = Convert.ToUInt16(objCheck);
            }

            //Ratio
            objCheck = CheckAndGetFieldValue(dtRow, "Ratio", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // The ratio is encoded with the percent decimal count, the same setting used for
                // the PLU tare percent fields.
                item.nValue = ConvertPercentValueToScale(Convert.ToDecimal(objCheck),
                                                        AppInformation.AppPercentDecimal,
                                                        AppDefines.AppDelimiter.Point);
            }

            return item;
        }

        /// <summary>
        /// Builds a sale message record from Code and Message. The message text goes to strName.
        /// </summary>
        public static SaleMsg MakeSaleMsgData(DataRow dtRow)
        {
            SaleMsg item = new SaleMsg();
            Object objCheck = null;

            //메시지 no
            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }

            //메시지
            objCheck = CheckAndGetFieldValue(dtRow, "Message", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strName = Convert.ToString(objCheck);
            }

            return item;
        }

        /// <summary>
        /// Builds an origin record from Code and OriginName. The name goes to strName.
        /// </summary>
        public static Origin MakeOriginData(DataRow dtRow)
        {
            Origin item = new Origin();
            Object objCheck = null;

            //원산지 no
            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }

            //원산지 명
            objCheck = CheckAndGetFieldValue(dtRow, "OriginName", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strName = Convert.ToString(objCheck);
            }

            return item;
        }

        // 바코드 부분
        public static Barcode MakeBarcodeData(DataRow dtRow)
        {
            // Builds a barcode definition record from the Code, BarcodeType, Format, FormatNo and
            // BarcodeName columns.
            Barcode item = new Barcode();
            Object objCheck = null;

            //barcode Code
            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }
            
            objCheck = CheckAndGetFieldValue(dtRow, "BarcodeType", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nType = Convert.ToUInt16(objCheck);
            }

            // The format pattern is kept as a string in strFormat, while FormatNo is stored
            // separately as a 16-bit number.
            objCheck = CheckAndGetFieldValue(dtRow, "Format", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strFormat = Convert.ToString(objCheck);
            }

            objCheck = CheckAndGetFieldValue(dtRow, "FormatNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nFormatNo = Convert.ToUInt16(objCheck);
            }

            //BarcodeName
            objCheck = CheckAndGetFieldValue(dtRow, "BarcodeName", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strName = Convert.ToString(objCheck);
            }

            return item;
        }


        /// <summary>
        /// Builds a tare table record from the Code, TareValue and TareName columns.
        /// </summary>
        public static Tare MakeTareData(DataRow dtRow)
        {
            Tare item = new Tare();
            Object objCheck = null;

            //Tare
            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }

            // Every tare built here is marked with the fixed tare type, whatever the row contains.
            item.nType = (UInt16)AppDefines.TareType.Fixed;

            //TareValue
            objCheck = CheckAndGetFieldValue(dtRow, "TareValue", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // The tare value uses the weight decimal count, like the Tare field of a PLU.
                item.nValue = ConvertWeightValueToScale(Convert.ToDecimal(objCheck),
                                                        AppInformation.AppWeightDecimal,
                                                        AppDefines.AppDelimiter.Point);
            }

            //TareName
            objCheck = CheckAndGetFieldValue(dtRow, "TareName", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strName = Convert.ToString(objCheck);
            }

            return item;
        }

        /// <summary>
        /// Builds a symbol record from Code and Symbol. The symbol text goes to strName.
        /// </summary>
        public static Symbol MakeSymbolData(DataRow dtRow)
        {
            Symbol item = new Symbol();
            Object objCheck = null;

            objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }

            //심볼
            objCheck = CheckAndGetFieldValue(dtRow, "Symbol", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.strName = Convert.ToString(objCheck);
            }

            return item;
        }

        /// <summary>
        /// Builds a discount record. With isGlobalDiscount the sub-data type follows the row's
        /// PluType; without it the record is always a per-PLU promotion. The rest of the method
        /// fills the same members in both cases.
        /// </summary>
        public static Discount MakeDiscountData(DataRow dtRow, bool isGlobalDiscount = false)
        {
            Discount item = new Discount();
            Object objCheck = null;

            if (isGlobalDiscount)
            {
                objCheck = CheckAndGetFieldValue(dtRow, "PluType", CONVERT_TYPE.Numberic);
                // Convert.ToInt16 of a null object returns 0, so a missing PluType gives 0. Any
                // PluType other than the three listed leaves subType at 0, and that 0 is what
                // SetSubData receives.
                int pluType = Convert.ToInt16(objCheck);
                int subType = 0;
                switch (pluType)
                {
                    case (Int32)AppDefines.PluType.UnitPricePLU:
                        subType = (Int32)AppDefines.DataTpyeDiscount.GTotalUnitType;
                        break;
                    case (Int32)AppDefines.PluType.FixedWeightPLU:
                        subType = (Int32)AppDefines.DataTpyeDiscount.GTotalFixType;
                        break;
                    case (Int32)AppDefines.PluType.RandomtWeightPLU:
                        subType = (Int32)AppDefines.DataTpyeDiscount.GTotalRandomType;
                        break;
                }

                item.SetSubData(subType);
            }
            else
            {
                // Non-global discounts always use the PluPrm sub-data type.
                item.SetSubData((Int32)AppDefines.DataTpyeDiscount.PluPrm);
            }

            // Record number 1 is set for every discount built here, global or per-PLU.
            item.nNo = 1;
            
            //부서번호
            objCheck = CheckAndGetFieldValue(dtRow, "DeptNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nDeptNo = Convert.ToUInt32(objCheck);
            }

            //PLU번호
            objCheck = CheckAndGetFieldValue(dtRow, "PluNo", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPluNo = Convert.ToUInt32(objCheck);
            }

            //PluType
            objCheck = CheckAndGetFieldValue(dtRow, "PluType", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nPluType = Convert.ToUInt16(objCheck);
                
            }
            //할인종류
            objCheck = CheckAndGetFieldValue(dtRow, "DCType", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nDiscountType = Convert.ToUInt16(objCheck);
            }

            //할인설정1금액/수
            objCheck = CheckAndGetFieldValue(dtRow, "Target1", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                string stringValue = Convert.ToString(objCheck);
                // Target and value columns are read as text, converted to a scaled number using
                // the app delimiter, then narrowed to 16 bits. A scaled result above 65535 throws
                // OverflowException.
                item.nTarget1 = Convert.ToUInt16(ConvertPointNumberWithDelimiterToScale(stringValue, AppInformation.AppDelimiter));
            }

            //할인설정1가격
            objCheck = CheckAndGetFieldValue(dtRow, "Value1", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                string stringValue = Convert.ToString(objCheck);
                item.nValue1 = Convert.ToUInt16(ConvertPointNumberWithDelimiterToScale(stringValue, AppInformation.AppDelimiter));
            }

            //할인설정2금액/수
            objCheck = CheckAndGetFieldValue(dtRow, "Target2", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                string stringValue = Convert.ToString(objCheck);
                item.nTarget2 = Convert.ToUInt16(ConvertPointNumberWithDelimiterToScale(stringValue, AppInformation.AppDelimiter));
            }

            //할인설정2가격
            objCheck = CheckAndGetFieldValue(dtRow, "Value2", CONVERT_TYPE.String);
            if (objCheck != null)
            {
                string stringValue = Convert.ToString(objCheck);
                item.nValue2 = Convert.ToUInt16(ConvertPointNumberWithDelimiterToScale(stringValue, AppInformation.AppDelimiter));
            }

            // 옵션1-시작일자
            objCheck = CheckAndGetFieldValue(dtRow, "BeginDate", CONVERT_TYPE.DateTime);
            // Dates are stored as three bytes: year minus 2000, month and day, so a year of 2031
            // is stored as 31. The byte cast keeps only the low 8 bits for years outside 2000 to
            // 2255.
            if (objCheck != null)
            {
                DateTime stringValue = Convert.ToDateTime(objCheck);
                item.arrStartDate[0] = (byte)(stringValue.Year - 2000);
                item.arrStartDate[1] = (byte)stringValue.Month;
                item.arrStartDate[2] = (byte)stringValue.Day;
            }

            // 옵션1-시작시간
            objCheck = CheckAndGetFieldValue(dtRow, "BeginTime", CONVERT_TYPE.DateTime);
            // Only the time-of-day part of BeginTime is used. Hour, minute and second each go into
            // one byte, and the date part of the value is ignored.
            if (objCheck != null)
            {
                DateTime stringValue = Convert.ToDateTime(objCheck);
                item.arrStartTime[0] = (byte)stringValue.Hour;
                item.arrStartTime[1] = (byte)stringValue.Minute;
                item.arrStartTime[2] = (byte)stringValue.Second;
            }

            // 옵션1-종료일자
            objCheck = CheckAndGetFieldValue(dtRow, "EndDate", CONVERT_TYPE.DateTime);
            if (objCheck != null)
            {
                DateTime stringValue = Convert.ToDateTime(objCheck);
                item.arrEndDate[0] = (byte)(stringValue.Year - 2000);
                item.arrEndDate[1] = (byte)stringValue.Month;
                item.arrEndDate[2] = (byte)stringValue.Day;
            }

            // 옵션1-종료시간
            objCheck = CheckAndGetFieldValue(dtRow, "EndTime", CONVERT_TYPE.DateTime);
            if (objCheck != null)
            {
                DateTime stringValue = Convert.ToDateTime(objCheck);
                item.arrEndTime[0] = (byte)stringValue.Hour;
                item.arrEndTime[1] = (byte)stringValue.Minute;
                item.arrEndTime[2] = (byte)stringValue.Second;
            }

            //선택요일-일요일 USE
            objCheck = CheckAndGetFieldValue(dtRow, "Sunday", CONVERT_TYPE.Numberic);
            // arrWeek runs from index 0 for Sunday to index 6 for Saturday. Convert.ToBoolean
            // turns any nonzero number into true, so 0 means the day is off and 1 or 2 means it is
            // on.
            if (objCheck != null)
            {
                item.arrWeek[0] = Convert.ToBoolean(objCheck);
            }

            //선택요일-월요일 USE
            objCheck = CheckAndGetFieldValue(dtRow, "Monday", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.arrWeek[1] = Convert.ToBoolean(objCheck);
            }

            //선택요일-화요일 USE
            objCheck = CheckAndGetFieldValue(dtRow, "Tuesday", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.arrWeek[2] = Convert.ToBoolean(objCheck);
            }

            //선택요일-수요일 USE
            objCheck = CheckAndGetFieldValue(dtRow, "Wednesday", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.arrWeek[3] = Convert.ToBoolean(objCheck);
            }

            //선택요일-목요일 USE
            objCheck = CheckAndGetFieldValue(dtRow, "Thursday", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.arrWeek[4] = Convert.ToBoolean(objCheck);
            }

            //선택요일-금요일 USE
            objCheck = CheckAndGetFieldValue(dtRow, "Friday", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.arrWeek[5] = Convert.ToBoolean(objCheck);
            }

            //선택요일-토요일 USE
            objCheck = CheckAndGetFieldValue(dtRow, "Saturday", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.arrWeek[6] = Convert.ToBoolean(objCheck);
            }

            //FSP 후 잔돈 계산
            objCheck = CheckAndGetFieldValue(dtRow, "FSP", CONVERT_TYPE.Numberic);
            // The FSP column sets blFSP. As with the weekdays, any nonzero number becomes true.
            if (objCheck != null)
            {
                item.blFSP = Convert.ToBoolean(objCheck);
            }

            // Members whose columns are missing keep the defaults from new Discount(), including
            // the date, time and weekday arrays.
            return item;
        }

        /// <summary>
        /// Builds a discount record that carries only the priority choice. It has the Priority
        /// sub-data type and record number 1, and no row is read.
        /// </summary>
        public static Discount MakeDiscountPriorityData(int nSelectedValue)
        {
            Discount item = new Discount();

            item.SetSubData((Int32)AppDefines.DataTpyeDiscount.Priority);

            item.nNo = (UInt32)1;

            // A negative nSelectedValue makes Convert.ToUInt32 throw OverflowException.
            item.nPriority = Convert.ToUInt32(nSelectedValue);
            return item;
        }

        /// <summary>
        /// Builds a discount key record from the Code and DiscountRate columns.
        /// </summary>
        public static DiscountKey MakeDiscountKeyData(DataRow dtRow)
        {
            DiscountKey item = new DiscountKey();

            //NO
            Object objCheck = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                item.nNo = Convert.ToUInt32(objCheck);
            }
           
            //DiscountRate
            objCheck = CheckAndGetFieldValue(dtRow, "DiscountRate", CONVERT_TYPE.Numberic);
            if (objCheck != null)
            {
                // The discount rate is copied as a plain integer with no percent scaling, unlike
                // the tax ratio in MakeTaxrateData.
                item.nDiscountRate = Convert.ToUInt32(objCheck);
            }

            return item;
        }
    }
}
