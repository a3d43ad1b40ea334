/*
 * Describes each supported device model as a small class that reports fixed identity constants
 * through the IScale interface, alongside static lookups that map a numeric model code to a
 * per-transfer size. Kind holds the shared integer codes that the model classes and link code
 * compare against. Every model class answers GetKind, GetModel, GetName, GetVersion and
 * GetIngredientSendSize from its own constants or properties. GetNation comes either from parsing
 * the Version string through VERSION.GetNation or from a Nation property that a caller must assign
 * first. The static size tables in Model are kept apart from the per-class constants, so editing
 * one never updates the other.
 */
using System;
using Zaldetor;

namespace GaltaVia
{
    /// <summary>
    /// Plain holder of integer codes, grouped by meaning; codes in different groups reuse the same
    /// small numbers, so a value is only meaningful next to the group it was read against.
    /// </summary>
    public class Kind
    {
        /// <summary>
        /// Product kinds. The model classes return one of these from GetKind through their Type
        /// constant: every class here uses 1 except INDICATOR, which uses 3.
        /// </summary>
        public const int RETAIL_LABEL = 1;
        public const int RETAIL_TICKET = 2;
        public const int IDUSTRIAL = 3;

        // Link kinds, as IConnect.GetKind returns them.
        public const int ETHERNET = 1;
        /// <summary>
        /// eNET and eSERIAL below repeat ETHERNET and SERIAL with the same values, so a comparison
        /// against either name of a pair gives the same result.
        /// </summary>
        public const int SERIAL = 2;
        public const int eNET = 1;
        public const int eSERIAL = 2;

        /// <summary>
        /// Scale body styles numbered 1 to 10, a separate group from the kinds above; for example 1
        /// means SCALE_BENCH here but RETAIL_LABEL in the first group.
        /// </summary>
        public const int SCALE_BENCH = 1;
        public const int SCALE_POLE = 2;
        public const int SCALE_HANGING = 3;
        public const int SCALE_SELF = 4;
        public const int SCALE_DOUBLE = 5;
        public const int SCALE_CL5200_BENCH_9X6 = 6;
        public const int SCALE_CL3000_BENCH = 7;
        public const int SCALE_ALPHABET = 8;
        public const int SCALE_SELF100 = 9;
        public const int SCALE_CL5200N_HANGING_12X6 = 10;
    }

    /// <summary>
    /// Container for the static size tables and one nested IScale class per model, each identified
    /// by the numeric Code that the tables switch on.
    /// </summary>
    public class Model
    {
        /// <summary>
        /// Returns the ingredient transfer size for a model code, or 0 for any code without a case.
        /// Listed codes are 3000, 5000, 5010, 5200, 5210, 5500, 7000, 7200, 100 and 6000. Codes
        /// that have classes below but no case here, such as 3500, 200, 15, 90 or 10001, yield 0
        /// from this method whatever their class constant says.
        /// </summary>
        public static int GetIngredientSendSize(int nModel)
        {
            // Zero is the fallback a caller receives for an unrecognised model, so it must stay
            // the initial value.
            int fSendSize = 0;

            // Each listed case sets the same 512, yet cases are kept separate, so changing one
            // model's size touches only its own case.
            switch (nModel)
            {
                case 3000:
                    fSendSize = 512;
                    break;
                case 5000:
                    fSendSize = 512;
                    break;
                case 5010:
                    fSendSize = 512;
                    break;
                case 5200:
                    fSendSize = 512;
                    break;
                case 5210:
                    fSendSize = 512;
                    break;
                case 5500:
                    fSendSize = 512;
                    break;
                case 7000:
                    fSendSize = 512;
                    break;
                case 7200:
                    fSendSize = 512;
                    break;
                case 100:
                    fSendSize = 512;
                    break;
                // 6000 is the Code of the CN1 class further down.
                case 6000: // CN1
                    fSendSize = 512;
                    break;
            }

            // Worked example: nModel 5210 gives 512, while nModel 3500 matches no case and returns
            // the initial 0.
            return fSendSize;
        }

