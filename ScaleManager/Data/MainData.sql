-- Main database of the scale manager (SQLite). Created beside the program on first start.
-- Registered scales: one row per scale; CommType 0 serial, 1 TCP/IP.
CREATE TABLE IF NOT EXISTS Scale (
    ID          INT,
    CommType    INT NOT NULL,
    IPAddress   TEXT,
    TCPPort     INT,
    SerialPort  TEXT,
    ScaleName   TEXT,
    Speed       INT,
    Parity      INT,
    DataBit     INT,
    StopBit     INT,
    Timeout     INT,
    Retry       INT,
    Model       TEXT,
    ModelType   INT,
    Ver1        TEXT,
    Ver2        TEXT,
    Reserve1    TEXT,
    Reserve2    TEXT,
    Country     INT,
    Reserve3    INT,
    Reserve4    TEXT,
    Reserve5    INT,
    Reserve6    TEXT,
    Category    INT
);

-- Master data the transfer sends (AppCommManager.Make*Data reads these columns by name).
-- PLUs.
CREATE TABLE IF NOT EXISTS PLU (
    DeptNo             NUMERIC,
    PluNo              NUMERIC,
    ItemCode           NUMERIC,
    PreFix             TEXT,
    PluType            NUMERIC,
    UnitWeight         NUMERIC,
    UnitPrice          NUMERIC,
    TaxNo              NUMERIC,
    GroupNo            NUMERIC,
    TareNo             NUMERIC,
    Tare               NUMERIC,
    FixedWeight        NUMERIC,
    Pieces             NUMERIC,
    QuantityUnitNo     NUMERIC,
    SellByDate         NUMERIC,
    SellByTime         NUMERIC,
    PackedDate         NUMERIC,
    PackedTime         NUMERIC,
    ProduceDate        NUMERIC,
    CookByDate         NUMERIC,
    TarePercentLimit   NUMERIC,
    TarePercent        NUMERIC,
    OriginNo           NUMERIC,
    IngredientNo       NUMERIC,
    UseFixedPrice      NUMERIC,
    TraceabilityNo     NUMERIC,
    Name1              TEXT,
    Name2              TEXT,
    Name3              TEXT,
    Name4              TEXT,
    Name5              TEXT,
    Name6              TEXT,
    Name7              TEXT,
    Name8              TEXT,
    FontSize1          NUMERIC,
    FontSize2          NUMERIC,
    FontSize3          NUMERIC,
    FontSize4          NUMERIC,
    FontSize5          NUMERIC,
    FontSize6          NUMERIC,
    FontSize7          NUMERIC,
    FontSize8          NUMERIC,
    LabelNo            NUMERIC,
    BarcodeID          NUMERIC,
    SaleMsgNo          TEXT,
    SpecialPrice       NUMERIC,
    NutrifactNo        NUMERIC,
    AuxLabelNo         NUMERIC,
    BarcodeID2         NUMERIC,
    PictureNo          NUMERIC,
    TraceabilityFlag   NUMERIC,
    ExeBarcode         TEXT,
    Bonus              NUMERIC,
    LinkPluCount       NUMERIC,
    LinkDeptNo1        NUMERIC,
    LinkDeptNo2        NUMERIC,
    CoupleDeptNo       NUMERIC,
    LinkPluNo1         NUMERIC,
    LinkPluNo2         NUMERIC,
    CouplePLUNo        NUMERIC,
    RefDeptNo          NUMERIC,
    RefPLUNo           NUMERIC,
    SellByDateFlag     NUMERIC,
    SellByTimeFlag     NUMERIC,
    PackedDateFlag     NUMERIC,
    PackedTimeFlag     NUMERIC,
    GTINType           NUMERIC,
    NetWeightDecimal   NUMERIC,
    GTINCode           TEXT,
    Unitcontained      TEXT,
    LotNo              TEXT,
    SerialNo           TEXT,
    DtIngredientText   TEXT,
    DtIngredientText2  TEXT,
    PictureFile        TEXT
);
-- Departments.
CREATE TABLE IF NOT EXISTS Department (
    Code               NUMERIC,
    Speedkey           NUMERIC,
    DeptName           TEXT
);
-- Groups.
CREATE TABLE IF NOT EXISTS "Group" (
    Code               NUMERIC,
    GroupName          TEXT
);
-- Tax rates.
CREATE TABLE IF NOT EXISTS Tax (
    Code               NUMERIC,
    TaxType            NUMERIC,
    Ratio              NUMERIC
);
-- Sale messages.
CREATE TABLE IF NOT EXISTS SaleMsg (
    Code               NUMERIC,
    Message            TEXT
);
-- Origins.
CREATE TABLE IF NOT EXISTS Origin (
    Code               NUMERIC,
    OriginName         TEXT
);
-- Barcode formats.
CREATE TABLE IF NOT EXISTS Barcode (
    Code               NUMERIC,
    BarcodeType        NUMERIC,
    Format             TEXT,
    FormatNo           NUMERIC,
    BarcodeName        TEXT
);
-- Tares.
CREATE TABLE IF NOT EXISTS Tare (
    Code               NUMERIC,
    TareValue          NUMERIC,
    TareName           TEXT
);
-- Symbols.
CREATE TABLE IF NOT EXISTS Symbol (
    Code               NUMERIC,
    Symbol             TEXT
);
-- Discounts.
CREATE TABLE IF NOT EXISTS Discount (
    PluType            NUMERIC,
    DeptNo             NUMERIC,
    PluNo              NUMERIC,
    DCType             NUMERIC,
    Target1            TEXT,
    Value1             TEXT,
    Target2            TEXT,
    Value2             TEXT,
    BeginDate          TEXT,
    BeginTime          TEXT,
    EndDate            TEXT,
    EndTime            TEXT,
    Sunday             NUMERIC,
    Monday             NUMERIC,
    Tuesday            NUMERIC,
    Wednesday          NUMERIC,
    Thursday           NUMERIC,
    Friday             NUMERIC,
    Saturday           NUMERIC,
    FSP                NUMERIC
);
-- Discount keys.
CREATE TABLE IF NOT EXISTS DiscountKey (
    Code               NUMERIC,
    DiscountRate       NUMERIC
);
-- Ingredients.
CREATE TABLE IF NOT EXISTS Ingredient (
    Code               NUMERIC,
    IngText            TEXT
);
-- Nutrition facts (the columns of all country layouts).
CREATE TABLE IF NOT EXISTS Nutrition (
    Code               NUMERIC,
    Description        TEXT,
    ServSizeText       TEXT,
    ServPer            TEXT,
    NutriUnit          NUMERIC,
    ServSize           NUMERIC,
    BaseSize           NUMERIC,
    Calories           NUMERIC,
    TotalFat           NUMERIC,
    SaturatedFat       NUMERIC,
    MonoUnsaturates    NUMERIC,
    PolyUnsaturates    NUMERIC,
    Carbohydrate       NUMERIC,
    Sugars             NUMERIC,
    Polyols            NUMERIC,
    Starch             NUMERIC,
    DietaryFibers      NUMERIC,
    Protein            NUMERIC,
    Salt               NUMERIC,
    VitaminA           NUMERIC,
    VitaminD           NUMERIC,
    VitaminE           NUMERIC,
    VitaminK           NUMERIC,
    VitaminC           NUMERIC,
    Thiamin            NUMERIC,
    Riboflavin         NUMERIC,
    Niachin            NUMERIC,
    VitaminB6          NUMERIC,
    FolicAcid          NUMERIC,
    VitaminB12         NUMERIC,
    Biotin             NUMERIC,
    PanthothenicAcid   NUMERIC,
    Potassium          NUMERIC,
    Chloride           NUMERIC,
    Calcium            NUMERIC,
    Phosphorus         NUMERIC,
    Magnesium          NUMERIC,
    Iron               NUMERIC,
    Zinc               NUMERIC,
    Copper             NUMERIC,
    Manganese          NUMERIC,
    Fluoride           NUMERIC,
    Selenium           NUMERIC,
    Chromium           NUMERIC,
    Molybdenum         NUMERIC,
    Iodine             NUMERIC,
    CaloriesFat        NUMERIC,
    TransFat           NUMERIC,
    Cholesterole       NUMERIC,
    Sodium             NUMERIC,
    Energy             NUMERIC,
    AddedSugars        NUMERIC
);
-- Traceability.
CREATE TABLE IF NOT EXISTS Traceability (
    Code               NUMERIC,
    Description        TEXT,
    BornCountry        NUMERIC,
    BredCountry        NUMERIC,
    SlaughterHouseCode NUMERIC,
    CuttingHallCode    NUMERIC
);
-- Countries.
CREATE TABLE IF NOT EXISTS Country (
    Code               NUMERIC,
    CountryName        TEXT
);
-- Slaughter houses.
CREATE TABLE IF NOT EXISTS SlaughterHouse (
    Code               NUMERIC,
    SlaughterHouseName TEXT,
    CountryCode        NUMERIC
);
-- Cutting halls.
CREATE TABLE IF NOT EXISTS CuttingHall (
    Code               NUMERIC,
    CuttingHallName    TEXT,
    CountryCode        NUMERIC
);
-- Clerks.
CREATE TABLE IF NOT EXISTS Clerk (
    Code               NUMERIC,
    UserName           TEXT,
    Nickname           TEXT,
    UserPassword       TEXT,
    UserLevel          NUMERIC
);
-- Customers.
CREATE TABLE IF NOT EXISTS Customer (
    Code               NUMERIC,
    CustomerName       TEXT,
    Telephone          TEXT,
    CreditLimit        NUMERIC,
    Address1           TEXT,
    Address2           TEXT,
    Address3           TEXT
);
-- Scroll messages.
CREATE TABLE IF NOT EXISTS ScrollMsg (
    Code               NUMERIC,
    Message            TEXT,
    Speed              NUMERIC,
    BlinkCount         NUMERIC,
    Effect             NUMERIC,
    FontSize           NUMERIC,
    PictureCode        NUMERIC,
    UseFlag            NUMERIC,
    DateSetting        NUMERIC,
    Sunday             NUMERIC,
    Monday             NUMERIC,
    Tuesday            NUMERIC,
    Wednesday          NUMERIC,
    Thursday           NUMERIC,
    Friday             NUMERIC,
    Saturday           NUMERIC,
    BeginDate          TEXT,
    EndDate            TEXT,
    BeginTime          TEXT,
    EndTime            TEXT
);
-- Scanner mappings.
CREATE TABLE IF NOT EXISTS ScannerMap (
    Code               NUMERIC,
    MappingCode        TEXT,
    DeptNo             NUMERIC,
    PluNo              NUMERIC,
    PluName            TEXT
);
-- Label captions.
CREATE TABLE IF NOT EXISTS LabelCaption (
    Code               NUMERIC,
    CaptionText        TEXT
);
-- Category names.
CREATE TABLE IF NOT EXISTS CategoryName (
    Code               NUMERIC,
    UseCategory        NUMERIC,
    Name               TEXT,
    ImageName          TEXT
);
-- Stores.
CREATE TABLE IF NOT EXISTS Store (
    Code               NUMERIC,
    StoreName          TEXT,
    Telephone          TEXT,
    Description        TEXT
);
-- Direct nutrition of a PLU, handed to the scale library by department and PLU number.
CREATE TABLE IF NOT EXISTS DirectNutrition (
    DeptNo             NUMERIC,
    PluNo              NUMERIC,
    NutritionText      TEXT
);
-- Korean traceability and its tables.
CREATE TABLE IF NOT EXISTS KTraceability (
    Code               NUMERIC,
    TraceabilityId     TEXT,
    SlaughterHouse     TEXT,
    SlaughtDate        TEXT,
    Breed              TEXT,
    Grade              NUMERIC,
    FarmAddress        TEXT
);
CREATE TABLE IF NOT EXISTS KTraceGrade (
    Code               NUMERIC,
    GradeName          TEXT,
    GradeOrder         NUMERIC
);
CREATE TABLE IF NOT EXISTS KTracePart (
    Code               NUMERIC,
    PartName           TEXT
);
CREATE TABLE IF NOT EXISTS KTraceUse (
    Code               NUMERIC,
    UseName            TEXT
);
CREATE TABLE IF NOT EXISTS KTraceSlaughterHouse (
    Code               NUMERIC,
    SlaughterHouseName TEXT
);
-- Slide show of a CL7200: its files (in the image folder) and when each shows.
CREATE TABLE IF NOT EXISTS SlideShow (
    Code               NUMERIC,
    File               TEXT,
    DateSecond         NUMERIC,
    DateMinute         NUMERIC,
    DateHour           NUMERIC,
    UseFlag            NUMERIC,
    DateSetting        NUMERIC,
    Sunday             NUMERIC,
    Monday             NUMERIC,
    Tuesday            NUMERIC,
    Wednesday          NUMERIC,
    Thursday           NUMERIC,
    Friday             NUMERIC,
    Saturday           NUMERIC,
    BeginDate          TEXT,
    EndDate            TEXT,
    BeginTime          TEXT,
    EndTime            TEXT
);
-- Movies of a CL7200.
CREATE TABLE IF NOT EXISTS Movie (
    MovieName          TEXT
);
