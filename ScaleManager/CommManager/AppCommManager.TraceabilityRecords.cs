/*
 * Turns single DataRow records into GaltaVia.Data.Structure records: UK and EU nutrition tables,
 * origin traceability with its country, slaughterhouse and cutting-hall lists, the Korean
 * traceability set with its lookup lists, and store data. Every builder follows one pattern. It
 * creates a record with constructor defaults, then for each column calls CheckAndGetFieldValue and
 * copies the result only when it is non-null, converting through Convert or
 * AppFunctions.ConvertWeightValueToScale. The builders are static, share no state and can be
 * called in any order. They relate only through numeric codes that one record stores and another
 * defines in its nNo. Every conversion exception escapes to the caller, so one bad cell loses the
 * whole row.
 */
using System;
using System.Data;


using GaltaVia.Data.Structure;


using AlteVik;
using AlteVik.AppDefines;
using AppDefines = AlteVik.AppDefines;

namespace CommManager
{
    public partial class AppCommManager
    {

        #region Make Class Instance Function

        /// <summary>
        /// Builds a UK nutrition record from one row. Each column is copied only when
        /// CheckAndGetFieldValue returns non-null, so an absent or empty column leaves that field
        /// at the default of a new Nutrition. Values are never overwritten with zero.
        /// </summary>
        public static GaltaVia.Data.Structure.Nutrition MakeNutritionData_UK(DataRow dtRow)
        {
            // Fields not written below keep whatever this constructor sets. arrValue is indexed up
            // to 16 with no allocation here, so it must already exist with at least 17 elements.
            GaltaVia.Data.Structure.Nutrition strNutrition = new GaltaVia.Data.Structure.Nutrition();
            // oRet is reassigned by every lookup, so each null check sees only the current column,
            // and a value from an earlier column can never be copied into a later field.
            object oRet = null;

            // Code becomes nNo. Convert.ToUInt32 throws on negative values or values above
            // 4294967295, and the exception propagates to the caller with no partial record
            // returned.
            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            // If the lookup yields a decimal or double such as 12.5, Convert.ToUInt32 rounds half
            // to even and stores 12, while 13.5 becomes 14. Text is parsed as a whole number and
            // throws FormatException otherwise.
            if (oRet != null)
                strNutrition.nNo = Convert.ToUInt32(oRet);

            // Convert.ToString gives the text form of whatever object the lookup returned, so a
            // numeric cell such as 42 arrives in strName as "42".
            oRet = CheckAndGetFieldValue(dtRow, "Description", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.strName = Convert.ToString(oRet);

            // ServSizeText fills strServingSize, while the ServSize column further down fills
            // nServingSize. The two are set independently, so a row may carry either, both or
            // neither.
            oRet = CheckAndGetFieldValue(dtRow, "ServSizeText", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.strServingSize = Convert.ToString(oRet);

            // ServPer is copied as text with no numeric check.
            oRet = CheckAndGetFieldValue(dtRow, "ServPer", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.strServingPer = Convert.ToString(oRet);

            // NutriUnit is stored as a raw integer code through Convert.ToUInt32. It does not go
            // through ConvertWeightValueToScale like the size columns below.
            oRet = CheckAndGetFieldValue(dtRow, "NutriUnit", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.nServingUnit = Convert.ToUInt32(oRet);

            // Every weight-converted column first goes through Convert.ToDecimal, which parses
            // text with the current culture and throws FormatException on non-numeric text. One
            // bad nutrient cell therefore stops the whole record.
            oRet = CheckAndGetFieldValue(dtRow, "ServSize", CONVERT_TYPE.Numberic);
            // The second argument of ConvertWeightValueToScale is chosen per field and differs
            // between this UK builder and the EU builder. Changing it changes the value sent for
            // that slot, so keep it matched to what the scale expects for that nutrient.
            if (oRet != null)
                strNutrition.nServingSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "BaseSize", CONVERT_TYPE.Numberic);
            // Here BaseSize passes 1, while the EU builder passes 0 for the same column. A shared
            // helper must not merge the two calls.
            if (oRet != null)
                strNutrition.nBaseSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Calories", CONVERT_TYPE.Numberic);
            // The arrValue index is the slot the scale reads each nutrient from, not the column
            // order. Reordering, inserting or removing an entry shifts every later slot, so Salt
            // must stay at 15 and Energy at 16.
            if (oRet != null)
                strNutrition.arrValue[0] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            // CaloriesFat passes 1 as the second argument, while Calories above passes 0. The
            // argument belongs to the field, not to its neighbour, so set it line by line.
            oRet = CheckAndGetFieldValue(dtRow, "CaloriesFat", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[1] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            // TotalFat always lands at slot 2. A row with TotalFat but no CaloriesFat leaves slot
            // 1 at its constructor value instead of moving TotalFat down a slot.
            oRet = CheckAndGetFieldValue(dtRow, "TotalFat", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[2] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "SaturatedFat", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[3] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            // TransFat is read only by this UK builder, and the EU layout has no slot for it.
            oRet = CheckAndGetFieldValue(dtRow, "TransFat", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[4] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            // Cholesterole and Sodium go back to 0 after fat slots 2 to 4, which pass 1. The
            // lookup uses the literal text Cholesterole, so the row's column must carry that exact
            // name.
            oRet = CheckAndGetFieldValue(dtRow, "Cholesterole", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[5] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Sodium", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[6] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            // Slots 7 to 10, Carbohydrate through Protein, all pass 1.
            oRet = CheckAndGetFieldValue(dtRow, "Carbohydrate", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[7] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "DietaryFibers", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[8] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Sugars", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[9] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Protein", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[10] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            // Slots 11 to 14, VitaminA, Calcium, VitaminC and Iron, all pass 0.
            oRet = CheckAndGetFieldValue(dtRow, "VitaminA", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[11] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Calcium", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[12] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "VitaminC", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[13] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Iron", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[14] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            // Salt is the only UK field that passes 2.
            oRet = CheckAndGetFieldValue(dtRow, "Salt", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[15] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            // Energy is read last. The order of the reads does not change the result, because each
            // one writes its own field, but each slot index does.
            oRet = CheckAndGetFieldValue(dtRow, "Energy", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[16] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            // When no column yields a value, the record is returned exactly as constructed rather
            // than as null.
            return strNutrition;
        }

        /// <summary>
        /// Builds the EU nutrition record. It uses the same pattern as the UK builder, but with its
        /// own array layout and its own per-field second argument for the weight conversion.
        /// </summary>
        public static GaltaVia.Data.Structure.NutritionEU MakeNutritionData_EU(DataRow dtRow)
        {
            // arrValue is indexed up to 38 below, so NutritionEU must arrive with at least 39
            // elements allocated. Any other field keeps its constructor value when its column
            // gives nothing.
            GaltaVia.Data.Structure.NutritionEU strNutrition = new GaltaVia.Data.Structure.NutritionEU();
            object oRet = null;

            // Code, Description, ServSizeText, ServPer and NutriUnit are read and converted
            // exactly as in the UK builder, with the same rounding and parse failures from
            // Convert.ToUInt32.
            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "Description", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.strName = Convert.ToString(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "ServSizeText", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.strServingSize = Convert.ToString(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "ServPer", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.strServingPer = Convert.ToString(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "NutriUnit", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.nServingUnit = Convert.ToUInt32(oRet);

            // ServSize passes 0 in both builders.
            oRet = CheckAndGetFieldValue(dtRow, "ServSize", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.nServingSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "BaseSize", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.nBaseSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            // The EU layout reads no CaloriesFat, TransFat, Cholesterole, Sodium or Energy column,
            // so those cells are ignored here. It also reads MonoUnsaturates, PolyUnsaturates,
            // Polyols, Starch and the vitamins and minerals, none of which the UK builder reads
            // except VitaminA, VitaminC, Calcium and Iron.
            oRet = CheckAndGetFieldValue(dtRow, "Calories", CONVERT_TYPE.Numberic);
            // The EU slot layout is independent of the UK one: TotalFat is slot 1 here but slot 2
            // in the UK builder. Indices run 0 to 38 and must stay in this order.
            if (oRet != null)
                strNutrition.arrValue[0] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 0, AppDefines.AppDelimiter.Kilogram);

            // Slots 1 to 4, the fat columns, pass 2, whereas the UK fat slots pass 1.
            oRet = CheckAndGetFieldValue(dtRow, "TotalFat", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[1] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "SaturatedFat", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[2] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "MonoUnsaturates", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[3] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "PolyUnsaturates", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[4] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            // Slots 5 to 9, Carbohydrate through DietaryFibers, pass 1.
            oRet = CheckAndGetFieldValue(dtRow, "Carbohydrate", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[5] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Sugars", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[6] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Polyols", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[7] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);
          
            oRet = CheckAndGetFieldValue(dtRow, "Starch", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[8] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "DietaryFibers", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[9] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            // Protein and Salt, at slots 10 and 11, pass 2. Salt therefore sits at 11 here but at
            // 15 in the UK array.
            oRet = CheckAndGetFieldValue(dtRow, "Protein", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[10] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Salt", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[11] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            // The vitamin block from slot 12 to 24 mixes its arguments field by field. VitaminD,
            // Thiamin through VitaminB6, VitaminB12 and PanthothenicAcid pass 2, and the others
            // pass 1.
            oRet = CheckAndGetFieldValue(dtRow, "VitaminA", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[12] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "VitaminD", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[13] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "VitaminE", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[14] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "VitaminK", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[15] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "VitaminC", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[16] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Thiamin", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[17] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Riboflavin", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[18] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            // The lookup keys Niachin and PanthothenicAcid are literal text, and the row's columns
            // must carry those exact names.
            oRet = CheckAndGetFieldValue(dtRow, "Niachin", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[19] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "VitaminB6", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[20] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "FolicAcid", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[21] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "VitaminB12", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[22] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Biotin", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[23] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "PanthothenicAcid", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[24] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            // Minerals from Potassium to Magnesium, slots 25 to 29, pass 1.
            oRet = CheckAndGetFieldValue(dtRow, "Potassium", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[25] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Chloride", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[26] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Calcium", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[27] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Phosphorus", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[28] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Magnesium", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[29] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            // Iron, Zinc, Copper and Manganese, slots 30 to 33, pass 2. Iron sits at slot 14 in
            // the UK array.
            oRet = CheckAndGetFieldValue(dtRow, "Iron", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[30] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Zinc", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[31] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Copper", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[32] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Manganese", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[33] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 2, AppDefines.AppDelimiter.Kilogram);

            // Fluoride through Iodine, slots 34 to 38, pass 1, and Iodine at slot 38 is the last
            // one written.
            oRet = CheckAndGetFieldValue(dtRow, "Fluoride", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[34] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Selenium", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[35] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Chromium", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[36] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Molybdenum", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[37] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            oRet = CheckAndGetFieldValue(dtRow, "Iodine", CONVERT_TYPE.Numberic);
            if (oRet != null)
                strNutrition.arrValue[38] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(oRet), 1, AppDefines.AppDelimiter.Kilogram);

            // As with the UK builder, a row with no usable column still returns the constructed
            // record.
            return strNutrition;
        }

        /// <summary>
        /// Builds the origin record. Country, slaughterhouse and cutting hall are stored as numeric
        /// codes, not names. The names come from the Nation, Slaught and Cutting records built
        /// below, keyed by the same codes.
        /// </summary>
        public static GaltaVia.Data.Structure.Traceability MakeTraceabilityData(DataRow dtRow)
        {
            // A code field left at its constructor value looks the same to the caller as one read
            // from the row, because nothing records which columns were present.
            GaltaVia.Data.Structure.Traceability stTrace = new GaltaVia.Data.Structure.Traceability();
            object oRet = null;

            // Code becomes nNo under the same Convert.ToUInt32 rules as the nutrition builders, so
            // a negative code throws OverflowException.
            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stTrace.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "Description", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stTrace.strName = Convert.ToString(oRet);

            // Born and bred country are separate codes and may differ. Each one is set only if its
            // own column yields a value.
            oRet = CheckAndGetFieldValue(dtRow, "BornCountry", CONVERT_TYPE.Numberic);
            // A country code of 0 is stored like any other value, and this builder gives zero no
            // special meaning.
            if (oRet != null)
                stTrace.nBornNation = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "BredCountry", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stTrace.nBredNation = Convert.ToUInt32(oRet);

            // The slaughterhouse code is compared against nNo from MakeSlaughterHouseData, so a
            // value of 7 here points at the Slaught record whose Code column was 7. Nothing here
            // checks that such a record exists.
            oRet = CheckAndGetFieldValue(dtRow, "SlaughterHouseCode", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stTrace.nSlaughtHouse = Convert.ToUInt32(oRet);

            // CuttingHallCode points at nNo of a Cutting record from MakeCuttingHallData in the
            // same way.
            oRet = CheckAndGetFieldValue(dtRow, "CuttingHallCode", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stTrace.nCuttingHall = Convert.ToUInt32(oRet);

            return stTrace;
        }

        /// <summary>
        /// One entry per country. nNo is the code that Traceability, Slaught and Cutting refer to.
        /// </summary>
        public static GaltaVia.Data.Structure.Nation MakeCountryData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Nation stNation = new GaltaVia.Data.Structure.Nation();
            object oRet = null;

            // nNo is the value that BornCountry, BredCountry and CountryCode in the other builders
            // are compared against. Each call sees only one row, so duplicate codes across rows
            // are not detected here.
            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stNation.nNo = Convert.ToUInt32(oRet);

            // Only Code and CountryName are read, and any other column of the row has no effect.
            oRet = CheckAndGetFieldValue(dtRow, "CountryName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stNation.strName = Convert.ToString(oRet);

            return stNation;
        }

        /// <summary>
        /// The slaughterhouse record carries its own country code. That code is read from the
        /// CountryCode column, not derived from any traceability record.
        /// </summary>
        public static GaltaVia.Data.Structure.Slaught MakeSlaughterHouseData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Slaught stSlaught = new GaltaVia.Data.Structure.Slaught();
            object oRet = null;

            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stSlaught.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "SlaughterHouseName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stSlaught.strName = Convert.ToString(oRet);

            // CountryCode is compared against nNo from MakeCountryData. Because it is read
            // independently, a slaughterhouse and a traceability record that points to it can name
            // different countries.
            oRet = CheckAndGetFieldValue(dtRow, "CountryCode", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stSlaught.nNation = Convert.ToUInt32(oRet);

            return stSlaught;
        }

        /// <summary>
        /// The cutting hall follows the same layout as the slaughterhouse record: code, name and
        /// country code.
        /// </summary>
        public static GaltaVia.Data.Structure.Cutting MakeCuttingHallData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Cutting stCutting = new GaltaVia.Data.Structure.Cutting();
            object oRet = null;

            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stCutting.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "CuttingHallName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stCutting.strName = Convert.ToString(oRet);

            // The same rule holds for the cutting hall: its country code stands alone and is not
            // checked against the Nation records.
            oRet = CheckAndGetFieldValue(dtRow, "CountryCode", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stCutting.nNation = Convert.ToUInt32(oRet);

            return stCutting;
        }

        /// <summary>
        /// Unlike Traceability, the Korean record keeps the traceability ID, slaughterhouse and
        /// breed as text. The grade, however, is a numeric code that matches nNo of a Ktrace_Grade
        /// entry.
        /// </summary>
        public static GaltaVia.Data.Structure.KTraceability MakeKrTraceabilityData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.KTraceability stKorTrace = new GaltaVia.Data.Structure.KTraceability();
            object oRet = null;

            // Code goes to nNo under the same UInt32 rules, and only Grade below is narrowed
            // further.
            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorTrace.nNo = Convert.ToUInt32(oRet);

            // The traceability ID is kept as a string, so any leading zeros in the column survive
            // when it is text.
            oRet = CheckAndGetFieldValue(dtRow, "TraceabilityId", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorTrace.strTraceabilityID = Convert.ToString(oRet);

            // SlaughterHouse is free text here, and nothing ties it to the numeric codes from
            // MakeKrSlaughterData.
            oRet = CheckAndGetFieldValue(dtRow, "SlaughterHouse", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorTrace.strSlaughtHouse = Convert.ToString(oRet);

            // The date is the one field read with the DateTime conversion type, and it is split
            // into separate year, month and day numbers. Time of day is dropped, so 2016-03-05
            // 14:30 becomes 2016, 3 and 5. If the field is missing, all three parts keep their
            // default values rather than only one of them.
            oRet = CheckAndGetFieldValue(dtRow, "SlaughtDate", CONVERT_TYPE.DateTime);
            if (oRet != null)
            {
                // Convert.ToDateTime returns a DateTime value unchanged and parses text with the
                // current culture. A text date such as 05/03/2016 therefore reads as day 5 or
                // month 5 depending on the culture, and text that cannot be parsed throws
                // FormatException.
                DateTime srcTime = Convert.ToDateTime(oRet);
                // Convert.ToUInt16 cannot overflow here because DateTime limits Year to 1 to 9999,
                // Month to 1 to 12 and Day to 1 to 31.
                stKorTrace.nSlaughtYear = Convert.ToUInt16(srcTime.Year);
                stKorTrace.nSlaughtMonth = Convert.ToUInt16(srcTime.Month);
                stKorTrace.nSlaughtDay = Convert.ToUInt16(srcTime.Day);
            }

            // Breed, and FarmAddress further down, are copied as text with no code lookup.
            oRet = CheckAndGetFieldValue(dtRow, "Breed", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorTrace.strBreed = Convert.ToString(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "Grade", CONVERT_TYPE.Numberic);
            // Grade is narrowed to UInt16, so any value above 65535 or below 0 throws
            // OverflowException, which aborts the whole record. The other codes are UInt32 and
            // fail the same way on negative input.
            if (oRet != null)
                stKorTrace.nGradeNo = Convert.ToUInt16(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "FarmAddress", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorTrace.strFarm = Convert.ToString(oRet);

            return stKorTrace;
        }


        /// <summary>
        /// Only the code and name are sent. Any other column in the row is ignored.
        /// </summary>
        public static GaltaVia.Data.Structure.Ktrace_slaught MakeKrSlaughterData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Ktrace_slaught stKorSlaught = new GaltaVia.Data.Structure.Ktrace_slaught();
            object oRet = null;

            // This nNo comes only from this row's Code column and is separate from the Slaught
            // codes built by MakeSlaughterHouseData.
            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorSlaught.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "SlaughterHouseName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorSlaught.strName = Convert.ToString(oRet);
            return stKorSlaught;
        }

        /// <summary>
        /// Builds a Ktrace_Use record from Code and UseName only. Each field keeps its default when
        /// the lookup returns null, and a negative Code throws OverflowException.
        /// </summary>
        public static GaltaVia.Data.Structure.Ktrace_Use MakeKrUseData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Ktrace_Use stKorUse = new GaltaVia.Data.Structure.Ktrace_Use();
            object oRet = null;

            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorUse.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "UseName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorUse.strName = Convert.ToString(oRet);
            return stKorUse;
        }

        /// <summary>
        /// Builds a Ktrace_Part record from Code and PartName with the same two-field pattern as
        /// MakeKrUseData.
        /// </summary>
        public static GaltaVia.Data.Structure.Ktrace_Part MakeKrPartData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Ktrace_Part stKorPart = new GaltaVia.Data.Structure.Ktrace_Part();
            object oRet = null;

            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorPart.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "PartName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorPart.strName = Convert.ToString(oRet);

            return stKorPart;
        }

        /// <summary>
        /// nOrder comes from GradeOrder and is kept separate from the code nNo, so grades can be
        /// ranked independently of their numbering.
        /// </summary>
        public static GaltaVia.Data.Structure.Ktrace_Grade MakeKrGradeData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Ktrace_Grade stKorGrade = new GaltaVia.Data.Structure.Ktrace_Grade();
            object oRet = null;

            // Grade codes that KTraceability rows point to must stay within 0 to 65535, because
            // that builder narrows Grade to UInt16 while nNo here is read as UInt32.
            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorGrade.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "GradeName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorGrade.strName = Convert.ToString(oRet);

            // GradeOrder follows the same UInt32 rules as the code, so a negative order throws and
            // a decimal 2.5 rounds to 2.
            oRet = CheckAndGetFieldValue(dtRow, "GradeOrder", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stKorGrade.nOrder = Convert.ToUInt32(oRet);

            return stKorGrade;
        }

        /// <summary>
        /// Builds the store record. Name, telephone and description are copied as text, and each
        /// one is left at its default when absent.
        /// </summary>
        public static GaltaVia.Data.Structure.Store MakeStoreData(DataRow dtRow)
        {
            GaltaVia.Data.Structure.Store stStore = new GaltaVia.Data.Structure.Store();
            object oRet = null;

            oRet = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stStore.nNo = Convert.ToUInt32(oRet);

            oRet = CheckAndGetFieldValue(dtRow, "StoreName", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stStore.strName = Convert.ToString(oRet);

            // Telephone is converted to text, so a numeric cell loses any leading zero while a
            // text cell keeps it as written.
            oRet = CheckAndGetFieldValue(dtRow, "Telephone", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stStore.strTel = Convert.ToString(oRet);

            // Description is the last field read, and the record is returned even when only Code
            // was present.
            oRet = CheckAndGetFieldValue(dtRow, "Description", CONVERT_TYPE.Numberic);
            if (oRet != null)
                stStore.strDescription = Convert.ToString(oRet);
            return stStore;
        }
        #endregion
    }
}