        /// <summary>
        /// Returns the label transfer size for a model code; 5010 is the only code that gets 256,
        /// and codes without a case return 0.
        /// </summary>
        public static int GetLabelSendSize(int nModel)
        {
            int fSendSize = 0;

            // Models 7000 and 100 are absent from this list, so they get 0 here, as do all
            // other unlisted codes.
            switch (nModel)
            {
                case 3000:
                case 5000:
                case 5200:
                case 5210:
                case 5500:
                case 6000: // CN1
                case 7200:
                    fSendSize = 512;
                    break;
                // 5010 is the CL5000J code, and 256 matches that class's LABEL_SEND_SIZE constant;
                // the two are kept separately and must be changed together.
                case 5010:
                    fSendSize = 256;
                    break;
            }

            // Example: 5000 gives 512, 5010 gives 256, 7000 gives 0.
            return fSendSize;
        }

        /// <summary>
        /// Model 3000; nation is derived from the Version string rather than stored, so Version
        /// must be set before GetNation is called.
        /// </summary>
        public class CL3000 : IScale
        {
            public const int Code = 3000;
            public const string Name = "CL3000";
            /// <summary>
            /// Type 1 equals Kind.RETAIL_LABEL, which is what GetKind reports.
            /// </summary>
            public const int Type = 1;
            /// <summary>
            /// Instance-side size, separate from the static GetIngredientSendSize table, which also
            /// gives 512 for code 3000.
            /// </summary>
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            /// <summary>
            /// Code is an int and is returned as CodeValue, relying on a conversion from int that
            /// CodeValue provides.
            /// </summary>
            public CodeValue GetModel() { return Code; }

            /// <summary>
            /// Passes the current Version to VERSION.GetNation on every call, so a change to
            /// Version changes the reported nation with no other step.
            /// </summary>
            public int GetNation() { return VERSION.GetNation(Version); }

