namespace Zaldetor.Interpreter
{
    /// <summary>
    /// Data-type flags: IData.GetCode() of each data class, copied by Scales into the connection's
    /// WorkData, and switched on by LibCl5k to pick the packet builder and parser.
    /// Fixed by the code: the report codes 61-69 (Cl5kJr report.cs comments on DATA_TYPE, CommManager tests
    /// GetCode() == 69 for Report_delete), 3 for the classic key table (Scales counts
    /// SendCountInOneStep up for WorkData 3, which only Key's step-wise download reads), and 3000
    /// for the version-2 key data (Key.cs CONFIG_KEY_V2 compared with WorkData). The other values
    /// are picked, distinct from these and from the sale-transaction code 0x34.
    /// </summary>
    internal static class ENUM_SCALE_TYPE
    {
        public const int FLAG_FOR_PLU_DATA                          = 1;
        public const int FLAG_FOR_PLU_IMAGE_NAME_DATA               = 2;
        public const int FLAG_FOR_KEY_DATA                          = 3;
        public const int FLAG_FOR_DEPART_DATA                       = 4;
        public const int FLAG_FOR_BARCODE_DATA                      = 5;
        public const int FLAG_FOR_SYMBOL_DATA                       = 6;
        public const int FLAG_FOR_GROUP_DATA                        = 7;
        public const int FLAG_FOR_TARE_DATA                         = 8;
        public const int FLAG_FOR_TAX_DATA                          = 9;
        public const int FLAG_FOR_DISCOUNT_DATA                     = 10;
        public const int FLAG_FOR_DISCOUNT_KEY_DATA                 = 11;
        public const int FLAG_FOR_NUTRITION_DATA                    = 12;
        public const int FLAG_FOR_NUTRITION_EU_DATA                 = 13;
        public const int FLAG_FOR_INGREDIENT_DATA                   = 14;
        public const int FLAG_FOR_NATION_DATA                       = 15;
        public const int FLAG_FOR_CURRENCY_DATA                     = 16;
        public const int FLAG_FOR_PICTURE_DATA                      = 17;
        public const int FLAG_FOR_SLAUGHT_DATA                      = 18;
        public const int FLAG_FOR_CUTTING_DATA                      = 19;
        public const int FLAG_FOR_TRACEABILITY_DATA                 = 20;
        public const int FLAG_FOR_ORIGIN_DATA                       = 21;
        public const int FLAG_FOR_KRTRACEABILITY_DATA               = 22;
        public const int FLAG_FOR_KTRACE_SLAUGHT_DATA               = 23;
        public const int FLAG_FOR_KTRACE_USE_DATA                   = 24;
        public const int FLAG_FOR_KTRACE_PART_DATA                  = 25;
        public const int FLAG_FOR_KTRACE_HARMFUL_DATA               = 26;
        public const int FLAG_FOR_KTRACE_GRADE_DATA                 = 27;
        public const int FLAG_FOR_STORE_DATA                        = 28;
        public const int FLAG_FOR_CUSTOMER_DATA                     = 29;
        public const int FLAG_FOR_SALE_MESSAGE_DATA                 = 30;
        public const int FLAG_FOR_SCROLL_MESSAGE_DATA               = 31;
        public const int FLAG_FOR_CLERK_DATA                        = 32;
        public const int FLAG_FOR_KEY_COMMAND_DATA                  = 33;
        public const int FLAG_FOR_PROMOTION_DATA                    = 34;
        public const int FLAG_FOR_SCALE_STATUS_DATA                 = 35;
        public const int FLAG_FOR_DT_INGREDIENT_DATA                = 36;   // Dt_ingredient; no LibCl5k case
        public const int FLAG_FOR_SCALE_CONFIG                      = 37;   // ScaleConfig; no LibCl5k case
        public const int FLAG_FOR_LABEL_CAPTION_DATA                = 38;   // Label_Caption; 5010 family only
        public const int FLAG_FOR_REPORT                            = 40;   // ScannerMap, through Cl5k.Scanner
        public const int FLAG_FOR_VERSION_INFO                      = 41;
        public const int FLAG_FOR_PARAMETER                         = 42;
        public const int FLAG_FOR_SCALE_REBOOTING                   = 43;
        public const int FLAG_FOR_CATEGORY_NAME_DATA                = 44;
        public const int FLAG_FOR_LABEL_DATA                        = 45;
        public const int FLAG_FOR_SCALE_DATE                        = 46;
        public const int FLAG_FOR_LABEL_DELETION                    = 47;

        // Reports, all through Cl5k.Report (IRecordNetwork.DATA_*, Cl5kJr GaltaVia.Packet.ENUM.DATA_TYPE).
        public const int FLAG_FOR_SALE_DATA                         = 61;   // Report_scale   (SCALESTAT)
        public const int FLAG_FOR_CLERK_TIME_DATA                   = 62;   // Report_clerk   (CLERK)
        public const int FLAG_FOR_PLU_TIME_DATA                     = 63;   // Report_plu     (PLU)
        public const int FLAG_FOR_PROMOTION_TIME_DATA               = 64;   // Report_nonplu  (NONPLU)
        public const int FLAG_FOR_ZONE_TIME_DATA                    = 65;   // Report_group   (GROUP)
        public const int FLAG_FOR_DEPT_TIME_DATA                    = 66;   // Report_depart  (DEPT)
        public const int FLAG_FOR_QUICK_TIME_DATA                   = 67;   // Report_hourly  (HOURLY)
        public const int FLAG_FOR_AGGREGATE_DATA                    = 68;   // Report_tax     (TAX)
        public const int FLAG_FOR_HALT_DATA                         = 69;   // Report_delete  (DELETE)

        // Version-2 keys (CL7200), all sent through Cl5k.Key.
        public const int FLAG_FOR_EXTENDED_KEY_DATA                 = 3000; // KeyV2RecvData, Key.cs CONFIG_KEY_V2
        public const int FLAG_FOR_EXTENDED_CATEGORY_KEY_DATA        = 3001;
        public const int FLAG_FOR_EXTENDED_KEYBOARD_SETTING_DATA    = 3002; // KeyV2KeyData
        public const int FLAG_FOR_EXTENDED_CATEGORY_CELL_NAME_DATA  = 3003; // received through Cl5k.CategoryName
    }
}
