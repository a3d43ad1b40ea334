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