            public string GetName() { return Name; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model 5000; like CL3000 it derives nation from Version, and it is the one class here
        /// that also exposes a label size through an instance method.
        /// </summary>
        public class CL5000 : IScale
        {
            public const int Code = 5000;
            public const string Name = "CL5000";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;
            /// <summary>
            /// Same 512 that the static GetLabelSendSize returns for code 5000.
            /// </summary>
            public const int LABEL_SEND_SIZE = 512;

            #region Properties

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public int GetNation() { return VERSION.GetNation(Version); }

            public string GetName() { return Name; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            /// <summary>
            /// Returns the constant directly and does not consult the static label table.
            /// </summary>
            public int GetLabelSendSize() { return LABEL_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 5010; unlike the classes that parse Version, nation here is a stored property
        /// that stays 0 until a caller assigns it.
        /// </summary>
        public class CL5000J : IScale
        {
            public const int Code = 5010;
            public const string Name = "CL5000J";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;
            /// <summary>
            /// 256, half the size other models use, matching the 5010 case in the static label
            /// table.
            /// </summary>
            public const int LABEL_SEND_SIZE = 256;

            #region Properties

            /// <summary>
            /// Default int value 0 is what GetNation returns if this is never set; Version has no
            /// effect on it.
            /// </summary>
            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            /// <summary>
            /// Reads the stored Nation; Version is not consulted.
            /// </summary>
            public int GetNation() { return Nation;  }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }



            #endregion
        }

        /// <summary>
        /// Model 5200; nation comes from Version, and GetName reports Name, not NewName.
        /// </summary>
        public class CL5200 : IScale
        {
            public const int Code = 5200;
            public const string Name = "CL5200";
            /// <summary>
            /// Alternate display string kept beside Name; no method in this class returns it.
            /// </summary>
            public const string NewName = "CL5200(N)";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public int GetNation() { return VERSION.GetNation(Version); }

            public string GetName() { return Name; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 5210; same shape as CL5200, with nation parsed from Version and a 512
        /// ingredient size that agrees with the static table.
        /// </summary>
        public class CL5200J : IScale
        {
            public const int Code = 5210;
            public const string Name = "CL5200J";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public int GetNation() { return VERSION.GetNation(Version); }

            public string GetName() { return Name; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model 5500; nation is a settable property, so the caller that builds this object is
        /// responsible for filling both Nation and Version.
        /// </summary>
        public class CL5500 : IScale
        {
            public const int Code = 5500;
            public const string Name = "CL5500";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            /// <summary>
            /// Left at 0 unless assigned; GetNation returns it as is.
            /// </summary>
            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model 7000; nation is stored. The static label table has no 7000 case, so label size for
        /// this code is 0 from that lookup.
        /// </summary>
        public class CL7000 : IScale
        {
            public const int Code = 7000;
            public const string Name = "CL7000";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model 7200; nation stored in a property, with 512 in both static tables for this code.
        /// </summary>
        public class CL7200 : IScale
        {
            public const int Code = 7200;
            public const string Name = "CL7200";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 200, stored nation. Code 200 has no case in either static table, so those
        /// lookups return 0 for it even though INGREDIENT_SEND_SIZE here is 512.
        /// </summary>
        public class LP2 : IScale
        {
            /// <summary>
            /// Must differ from every other class Code so a code identifies one class.
            /// </summary>
            public const int Code = 200;
            public const string Name = "LP2";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }
        
        /// <summary>
        /// Model code 210; same shape as LP2, with stored nation and no case in the static tables.
        /// </summary>
        public class LP2N : IScale
        {
            public const int Code = 210;
            public const string Name = "LP2N";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 15, stored nation; the static tables return 0 for this code.
        /// </summary>
        public class LP15 : IScale
        {
            public const int Code = 15;
            public const string Name = "LP15";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 16, stored nation; absent from both static tables.
        /// </summary>
        public class LP16 : IScale
        {
            public const int Code = 16;
            public const string Name = "LP16";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 17, stored nation; absent from both static tables.
        /// </summary>
        public class LP17 : IScale
        {
            public const int Code = 17;
            public const string Name = "LP17";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 90, stored nation; the static tables have no case for 90.
        /// </summary>
        public class POSCALE : IScale
        {
            public const int Code = 90;
            public const string Name = "POSCALE";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 100; the static ingredient table lists 100 with 512, while the label table
        /// has no case for it and returns 0.
        /// </summary>
        public class CT100 : IScale
        {
            /// <summary>
            /// 100 sits below the four-digit codes but is still a distinct key in the static
            /// ingredient switch.
            /// </summary>
            public const int Code = 100;
            public const string Name = "CT100";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public int Nation
            {
                get;
                set;
            }

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public string GetName() { return Name; }

            public int GetNation() { return Nation; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 3500; nation is parsed from Version. The static tables have no case for 3500,
        /// so they return 0 while this class reports 512.
        /// </summary>
        public class CL3500 : IScale
        {
            /// <summary>
            /// Not listed in either static switch; add a case there if the static lookups must
            /// agree with this class.
            /// </summary>
            public const int Code = 3500;
            public const string Name = "CL3500";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public int GetNation() { return VERSION.GetNation(Version); }

            public string GetName() { return Name; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Model code 6000; nation is parsed from Version, and both static tables give 512 for this
        /// code.
        /// </summary>
        public class CN1 : IScale
        {
            /// <summary>
            /// The value the static switches mark with the CN1 comment.
            /// </summary>
            public const int Code = 6000;
            public const string Name = "CN1";
            public const int Type = 1;
            public const int INGREDIENT_SEND_SIZE = 512;

            #region Properties

            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            public int GetNation() { return VERSION.GetNation(Version); }

            public string GetName() { return Name; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }

            #endregion
        }

        /// <summary>
        /// Industrial indicator: the only class with Type 3, and the only one whose ingredient size
        /// is 0.
        /// </summary>
        public class INDICATOR : IScale
        {
            /// <summary>
            /// 10001 matches no case in either static table, so both return 0, which here agrees
            /// with the class constant.
            /// </summary>
            public const int Code = 10001;
            public const string Name = "Indicator";
            /// <summary>
            /// Equals Kind.IDUSTRIAL, so GetKind reports 3 instead of the retail value 1 that every
            /// other class reports.
            /// </summary>
            public const int Type = 3;
            /// <summary>
            /// Zero size here and the 0 fallback of the static lookup give the same answer for this
            /// device.
            /// </summary>
            public const int INGREDIENT_SEND_SIZE = 0;

            #region Properties
            public string Version
            {
                get;
                set;
            }

            #endregion

            #region IScale

            public int GetKind() { return Type; }

            public CodeValue GetModel() { return Code; }

            /// <summary>
            /// Nation is derived from Version in the same way as CL3000, so Version must be set
            /// before this is called.
            /// </summary>
            public int GetNation() { return VERSION.GetNation(Version); }

            public string GetName() { return Name; }

            public string GetVersion() { return Version; }

            public int GetIngredientSendSize() { return INGREDIENT_SEND_SIZE; }
            #endregion

        }
    }
}
