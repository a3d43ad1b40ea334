/*
 * Converts sale transaction packets between byte arrays and record objects, in both directions.
 * RecvPacket picks a parser by data type. The parser scans an ASCII header made of fields in the
 * form tag, '=', hex text, '.', and fills the record's header properties. Once the T field is
 * read, it hands the remaining bytes to a fixed-layout reader, which fills the binary transaction
 * fields and sets nReturn to 1. MakePacket picks a builder by the record's code and sub data; each
 * builder writes a fixed prefix, a three-digit hex length, a ':', the same tagged header fields
 * and a checksum byte from CHECKSUM.GetBcc. The builders send only the header, never a binary
 * block.
 */
namespace Cl5k
{
    using Zaldetor;
    using GaltaVia.Data;
    using GaltaVia.Data.Structure;
    using System;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Keeps no fields, so each call works only on its arguments. The two public entry points
    /// report through nReturn: 1 when a record's binary block was read or a packet was built, 0
    /// otherwise.
    /// </summary>
    public static class SaleTransaction
    {
        /// <summary>
        /// Tests whether a tag byte followed by '=' (0x3d) starts at nIndex, with room for
        /// nValueLength value bytes after those two. The length test comes first, so short-circuit
        /// evaluation keeps the two byte reads in range. With a 10-byte buffer, index 6 and a
        /// 2-byte value give 6 + 2 + 2 = 10, which passes; index 7 gives 11 and returns false
        /// before any byte is read. An index at or past the end also fails here, because no caller
        /// passes a negative value length.
        /// </summary>
        private static bool IsField(byte[] bArrBuffer, int nIndex, byte bTag, int nValueLength)
        {
            return ((nIndex + 2 + nValueLength) <= bArrBuffer.Length) && (bArrBuffer[nIndex] == bTag) && (bArrBuffer[nIndex + 1] == 0x3d);
        }

