using AlteVik;
using AlteVik.AppDefines;
using AlteVik.DBInfo;
using CommManager;

namespace CASUC
{
    /// <summary>
    /// Master data of the transfer menu picked by the settings of Config.cfg at the click.
    /// </summary>
    public partial class frmMain
    {
        /// <summary>
        /// Nutrition facts: the EU layout when EU regulation applies (AppCommManager sends NutritionEU
        /// then), else the layout of the country (US, Canada, UK, or the default one).
        /// </summary>
        static TransferItem NutritionItem()
        {
            if (AppInformation.AppApplyEURegulation != 0)
                return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_EU);
            switch (AppInformation.AppCountryCode)
            {
                case AppCountryCodeName.US:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_US);
                case AppCountryCodeName.CA:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_CA);
                case AppCountryCodeName.UK:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_UK);
                default:
                    return Item(DataType.DATA_NUTRITION, SP._SP_SELECT_NUTRITION, AppCommManager.MakeNutritionData_Default);
            }
        }
    }
}
