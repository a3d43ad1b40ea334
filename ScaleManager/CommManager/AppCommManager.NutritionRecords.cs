/*
 * Builds ingredient and nutrition records from database rows, with one static builder per record
 * kind or layout. Each builder starts from a new object and copies columns one at a time through
 * CheckAndGetFieldValue. A member is assigned only when that helper returns non-null, so a missing
 * value leaves whatever the constructor set. The three nutrition builders read the same header
 * columns and put each nutrient column into the same fixed arrValue index, so a caller reads a
 * slot the same way whichever builder filled it. They differ in how many slots they fill and in
 * the second argument they pass to AppFunctions.ConvertWeightValueToScale. The builders share no
 * state except that the default one reads AppInformation.AppNutritionDecimal, and they can be
 * called in any order.
 */
using AlteVik;
using AlteVik.AppDefines;
using AppDefines = AlteVik.AppDefines;
using System;
using System.Data;
using System.Data.SqlClient;

using GaltaVia.Data.Structure;

namespace CommManager
{
    public partial class AppCommManager
    {
        //Make Ingredient Data
        public static Ingredient MakeIngredientData(DataRow dtRow)
        {
            // Returns a new Ingredient with only nNo and strName filled from the row. Every other
            // member, and either of these two when the helper yields null, keeps the value the
            // Ingredient constructor gives it.
            Ingredient ingData = new Ingredient();
            // One scratch variable is reused for every column. Each lookup overwrites it before
            // the null test, so a value from an earlier column can never leak into a later
            // assignment.
            object data = null;

            // Convert.ToUInt32 throws OverflowException for a negative code or one above
            // uint.MaxValue, and FormatException for non-numeric text. A bad Code therefore aborts
            // the whole build instead of being skipped like a null one.
            data = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (data != null)
                ingData.nNo = (uint)Convert.ToUInt32(data);

            // This text column is requested with CONVERT_TYPE.Numberic, the same mode every lookup
            // in this file passes. Whatever the helper returns is then turned into a string by
            // Convert.ToString.
            data = CheckAndGetFieldValue(dtRow, "IngText", CONVERT_TYPE.Numberic);
            if (data != null)
            {
                string ing = Convert.ToString(data);
                ingData.strName = ing;
            }
            // The object is built in a local and handed straight back, so the caller is its only
            // holder.
            return ingData;
        }