        /// <summary>
        /// Parses a header for data type 3 into a TransactionRecordV01. Each pass of the loop tests
        /// the current index against the tags in code order. A matching field's value is read and
        /// num moves past it, so num rests on the field's '.' and the loop's num++ steps onto the
        /// next tag. Bytes that match no tag, such as the "#=01." text the builders write, are
        /// passed over one at a time. nReturn stays 0 unless the T field is found and the binary
        /// block after it parses.
        /// </summary>
        private static IData Interprete4HeadV1(byte[] bArrRecvBuffer, int nDataType, out int nReturn)
        {
            nReturn = 0;
            TransactionRecordV01 clRtnData = new TransactionRecordV01();
            // The data type is handed to the record before any field is read, so even a record
            // returned with nReturn 0 has received it.
            clRtnData.SetSubData(nDataType);
            byte[] dst = null;
            // Reusable value buffers: two bytes for the ^ and * values and four for the port and
            // tail number. The one-byte and nine-byte values get new arrays each time.
            byte[] destinationArray = new byte[2];
            byte[] buffer3 = new byte[4];
            string str = string.Empty;
            int num = 0;
            // num is the scan position. num2 becomes 1 only after the T field has been read, and
            // only then is the binary block cut out.
            int num2 = 0;
            for (; num < bArrRecvBuffer.Length; num++)
            {
                // '^' field: two characters decoded with Encoding.Default and converted to
                // ScaleID. The builders write this value with {0:X2}, so a scale ID of 10 travels
                // as "0A".
                if (IsField(bArrRecvBuffer, num, 0x5e, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.ScaleID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                // '*' field: two hex characters into DepartmentID, in the same form as ScaleID.
                if (IsField(bArrRecvBuffer, num, 0x2a, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.DepartmentID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                // '$' field: a single hex character into ScaleLock. Only values 0 to 15 fit, which
                // matches the {0:X1} the builders use.
                if (IsField(bArrRecvBuffer, num, 0x24, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ScaleLock = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                // '&' field: the nine bytes are stored raw, without hex conversion, and they
                // include the value's closing '.', because the builders send eight hex digits plus
                // '.'. num therefore lands on the next tag instead of a terminator. A field whose
                // test comes later in this pass, such as '@', is still read in the same pass, but
                // a field tested earlier would be stepped over by num++.
                if (IsField(bArrRecvBuffer, num, 0x26, 9))
                {
                    num += 2;
                    dst = new byte[9];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 9);
                    clRtnData.EthernetIP = dst;
                    num += 9;
                }
                // '@' field: four hex characters into Port, matching the builders' {0:X4}.
                if (IsField(bArrRecvBuffer, num, 0x40, 4))
                {
                    num += 2;
                    Array.Clear(buffer3, 0, buffer3.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.Port = str.ConvertHexStringTo<int>(0);
                    num += 4;
                }
                // '?' field: one hex character into ServiceType.
                if (IsField(bArrRecvBuffer, num, 0x3f, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ServiceType = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                // 'C' field: this version keeps no value, so only "C=" is passed. The digits and
                // '.' after it match no tag and are skipped by the loop.
                if (IsField(bArrRecvBuffer, num, 0x43, 0))
                {
                    num += 2;
                }
                // 'T' field: four hex characters into TailNumber. After it, num sits on the '.'
                // that ends the header, which is why the block is copied from num + 1. Setting
                // num2 lets the check below run in this same pass.
                if (IsField(bArrRecvBuffer, num, 0x54, 4))
                {
                    num += 2;
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.TailNumber = str.ConvertHexStringTo<int>(0);
                    num += 4;
                    num2 = 1;
                }
                if ((num2 == 1) && (num < bArrRecvBuffer.Length))
                {
                    // Everything after that '.' becomes the data block. Example: a 100-byte buffer
                    // whose header ends with '.' at index 40 gives a 59-byte block copied from
                    // index 41. The num < Length test keeps the size from going negative. When the
                    // '.' is the last byte the block is empty, and the data reader returns 0
                    // because the block is too short.
                    byte[] dstArray = new byte[bArrRecvBuffer.Length - (num + 1)];
                    Buffer.BlockCopy(bArrRecvBuffer, num + 1, dstArray, 0, dstArray.Length);
                    // nReturn takes the reader's 1 or 0. The header values already set stay on the
                    // record either way.
                    nReturn = Interprete4DataV1(dstArray, ref clRtnData);
                    // Jumping num to the length ends the loop after this pass, so bytes inside the
                    // binary block are never scanned for tags.
                    num = bArrRecvBuffer.Length;
                }
            }
            // The record is returned even when nReturn is 0, for instance when no T field was
            // found. It then holds whatever header fields matched.
            return clRtnData;
        }

        /// <summary>
        /// Reads the fixed binary layout of a type-3 record in order, advancing startIndex by each
        /// field's width. Multi-byte fields go through BitConverter and so follow the machine's
        /// byte order; on a little-endian machine the bytes 10 27 00 00 give 10000. Returns 1 when
        /// all fields were read. Returns 0 without touching the record when an argument is null or
        /// the block is too short.
        /// </summary>
        private static int Interprete4DataV1(byte[] bArrRecvBuffer, ref TransactionRecordV01 clRtnData)
        {
            int num = 0;
            if ((bArrRecvBuffer == null) || (clRtnData == null))
            {
                return num;
            }
            // 56 is the exact total of the widths below. Six single bytes make 6, PLU brings it to
            // 10, group and clerk to 12, code and weight to 20, quantity and pieces to 24, unit
            // price, volume and discount to 36, weight unit to 38, counter to 42, tax type and
            // number to 44, tax and ticket to 52, and status2 and customer number to 56. Bytes
            // past 56 are ignored.
            if (bArrRecvBuffer.Length < 56)
            {
                return num;
            }
            int startIndex = 0;
            clRtnData.bTransactionType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bScaleID = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bSerialNo = bArrRecvBuffer[startIndex];
            startIndex++;
            // One status byte holds eight flags, bits 0 to 7 in the order below. Each set bit
            // writes 1 to its field, and a clear bit leaves the field as it was. Example: 0x05
            // sets nStatusNegative and nStatusVoid.
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 1)))
            {
                clRtnData.nStatusNegative = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 2)))
            {
                clRtnData.nStatusReturn = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 4)))
            {
                clRtnData.nStatusVoid = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 8)))
            {
                clRtnData.nStatusPrepack = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x10)))
            {
                clRtnData.nStatusLabel = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x20)))
            {
                clRtnData.nStatusOverride = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x40)))
            {
                clRtnData.nStatusAdd = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x80)))
            {
                clRtnData.nStatusNoVoid = 1;
            }
            startIndex++;
            clRtnData.bPLUType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bDept = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nPLU = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.bGroup = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bClerk = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nCode = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nWeight = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nQty = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nPCS = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nUnitPrice = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nDiscountVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nWeightUnit = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nTransactionCounter = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.bTaxType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bTaxNumber = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nTax = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nTicketNumber = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nStatus2 = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nCreditCustomerNo = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            // startIndex has reached 56 here; its final value is not used.
            return 1;
        }

        /// <summary>
        /// Parses a header for data type 0x33 into a TransactionRecordV03 with the same tag scan as
        /// Interprete4HeadV1. The C field carries a two-digit Clerk value, and an optional N field
        /// may follow T. The T branch chooses where the binary block starts, and the N branch can
        /// move that start.
        /// </summary>
        private static IData Interprete4HeadV3(byte[] bArrRecvBuffer, int nDataType, out int nReturn)
        {
            nReturn = 0;
            TransactionRecordV03 clRtnData = new TransactionRecordV03();
            clRtnData.SetSubData(nDataType);
            byte[] dst = null;
            byte[] destinationArray = new byte[2];
            byte[] buffer3 = new byte[4];
            string str = string.Empty;
            int num = 0;
            int num2 = 0;
            for (; num < bArrRecvBuffer.Length; num++)
            {
                if (IsField(bArrRecvBuffer, num, 0x5e, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.ScaleID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x2a, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.DepartmentID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x24, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ScaleLock = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                if (IsField(bArrRecvBuffer, num, 0x26, 9))
                {
                    num += 2;
                    dst = new byte[9];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 9);
                    clRtnData.EthernetIP = dst;
                    num += 9;
                }
                if (IsField(bArrRecvBuffer, num, 0x40, 4))
                {
                    num += 2;
                    Array.Clear(buffer3, 0, buffer3.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.Port = str.ConvertHexStringTo<int>(0);
                    num += 4;
                }
                if (IsField(bArrRecvBuffer, num, 0x3f, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ServiceType = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                // 'C' field: unlike the other versions, this one keeps two hex characters as
                // Clerk, matching the "C=" plus {0:X2} that Make4TransactionV3 writes.
                if (IsField(bArrRecvBuffer, num, 0x43, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.Clerk = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x54, 4))
                {
                    num += 2;
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.TailNumber = str.ConvertHexStringTo<int>(0);
                    num += 4;
                    // The N field is optional in this version. When the two bytes one past the
                    // current index are 'N' and '=', parsing of the binary record waits until
                    // DataNumber has been read. Otherwise the record starts right after the tail
                    // number, as it does in the other versions.
                    if (((num + 2) < bArrRecvBuffer.Length) && (bArrRecvBuffer[num + 1].CompareTo((byte) 0x4e) == 0) && (bArrRecvBuffer[num + 2].CompareTo((byte) 0x3d) == 0))
                    {
                        num2 = 0;
                    }
                    else
                    {
                        num2 = 1;
                    }
                }
                // 'N' field: two hex characters into DataNumber. When the T branch deferred the
                // block, num reached this tag through the loop's num++ from the '.' after the tail
                // number. After the value, num sits on the next '.', so the block again starts at
                // num + 1.
                if (IsField(bArrRecvBuffer, num, 0x4e, 2))
                {
                    num += 2;
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.DataNumber = str.ConvertHexStringTo<int>(0);
                    num += 2;
                    // This is what releases the block when the T branch saw an N field and left
                    // num2 at 0.
                    num2 = 1;
                }
                if ((num2 == 1) && (num < bArrRecvBuffer.Length))
                {
                    byte[] dstArray = new byte[bArrRecvBuffer.Length - (num + 1)];
                    Buffer.BlockCopy(bArrRecvBuffer, num + 1, dstArray, 0, dstArray.Length);
                    nReturn = Interprete4DataV3(dstArray, ref clRtnData);
                    num = bArrRecvBuffer.Length;
                }
            }
            return clRtnData;
        }

        /// <summary>
        /// Follows Interprete4DataV1 for the first 52 bytes. Then status2 and bIndividualNoIndex
        /// take one byte each, so the customer number still ends at 56. Three tails follow:
        /// bArrSaleDate, a 4-byte overridden price and bArrName1. Each array is filled to the full
        /// length of the record's own array, so the record's array sizes decide how many bytes are
        /// read.
        /// </summary>
        private static int Interprete4DataV3(byte[] bArrRecvBuffer, ref TransactionRecordV03 clRtnData)
        {
            int num = 0;
            if ((bArrRecvBuffer == null) || (clRtnData == null))
            {
                return num;
            }
            // The minimum is 56, plus the two record arrays, plus the 4-byte price. Example: with
            // a 6-byte sale date and a 20-byte name, at least 86 bytes are needed. Both arrays
            // must already exist on the record, since their Length is read here.
            if (bArrRecvBuffer.Length < (56 + clRtnData.bArrSaleDate.Length + 4 + clRtnData.bArrName1.Length))
            {
                return num;
            }
            int startIndex = 0;
            clRtnData.bTransactionType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bScaleID = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bSerialNo = bArrRecvBuffer[startIndex];
            startIndex++;
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 1)))
            {
                clRtnData.nStatusNegative = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 2)))
            {
                clRtnData.nStatusReturn = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 4)))
            {
                clRtnData.nStatusVoid = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 8)))
            {
                clRtnData.nStatusPrepack = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x10)))
            {
                clRtnData.nStatusLabel = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x20)))
            {
                clRtnData.nStatusOverride = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x40)))
            {
                clRtnData.nStatusAdd = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x80)))
            {
                clRtnData.nStatusNoVoid = 1;
            }
            startIndex++;
            clRtnData.bPLUType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bDept = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nPLU = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.bGroup = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bClerk = bArrRecvBuffer[startIndex];
            startIndex++;
            // In this version nCode is read as a signed 32-bit value; the other readers use
            // ToUInt32.
            clRtnData.nCode = BitConverter.ToInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nWeight = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nQty = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nPCS = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nUnitPrice = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nDiscountVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nWeightUnit = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nTransactionCounter = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.bTaxType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bTaxNumber = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nTax = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nTicketNumber = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            // Status2 is a single byte here, not the two bytes of version 1, and
            // bIndividualNoIndex takes the freed byte.
            clRtnData.nStatus2 = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bIndividualNoIndex = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nCreditCustomerNo = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            // The sale date fills the record array's whole length, and the price and name follow
            // right after it, so a longer array shifts both.
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrSaleDate, 0, clRtnData.bArrSaleDate.Length);
            startIndex += clRtnData.bArrSaleDate.Length;
            clRtnData.nOverriddenPrice = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrName1, 0, clRtnData.bArrName1.Length);
            startIndex += clRtnData.bArrName1.Length;
            return 1;
        }

        /// <summary>
        /// Parses a header for data type 0x40 into a TransactionRecordV04. The scan matches
        /// Interprete4HeadV1, including passing over the C field, and the block after the T field
        /// goes to Interprete4DataV4.
        /// </summary>
        private static IData Interprete4HeadV4(byte[] bArrRecvBuffer, int nDataType, out int nReturn)
        {
            nReturn = 0;
            TransactionRecordV04 clRtnData = new TransactionRecordV04();
            clRtnData.SetSubData(nDataType);
            byte[] dst = null;
            byte[] destinationArray = new byte[2];
            byte[] buffer3 = new byte[4];
            string str = string.Empty;
            int num = 0;
            int num2 = 0;
            for (; num < bArrRecvBuffer.Length; num++)
            {
                if (IsField(bArrRecvBuffer, num, 0x5e, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.ScaleID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x2a, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.DepartmentID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x24, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ScaleLock = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                if (IsField(bArrRecvBuffer, num, 0x26, 9))
                {
                    num += 2;
                    dst = new byte[9];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 9);
                    clRtnData.EthernetIP = dst;
                    num += 9;
                }
                if (IsField(bArrRecvBuffer, num, 0x40, 4))
                {
                    num += 2;
                    Array.Clear(buffer3, 0, buffer3.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.Port = str.ConvertHexStringTo<int>(0);
                    num += 4;
                }
                if (IsField(bArrRecvBuffer, num, 0x3f, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ServiceType = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                if (IsField(bArrRecvBuffer, num, 0x43, 0))
                {
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x54, 4))
                {
                    num += 2;
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.TailNumber = str.ConvertHexStringTo<int>(0);
                    num += 4;
                    num2 = 1;
                }
                if ((num2 == 1) && (num < bArrRecvBuffer.Length))
                {
                    byte[] dstArray = new byte[bArrRecvBuffer.Length - (num + 1)];
                    Buffer.BlockCopy(bArrRecvBuffer, num + 1, dstArray, 0, dstArray.Length);
                    nReturn = Interprete4DataV4(dstArray, ref clRtnData);
                    num = bArrRecvBuffer.Length;
                }
            }
            return clRtnData;
        }

        /// <summary>
        /// Reads a type-0x40 block. Its order differs from versions 1 and 3: there is no serial
        /// number, group, clerk or tax data, and the status flags come after a 2-byte prefix.
        /// Dates, bar code and an individual number follow as raw byte runs.
        /// </summary>
        private static int Interprete4DataV4(byte[] bArrRecvBuffer, ref TransactionRecordV04 clRtnData)
        {
            int num = 0;
            if ((bArrRecvBuffer == null) || (clRtnData == null))
            {
                return num;
            }
            // 64 is the sum of the fixed widths. Four single bytes make 4, PLU, code and weight
            // bring it to 16, quantity and pieces to 20, and unit price, volume, discount and
            // counter to 36. Prefix makes 38, status 39, sale date 42, bar code 62, and
            // slaughterhouse and reserved 64. The three record-sized arrays are added on top.
            if (bArrRecvBuffer.Length < (64 + clRtnData.bArrSystemDate.Length + clRtnData.bArrIndividualNo.Length + clRtnData.bArrName1.Length))
            {
                return num;
            }
            int startIndex = 0;
            clRtnData.bTransactionType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bScaleID = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bPLUType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bDept = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nPLU = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nCode = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nWeight = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nQty = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nPCS = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nUnitPrice = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nDiscountVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nTransactionCounter = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            // The prefix is two raw bytes; bArrPrefix must hold at least 2, or Buffer.BlockCopy
            // throws.
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrPrefix, 0, 2);
            startIndex += 2;
            // These are the same eight status bits as in the other versions, but the status byte
            // sits at offset 38 here.
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 1)))
            {
                clRtnData.nStatusNegative = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 2)))
            {
                clRtnData.nStatusReturn = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 4)))
            {
                clRtnData.nStatusVoid = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 8)))
            {
                clRtnData.nStatusPrepack = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x10)))
            {
                clRtnData.nStatusLabel = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x20)))
            {
                clRtnData.nStatusOverride = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x40)))
            {
                clRtnData.nStatusAdd = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x80)))
            {
                clRtnData.nStatusNoVoid = 1;
            }
            startIndex++;
            // The system date length comes from the record. The sale date (3 bytes) and bar code
            // (20 bytes) use fixed counts, so those record arrays must be at least that long.
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrSystemDate, 0, clRtnData.bArrSystemDate.Length);
            startIndex += clRtnData.bArrSystemDate.Length;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrSaleDate, 0, 3);
            startIndex += 3;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrBarCodeData, 0, 20);
            startIndex += 20;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrIndividualNo, 0, clRtnData.bArrIndividualNo.Length);
            startIndex += clRtnData.bArrIndividualNo.Length;
            // Two single bytes sit between the individual number and the name.
            clRtnData.bSlaughterHouseNo = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bReserved = bArrRecvBuffer[startIndex];
            startIndex++;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrName1, 0, clRtnData.bArrName1.Length);
            startIndex += clRtnData.bArrName1.Length;
            return 1;
        }

        /// <summary>
        /// Parses a header for data type 9 into a TransactionRecordV09 with the same scan as
        /// Interprete4HeadV1. The block after the T field goes to Interprete4DataV9.
        /// </summary>
        private static IData Interprete4HeadV9(byte[] bArrRecvBuffer, int nDataType, out int nReturn)
        {
            nReturn = 0;
            TransactionRecordV09 clRtnData = new TransactionRecordV09();
            clRtnData.SetSubData(nDataType);
            byte[] dst = null;
            byte[] destinationArray = new byte[2];
            byte[] buffer3 = new byte[4];
            string str = string.Empty;
            int num = 0;
            int num2 = 0;
            for (; num < bArrRecvBuffer.Length; num++)
            {
                if (IsField(bArrRecvBuffer, num, 0x5e, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.ScaleID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x2a, 2))
                {
                    num += 2;
                    Array.Clear(destinationArray, 0, destinationArray.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, destinationArray, 0, 2);
                    str = Encoding.Default.GetString(destinationArray);
                    clRtnData.DepartmentID = str.ConvertHexStringTo<int>(0);
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x24, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ScaleLock = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                if (IsField(bArrRecvBuffer, num, 0x26, 9))
                {
                    num += 2;
                    dst = new byte[9];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 9);
                    clRtnData.EthernetIP = dst;
                    num += 9;
                }
                if (IsField(bArrRecvBuffer, num, 0x40, 4))
                {
                    num += 2;
                    Array.Clear(buffer3, 0, buffer3.Length);
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.Port = str.ConvertHexStringTo<int>(0);
                    num += 4;
                }
                if (IsField(bArrRecvBuffer, num, 0x3f, 1))
                {
                    num += 2;
                    dst = new byte[1];
                    Buffer.BlockCopy(bArrRecvBuffer, num, dst, 0, 1);
                    str = Encoding.Default.GetString(dst);
                    clRtnData.ServiceType = str.ConvertHexStringTo<int>(0);
                    num++;
                }
                if (IsField(bArrRecvBuffer, num, 0x43, 0))
                {
                    num += 2;
                }
                if (IsField(bArrRecvBuffer, num, 0x54, 4))
                {
                    num += 2;
                    Buffer.BlockCopy(bArrRecvBuffer, num, buffer3, 0, 4);
                    str = Encoding.Default.GetString(buffer3);
                    clRtnData.TailNumber = str.ConvertHexStringTo<int>(0);
                    num += 4;
                    num2 = 1;
                }
                if ((num2 == 1) && (num < bArrRecvBuffer.Length))
                {
                    byte[] dstArray = new byte[bArrRecvBuffer.Length - (num + 1)];
                    Buffer.BlockCopy(bArrRecvBuffer, num + 1, dstArray, 0, dstArray.Length);
                    nReturn = Interprete4DataV9(dstArray, ref clRtnData);
                    num = bArrRecvBuffer.Length;
                }
            }
            return clRtnData;
        }

        /// <summary>
        /// Reads a type-9 block. It follows the version-4 layout with two changes: a 2-byte ticket
        /// number takes the place of the prefix, and the two bytes before the name are the ticket
        /// sale order and the clerk. The fixed total therefore stays at 64 bytes, plus the three
        /// record arrays.
        /// </summary>
        private static int Interprete4DataV9(byte[] bArrRecvBuffer, ref TransactionRecordV09 clRtnData)
        {
            int num = 0;
            if ((bArrRecvBuffer == null) || (clRtnData == null))
            {
                return num;
            }
            if (bArrRecvBuffer.Length < (64 + clRtnData.bArrSystemDate.Length + clRtnData.bArrIndividualNo.Length + clRtnData.bArrName1.Length))
            {
                return num;
            }
            int startIndex = 0;
            clRtnData.bTransactionType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bScaleID = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bPLUType = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bDept = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.nPLU = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nCode = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nWeight = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nQty = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nPCS = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            clRtnData.nUnitPrice = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nDiscountVolume = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            clRtnData.nTransactionCounter = BitConverter.ToUInt32(bArrRecvBuffer, startIndex);
            startIndex += 4;
            // nTicketNumber is only 16 bits wide in this version, against 32 bits in versions 1
            // and 3.
            clRtnData.nTicketNumber = BitConverter.ToUInt16(bArrRecvBuffer, startIndex);
            startIndex += 2;
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 1)))
            {
                clRtnData.nStatusNegative = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 2)))
            {
                clRtnData.nStatusReturn = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 4)))
            {
                clRtnData.nStatusVoid = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 8)))
            {
                clRtnData.nStatusPrepack = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x10)))
            {
                clRtnData.nStatusLabel = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x20)))
            {
                clRtnData.nStatusOverride = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x40)))
            {
                clRtnData.nStatusAdd = 1;
            }
            if (Convert.ToBoolean((int) (bArrRecvBuffer[startIndex] & 0x80)))
            {
                clRtnData.nStatusNoVoid = 1;
            }
            startIndex++;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrSystemDate, 0, clRtnData.bArrSystemDate.Length);
            startIndex += clRtnData.bArrSystemDate.Length;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrSaleDate, 0, 3);
            startIndex += 3;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrBarCodeData, 0, 20);
            startIndex += 20;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrIndividualNo, 0, clRtnData.bArrIndividualNo.Length);
            startIndex += clRtnData.bArrIndividualNo.Length;
            clRtnData.bTicketSaleOrder = bArrRecvBuffer[startIndex];
            startIndex++;
            clRtnData.bClerk = bArrRecvBuffer[startIndex];
            startIndex++;
            Buffer.BlockCopy(bArrRecvBuffer, startIndex, clRtnData.bArrName1, 0, clRtnData.bArrName1.Length);
            startIndex += clRtnData.bArrName1.Length;
            return 1;
        }

        /// <summary>
        /// Builds the ASCII header packet for a TransactionRecordV01 in a scratch buffer. It
        /// returns a copy trimmed to the used length plus one checksum byte. Each field is a tag
        /// and '=' followed by hex digits and '.', copied with a fixed byte count, so each value
        /// must fit its digit count. Scale and department get two digits (0 to 255), scale lock and
        /// service type one (0 to 15), and port and tail number four (0 to 65535). The cast throws
        /// InvalidCastException for any other record type.
        /// </summary>
        private static byte[] Make4TransactionV1(ref IData iData, out int nReturn)
        {
            string str;
            nReturn = 0;
            byte[] bArrANKData = null;
            str = null;
            // 500 bytes is far more than the 68 this layout writes, so the fixed copies never
            // reach the buffer's end.
            byte[] buffer1 = new byte[500];
            int num = 0;
            int nSrcIdx = 0;
            int nDataStart = 0;
            int count = 0;
            count = 11;
            // The fixed 11-byte prefix is copied as is and lies outside both the length and the
            // checksum.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("i00F070,02L"), 0, buffer1, num, count);
            num += count;
            // nSrcIdx marks where the three-character length goes. It holds spaces until the
            // length is known.
            nSrcIdx = num;
            count = 3;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("   "), 0, buffer1, num, count);
            num += count;
            count = 1;
            buffer1[num] = 0x3a;
            num += count;
            // nDataStart is the first byte after ':', index 15 (11 + 3 + 1). Both the length and
            // the checksum start counting here.
            nDataStart = num;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("^="), 0, buffer1, num, count);
            num += count;
            count = 3;
            // Each value is formatted with its trailing '.', and count bytes of the text are
            // copied. Here {0:X2}. gives three characters, so a value of 5 becomes "05.".
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV01) iData).ScaleID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("*="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV01) iData).DepartmentID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("$="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV01) iData).ScaleLock));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("&="), 0, buffer1, num, count);
            num += count;
            count = 9;
            string[] strArray = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString().Split(new char[] { '.' });
            string str2 = string.Empty;
            // With any other form, such as an IPv6 address listed first, str2 stays empty and the
            // nine-byte copy below throws ArgumentException.
            if (strArray.Length == 4)
            {
                byte[] buffer2 = new byte[4];
                buffer2[0] = byte.Parse(strArray[0]);
                buffer2[1] = byte.Parse(strArray[1]);
                buffer2[2] = byte.Parse(strArray[2]);
                buffer2[3] = byte.Parse(strArray[3]);
                str2 = str2 + string.Format("{0:X2}", buffer2[0]);
                str2 = str2 + string.Format("{0:X2}", buffer2[1]);
                str2 = str2 + string.Format("{0:X2}", buffer2[2]);
                str2 = str2 + string.Format("{0:X2}.", buffer2[3]);
            }
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str2), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("@="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV01) iData).Port));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("?="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV01) iData).ServiceType));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 12;
            // The C and # fields are fixed text; only the T value comes from the record.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("C=00.#=01.T="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV01) iData).TailNumber));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 3;
            // The length counts bytes from nDataStart up to and including the T field's '.'. Here
            // it is always 53, written as "035": 5 for ^, 5 for *, 4 for $, 11 for &, 7 for @, 4
            // for ?, 12 for the fixed C/#/T text and 5 for the tail number. The length is written
            // over the placeholder at nSrcIdx.
            string s = string.Format("{0:X3}", num - nDataStart);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(s), 0, buffer1, nSrcIdx, count);
            // num is 68 here, so the result has 69 bytes. The last slot stays 0 until the checksum
            // is stored.
            bArrANKData = new byte[num + 1];
            Buffer.BlockCopy(buffer1, 0, bArrANKData, 0, bArrANKData.Length - 1);
            // num++ in the index runs before the right side, so GetBcc receives a count of 69 - 15
            // = 54. That covers the 53 header bytes plus the checksum slot, which still holds 0
            // when the checksum is computed.
            bArrANKData[num++] = CHECKSUM.GetBcc(bArrANKData, nDataStart, num - nDataStart);
            nReturn = 1;
            return bArrANKData;
        }

        /// <summary>
        /// Builds the header for a TransactionRecordV03 the same way as Make4TransactionV1, except
        /// that C carries the record's Clerk as two hex digits and no # field is written.
        /// </summary>
        private static byte[] Make4TransactionV3(ref IData iData, out int nReturn)
        {
            string str;
            nReturn = 0;
            byte[] bArrANKData = null;
            str = null;
            byte[] buffer1 = new byte[500];
            int num = 0;
            int nSrcIdx = 0;
            int nDataStart = 0;
            int count = 0;
            count = 11;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("i00F070,02L"), 0, buffer1, num, count);
            num += count;
            nSrcIdx = num;
            count = 3;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("   "), 0, buffer1, num, count);
            num += count;
            count = 1;
            buffer1[num] = 0x3a;
            num += count;
            nDataStart = num;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("^="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV03) iData).ScaleID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("*="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV03) iData).DepartmentID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("$="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV03) iData).ScaleLock));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("&="), 0, buffer1, num, count);
            num += count;
            count = 9;
            string[] strArray = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString().Split(new char[] { '.' });
            string str2 = string.Empty;
            if (strArray.Length == 4)
            {
                byte[] buffer2 = new byte[4];
                buffer2[0] = byte.Parse(strArray[0]);
                buffer2[1] = byte.Parse(strArray[1]);
                buffer2[2] = byte.Parse(strArray[2]);
                buffer2[3] = byte.Parse(strArray[3]);
                str2 = str2 + string.Format("{0:X2}", buffer2[0]);
                str2 = str2 + string.Format("{0:X2}", buffer2[1]);
                str2 = str2 + string.Format("{0:X2}", buffer2[2]);
                str2 = str2 + string.Format("{0:X2}.", buffer2[3]);
            }
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str2), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("@="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV03) iData).Port));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("?="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV03) iData).ServiceType));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            // In place of V1's fixed "C=00.#=01.T=" text, this writes "C=", the Clerk value, then
            // a separate "T=" tag.
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("C="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV03) iData).Clerk));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("T="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV03) iData).TailNumber));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 3;
            // Here the length is 48, written as "030": the 36 bytes up to the ? field, plus 2 for
            // "C=", 3 for the clerk, 2 for "T=" and 5 for the tail number. num ends at 63, the
            // result has 64 bytes, and the same num++ ordering gives GetBcc a count of 49.
            string s = string.Format("{0:X3}", num - nDataStart);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(s), 0, buffer1, nSrcIdx, count);
            bArrANKData = new byte[num + 1];
            Buffer.BlockCopy(buffer1, 0, bArrANKData, 0, bArrANKData.Length - 1);
            bArrANKData[num++] = CHECKSUM.GetBcc(bArrANKData, nDataStart, num - nDataStart);
            nReturn = 1;
            return bArrANKData;
        }

        /// <summary>
        /// Builds the header for a TransactionRecordV04 with Make4TransactionV1's layout, using
        /// values from the V04 record, so the length field is again "035".
        /// </summary>
        private static byte[] Make4TransactionV4(ref IData iData, out int nReturn)
        {
            string str;
            nReturn = 0;
            byte[] bArrANKData = null;
            str = null;
            byte[] buffer1 = new byte[500];
            int num = 0;
            int nSrcIdx = 0;
            int nDataStart = 0;
            int count = 0;
            count = 11;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("i00F070,02L"), 0, buffer1, num, count);
            num += count;
            nSrcIdx = num;
            count = 3;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("   "), 0, buffer1, num, count);
            num += count;
            count = 1;
            buffer1[num] = 0x3a;
            num += count;
            nDataStart = num;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("^="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV04) iData).ScaleID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("*="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV04) iData).DepartmentID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("$="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV04) iData).ScaleLock));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("&="), 0, buffer1, num, count);
            num += count;
            count = 9;
            string[] strArray = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString().Split(new char[] { '.' });
            string str2 = string.Empty;
            if (strArray.Length == 4)
            {
                byte[] buffer2 = new byte[4];
                buffer2[0] = byte.Parse(strArray[0]);
                buffer2[1] = byte.Parse(strArray[1]);
                buffer2[2] = byte.Parse(strArray[2]);
                buffer2[3] = byte.Parse(strArray[3]);
                str2 = str2 + string.Format("{0:X2}", buffer2[0]);
                str2 = str2 + string.Format("{0:X2}", buffer2[1]);
                str2 = str2 + string.Format("{0:X2}", buffer2[2]);
                str2 = str2 + string.Format("{0:X2}.", buffer2[3]);
            }
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str2), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("@="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV04) iData).Port));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("?="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV04) iData).ServiceType));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 12;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("C=00.#=01.T="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV04) iData).TailNumber));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 3;
            string s = string.Format("{0:X3}", num - nDataStart);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(s), 0, buffer1, nSrcIdx, count);
            bArrANKData = new byte[num + 1];
            Buffer.BlockCopy(buffer1, 0, bArrANKData, 0, bArrANKData.Length - 1);
            bArrANKData[num++] = CHECKSUM.GetBcc(bArrANKData, nDataStart, num - nDataStart);
            nReturn = 1;
            return bArrANKData;
        }

        /// <summary>
        /// Builds the header for a TransactionRecordV09 with the same layout as Make4TransactionV1,
        /// using values from the V09 record.
        /// </summary>
        private static byte[] Make4TransactionV9(ref IData iData, out int nReturn)
        {
            string str;
            nReturn = 0;
            byte[] bArrANKData = null;
            str = null;
            byte[] buffer1 = new byte[500];
            int num = 0;
            int nSrcIdx = 0;
            int nDataStart = 0;
            int count = 0;
            count = 11;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("i00F070,02L"), 0, buffer1, num, count);
            num += count;
            nSrcIdx = num;
            count = 3;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("   "), 0, buffer1, num, count);
            num += count;
            count = 1;
            buffer1[num] = 0x3a;
            num += count;
            nDataStart = num;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("^="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV09) iData).ScaleID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("*="), 0, buffer1, num, count);
            num += count;
            count = 3;
            str = string.Format("{0:X2}.", Convert.ToInt32(((TransactionRecordV09) iData).DepartmentID));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("$="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV09) iData).ScaleLock));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("&="), 0, buffer1, num, count);
            num += count;
            count = 9;
            string[] strArray = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString().Split(new char[] { '.' });
            string str2 = string.Empty;
            if (strArray.Length == 4)
            {
                byte[] buffer2 = new byte[4];
                buffer2[0] = byte.Parse(strArray[0]);
                buffer2[1] = byte.Parse(strArray[1]);
                buffer2[2] = byte.Parse(strArray[2]);
                buffer2[3] = byte.Parse(strArray[3]);
                str2 = str2 + string.Format("{0:X2}", buffer2[0]);
                str2 = str2 + string.Format("{0:X2}", buffer2[1]);
                str2 = str2 + string.Format("{0:X2}", buffer2[2]);
                str2 = str2 + string.Format("{0:X2}.", buffer2[3]);
            }
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str2), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("@="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV09) iData).Port));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 2;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("?="), 0, buffer1, num, count);
            num += count;
            count = 2;
            str = string.Format("{0:X1}.", Convert.ToInt32(((TransactionRecordV09) iData).ServiceType));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 12;
            Buffer.BlockCopy(Encoding.ASCII.GetBytes("C=00.#=01.T="), 0, buffer1, num, count);
            num += count;
            count = 5;
            str = string.Format("{0:X4}.", Convert.ToInt32(((TransactionRecordV09) iData).TailNumber));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(str), 0, buffer1, num, count);
            num += count;
            count = 3;
            string s = string.Format("{0:X3}", num - nDataStart);
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(s), 0, buffer1, nSrcIdx, count);
            bArrANKData = new byte[num + 1];
            Buffer.BlockCopy(buffer1, 0, bArrANKData, 0, bArrANKData.Length - 1);
            bArrANKData[num++] = CHECKSUM.GetBcc(bArrANKData, nDataStart, num - nDataStart);
            nReturn = 1;
            return bArrANKData;
        }

        /// <summary>
        /// Entry point for received packets: chooses a parser by nDataType and returns its record.
        /// Any type without a parser returns null with nReturn 0. A non-null result is not enough
        /// to show success; only nReturn 1 shows that the binary block was read.
        /// </summary>
        public static IData RecvPacket(byte[] bArrRecvBuffer, int nDataType, out int nReturn)
        {
            IData data = null;
            nReturn = 0;
            switch (nDataType)
            {
                case 3:
                    return Interprete4HeadV1(bArrRecvBuffer, nDataType, out nReturn);

                case 9:
                    return Interprete4HeadV9(bArrRecvBuffer, nDataType, out nReturn);

                // Type 0x23 is listed but has no parser, so it returns null like an unknown type.
                case 0x23:
                    return data;

                case 0x33:
                    return Interprete4HeadV3(bArrRecvBuffer, nDataType, out nReturn);

                case 0x40:
                    return Interprete4HeadV4(bArrRecvBuffer, nDataType, out nReturn);
            }
            return data;
        }

        /// <summary>
        /// Entry point for outgoing packets. Only records whose GetCode is 0x34 are built, and
        /// GetSubData then picks the version. Its case values are the same ones RecvPacket uses and
        /// the parsers pass to SetSubData. Any other code or sub data returns null with nReturn 0.
        /// iData must not be null, since GetCode is called on it directly.
        /// </summary>
        public static byte[] MakePacket(ref IData iData, out int nReturn)
        {
            nReturn = 0;
            byte[] bArrANKData = null;
            switch (iData.GetCode())
            {
                case 0x34:
                    switch (iData.GetSubData())
                    {
                        case 3:
                            return Make4TransactionV1(ref iData, out nReturn);

                        case 9:
                            return Make4TransactionV9(ref iData, out nReturn);

                        // Sub data 0x23 has no builder, matching RecvPacket.
                        case 0x23:
                            return bArrANKData;

                        case 0x33:
                            return Make4TransactionV3(ref iData, out nReturn);

                        case 0x40:
                            return Make4TransactionV4(ref iData, out nReturn);
                    }
                    return bArrANKData;
            }
            return bArrANKData;
        }
    }
}