        //Make Nutrition Data - Default
        public static Nutrition MakeNutritionData_Default(DataRow dtRow)
        {
            // Fills nNo, the three text members, nServingUnit, both sizes and arrValue slots 0 to
            // 15. Slots 16 and above are never written here, so they keep whatever the Nutrition
            // constructor put there. The US and CA builders fill them instead.
            Nutrition nuData = new Nutrition();
            object data = null;

            // A null from the helper skips the assignment, so a row without a code yields a
            // Nutrition whose nNo is the constructor's value, not an error.
            data = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nNo = (uint)Convert.ToUInt32(data);

            // Description, ServSizeText and ServPer are stored as text with no parsing. Only
            // NutriUnit is turned into a number below.
            data = CheckAndGetFieldValue(dtRow, "Description", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strName = Convert.ToString(data);
            
    		data = CheckAndGetFieldValue(dtRow, "ServSizeText", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strServingSize = Convert.ToString(data);
            
    		data = CheckAndGetFieldValue(dtRow, "ServPer", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strServingPer = Convert.ToString(data);
            
            // NutriUnit follows the same Convert.ToUInt32 rules as Code, so a negative or
            // non-numeric unit throws and ends the build.
            data = CheckAndGetFieldValue(dtRow, "NutriUnit", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nServingUnit = (uint)Convert.ToUInt32(data);
            
            // Sizes are converted with Convert.ToDecimal, which throws on non-numeric text and
            // parses strings with the current culture. The value is then passed to
            // ConvertWeightValueToScale with AppInformation.AppNutritionDecimal as the second
            // argument, so the stored result follows that setting at the moment of the call.
            data = CheckAndGetFieldValue(dtRow, "ServSize", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nServingSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);
            
            data = CheckAndGetFieldValue(dtRow, "BaseSize", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nBaseSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            // Nutrition Value.
            data = CheckAndGetFieldValue(dtRow, "Calories", CONVERT_TYPE.Numberic);
            // Nutrients go into fixed indexes: Calories 0, CaloriesFat 1, TotalFat 2, SaturatedFat
            // 3 and so on through Salt 15. The other two builders use the same mapping. Changing
            // one index without changing all three would make a slot mean different nutrients
            // depending on which builder ran.
            if (data != null)
                nuData.arrValue[0] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "CaloriesFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[1] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "TotalFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[2] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "SaturatedFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[3] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "TransFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[4] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            // Every nutrient here passes the same AppInformation.AppNutritionDecimal argument, so
            // changing that setting affects all sixteen values and both sizes together.
            data = CheckAndGetFieldValue(dtRow, "Cholesterole", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[5] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Sodium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[6] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Carbohydrate", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[7] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);
                
            data = CheckAndGetFieldValue(dtRow, "DietaryFibers", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[8] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Sugars", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[9] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Protein", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[10] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "VitaminA", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[11] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Calcium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[12] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "VitaminC", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[13] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Iron", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[14] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            // Salt is the last slot this builder writes. arrValue must therefore have at least 16
            // elements, or this assignment throws IndexOutOfRangeException.
            data = CheckAndGetFieldValue(dtRow, "Salt", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[15] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), AppInformation.AppNutritionDecimal, AppDefines.AppDelimiter.Dotmark);

            // Slots 16 to 19 of the returned array are not set from the row, even when the row
            // holds Energy, AddedSugars, VitaminD or Potassium columns.
            return nuData;
        }

        //Make Nutrition Data - US
        public static Nutrition MakeNutritionData_US(DataRow dtRow)
        {
            // Reads the same header columns and slots 0 to 15 as the default builder, and adds
            // Energy, AddedSugars, VitaminD and Potassium in slots 16 to 19. Every
            // ConvertWeightValueToScale call passes a literal 0 rather than the configured
            // setting.
            Nutrition nuData = new Nutrition();
            object data = null;

            data = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nNo = (uint)Convert.ToUInt32(data);

            data = CheckAndGetFieldValue(dtRow, "Description", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strName = Convert.ToString(data);

            data = CheckAndGetFieldValue(dtRow, "ServSizeText", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strServingSize = Convert.ToString(data);

            data = CheckAndGetFieldValue(dtRow, "ServPer", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strServingPer = Convert.ToString(data);

            data = CheckAndGetFieldValue(dtRow, "NutriUnit", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nServingUnit = (uint)Convert.ToUInt32(data);

            // The sizes are converted with 0 as the second argument, so
            // AppInformation.AppNutritionDecimal has no effect on nServingSize or nBaseSize in
            // this builder.
            data = CheckAndGetFieldValue(dtRow, "ServSize", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nServingSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "BaseSize", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nBaseSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            //Nutrition Value.
            data = CheckAndGetFieldValue(dtRow, "Calories", CONVERT_TYPE.Numberic);
            // Slots 0 to 15 use the same column-to-index mapping as the default builder. Calories
            // goes into slot 0 and Salt into slot 15.
            if (data != null)
                nuData.arrValue[0] =AppFunctions.ConvertWeightValueToScale( Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "CaloriesFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[1] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "TotalFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[2] =AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "SaturatedFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[3] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "TransFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[4] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            // Like every nutrient in this builder, Cholesterole passes 0 as the second argument.
            // This builder never varies that argument from column to column.
            data = CheckAndGetFieldValue(dtRow, "Cholesterole", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[5] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Sodium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[6] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Carbohydrate", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[7] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "DietaryFibers", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[8] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Sugars", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[9] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Protein", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[10] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "VitaminA", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[11] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Calcium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[12] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "VitaminC", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[13] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Iron", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[14] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Salt", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[15] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            // Slots 16 to 19 are written only by this builder and the CA builder. arrValue must
            // hold at least 20 elements, or this write and the three after it throw
            // IndexOutOfRangeException.
            data = CheckAndGetFieldValue(dtRow, "Energy", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[16] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "AddedSugars", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[17] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "VitaminD", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[18] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Potassium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[19] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            // Any nutrient column the helper returned null for keeps the constructor's value in
            // its slot. It is not forced to zero here.
            return nuData;
        }

        /// <summary>
        /// Mirrors the US builder column for column and slot for slot, including slots 16 to 19.
        /// The difference is that it passes 1 instead of 0 as the second argument for TotalFat,
        /// SaturatedFat, TransFat, Carbohydrate, DietaryFibers, Sugars and Protein. Every other
        /// conversion, including the serving and base sizes, passes 0.
        /// </summary>
        public static Nutrition MakeNutritionData_CA(DataRow dtRow)
        {
            Nutrition nuData = new Nutrition();
            object data = null;

            data = CheckAndGetFieldValue(dtRow, "Code", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nNo = (uint)Convert.ToUInt32(data);

            data = CheckAndGetFieldValue(dtRow, "Description", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strName = Convert.ToString(data);

            data = CheckAndGetFieldValue(dtRow, "ServSizeText", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strServingSize = Convert.ToString(data);

            data = CheckAndGetFieldValue(dtRow, "ServPer", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.strServingPer = Convert.ToString(data);

            data = CheckAndGetFieldValue(dtRow, "NutriUnit", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nServingUnit = (uint)Convert.ToUInt32(data);

            // Serving and base sizes pass 0 here, exactly as in the US builder, so the two
            // builders produce the same nServingSize and nBaseSize from the same row.
            data = CheckAndGetFieldValue(dtRow, "ServSize", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nServingSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "BaseSize", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.nBaseSize = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            //Nutrition Value.
            data = CheckAndGetFieldValue(dtRow, "Calories", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[0] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "CaloriesFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[1] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            // TotalFat is the first of the seven nutrients that pass 1. For example, the same
            // TotalFat decimal converted by the US builder and by this one goes through
            // ConvertWeightValueToScale with 0 and with 1, so the two stored values can differ.
            data = CheckAndGetFieldValue(dtRow, "TotalFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[2] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 1, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "SaturatedFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[3] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 1, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "TransFat", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[4] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 1, AppDefines.AppDelimiter.Dotmark);

            // Cholesterole and Sodium go back to 0, so the argument alternates within the list.
            // Check it line by line when adding or moving a column.
            data = CheckAndGetFieldValue(dtRow, "Cholesterole", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[5] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Sodium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[6] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            // Carbohydrate, DietaryFibers, Sugars and Protein, in slots 7 to 10, all pass 1 again.
            data = CheckAndGetFieldValue(dtRow, "Carbohydrate", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[7] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 1, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "DietaryFibers", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[8] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 1, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Sugars", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[9] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 1, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Protein", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[10] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 1, AppDefines.AppDelimiter.Dotmark);

            // From VitaminA onward, every remaining slot up to Potassium in slot 19 passes 0.
            data = CheckAndGetFieldValue(dtRow, "VitaminA", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[11] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Calcium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[12] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "VitaminC", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[13] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Iron", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[14] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Salt", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[15] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            // These four columns fill slots 16 to 19 just as the US builder does, so arrValue
            // needs at least 20 elements here too.
            data = CheckAndGetFieldValue(dtRow, "Energy", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[16] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "AddedSugars", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[17] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "VitaminD", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[18] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            data = CheckAndGetFieldValue(dtRow, "Potassium", CONVERT_TYPE.Numberic);
            if (data != null)
                nuData.arrValue[19] = AppFunctions.ConvertWeightValueToScale(Convert.ToDecimal(data), 0, AppDefines.AppDelimiter.Dotmark);

            // The caller receives a Nutrition whose slots 0 to 19 hold converted values wherever
            // the row supplied one, and the constructor's values elsewhere.
            return nuData;
        }
    }
}
