/*
 * Classifies received frames and builds outgoing ones for the sale-transaction exchange.
 * InterpreteRecvData sorts a frame by its first two bytes. For the COM_LCHAR_i leader it walks a
 * fixed header: a command, a HEXADECIMAL_F marker with a work code, a COMMA with a subcommand, and
 * a HEXADECIMAL_L marker with three units. It then checks a BCC checksum and passes the data tail
 * to Cl5k.SaleTransaction.RecvPacket. GenerateSendData forwards only the checkin-data command to
 * Cl5k.SaleTransaction.MakePacket, and both methods leave nReturn at 0 unless the transaction call
 * sets it.
 */
using System;

using GaltaVia;
using GaltaVia.Data;

namespace Zaldetor.Interpreter
{
    public class LibCl5kServer
    {
        public IData InterpreteRecvData(byte[] bArrRecvBuffer, out int nReturn)
        {
            IData readData = null;
            nReturn = 0;

            // Both the leader and its extension byte are needed, so a shorter buffer yields null
            // with nReturn 0.
            if (bArrRecvBuffer.Length < 2)  return readData;

            byte btLeader     = 0;
            byte btLeaderExt  = 0;
            byte[] bArrData   = null;

            int nIndex     = 0;
            int nSubCommand = 0;
            
            byte[] readCodeBuffer = new byte[2];
            byte[] bArrTmp   = null;

            int nFlag        = 0;
            int nWorkCode    = 0;
            int nCmd         = 0;

            INTERKIND kind = INTERKIND.NONE;
            btLeader    = bArrRecvBuffer[0];
            btLeaderExt = bArrRecvBuffer[1];
            
            // The COM_LCHAR_W plus COM_LCHAR_r pair is tested before the switch so that it becomes
            // END rather than WRITE.
            if (btLeader.CompareTo(Cl5kCONSTANT.COM_LCHAR_W) == 0 && btLeaderExt.CompareTo(Cl5kCONSTANT.COM_LCHAR_r) == 0)
            {
                kind = INTERKIND.END;
            }
            else
            {
                switch(btLeader)
                {
                    case Cl5kCONSTANT.COM_LCHAR_R:
                        kind = INTERKIND.READ;
                        break;
                    case Cl5kCONSTANT.COM_LCHAR_W:
                        kind = INTERKIND.WRITE;
                        break;
                    case Cl5kCONSTANT.COM_LCHAR_I:
                        kind = INTERKIND.INSERT;
                        break;
                    case Cl5kCONSTANT.COM_LCHAR_QUESTION:
                        kind = INTERKIND.REQUEST;
                        break;
                    case Cl5kCONSTANT.COM_LCHAR_i:
                        kind = INTERKIND.EXTENDINSERT;

                        // nFlag records how many header fields have been parsed (0 to 4). Every
                        // pass first advances nIndex by one, so the first pass skips the leader
                        // byte.
                        while (nIndex < bArrRecvBuffer.Length)
                        {   
                            // LEADER
                            ++nIndex;

                            // CMD
                            if (nFlag == 0)
                            {
                                // Each stage checks the remaining length before copying and
                                // returns null instead of reading past the buffer.
                                if (nIndex + Cl5kCONSTANT.BUFSZ_SINGLE * 2 > bArrRecvBuffer.Length) return readData;

                                Array.Clear(readCodeBuffer, 0, readCodeBuffer.Length);                        
                                Buffer.BlockCopy(bArrRecvBuffer, nIndex, readCodeBuffer, 0, Cl5kCONSTANT.BUFSZ_SINGLE * 2);
                                // The hex-digit bytes are turned into text with the system default
                                // encoding and converted to an int. Only a command of 0 is acted
                                // on later.
                                nCmd = System.Text.Encoding.Default.GetString(readCodeBuffer).ConvertHexStringTo<int>(0);

                                nIndex += Cl5kCONSTANT.BUFSZ_SINGLE * 2;
                                nFlag++;
                            }
                
                            // F
                            if (nFlag == 1)
                            {
                                if (nIndex + Cl5kCONSTANT.BUFSZ_SINGLE + Cl5kCONSTANT.BUFSZ_SINGLE * 3 > bArrRecvBuffer.Length) return readData;

                                // If the byte at nIndex is not the marker, nFlag stays put and the
                                // next pass moves nIndex on by one. The parser therefore scans
                                // forward byte by byte until the marker appears.
                                if (bArrRecvBuffer[nIndex] == Convert.ToByte(Cl5kCONSTANT.HEXADECIMAL_F) == true)               
                                {
                                    nIndex++;

                                    bArrTmp = new byte[Cl5kCONSTANT.BUFSZ_SINGLE * 3];
                                    Buffer.BlockCopy(bArrRecvBuffer, nIndex, bArrTmp, 0, Cl5kCONSTANT.BUFSZ_SINGLE * 3);
                                    // This work code is matched against 0x70 in the dispatch
                                    // below.
                                    nWorkCode = System.Text.Encoding.Default.GetString(bArrTmp).ConvertHexStringTo<int>(0);

                                    nIndex += Cl5kCONSTANT.BUFSZ_SINGLE * 3;
                                    nFlag++;
                                }
                            }
                            
                            // ,
                            if (nFlag == 2)
                            {
                                if (nIndex + Cl5kCONSTANT.BUFSZ_SINGLE + Cl5kCONSTANT.BUFSZ_SINGLE * 2 > bArrRecvBuffer.Length) return readData;

                                // The subcommand after the comma is passed unchanged to
                                // RecvPacket.
                                if (bArrRecvBuffer[nIndex] == Convert.ToByte(Cl5kCONSTANT.COMMA) == true)               
                                {
                                    nIndex++;
                                    Array.Clear(readCodeBuffer, 0, 2);
                                    Buffer.BlockCopy(bArrRecvBuffer, nIndex, readCodeBuffer, 0, Cl5kCONSTANT.BUFSZ_SINGLE * 2);
                                    nSubCommand = System.Text.Encoding.Default.GetString(readCodeBuffer).ConvertHexStringTo<int>(0);

                                    nIndex += Cl5kCONSTANT.BUFSZ_SINGLE * 2;
                                    nFlag++;
                                }
                            }
                
                            // L
                            if (nFlag == 3)
                            {
                                if (nIndex + Cl5kCONSTANT.BUFSZ_SINGLE + Cl5kCONSTANT.BUFSZ_SINGLE * 3 > bArrRecvBuffer.Length) return readData;

                                if (bArrRecvBuffer[nIndex] == Convert.ToByte(Cl5kCONSTANT.HEXADECIMAL_L) == true)               
                                {
                                    nIndex++;

                                    bArrTmp = new byte[Cl5kCONSTANT.BUFSZ_SINGLE * 3];
                                    Buffer.BlockCopy(bArrRecvBuffer, nIndex, bArrTmp, 0, Cl5kCONSTANT.BUFSZ_SINGLE * 3);

                                    // The three units after the L marker are skipped over, so
                                    // nIndex now points just past the header.
                                    nIndex += Cl5kCONSTANT.BUFSZ_SINGLE * 3;
                                    nFlag++;
                                }
                            }

                            // More than two units must remain after the header, otherwise the loop
                            // keeps advancing until it ends.
                            if (nFlag == 4 && nIndex < bArrRecvBuffer.Length - Cl5kCONSTANT.BUFSZ_SINGLE - Cl5kCONSTANT.BUFSZ_SINGLE)
                            {
                                //DATA
                                bArrData = new byte[bArrRecvBuffer.Length - (nIndex + Cl5kCONSTANT.BUFSZ_SINGLE)];
                                // Data starts one unit past the header and runs to the buffer's
                                // end, so its last unit is the received checksum. For example,
                                // with a 20-byte buffer, a unit of 1 and nIndex 12, bArrData holds
                                // bytes 13 to 19, which is seven bytes.
                                Buffer.BlockCopy(bArrRecvBuffer, nIndex + Cl5kCONSTANT.BUFSZ_SINGLE, bArrData, 0, bArrData.Length);

                                // The BCC covers every unit of bArrData except the last. It is
                                // compared with the buffer's final unit, and a mismatch returns
                                // null.
                                byte btCheckSum = CHECKSUM.GetBcc(bArrData, 0, bArrData.Length - Cl5kCONSTANT.BUFSZ_SINGLE);

                                // CHECKSUM 검증
                                if (btCheckSum == bArrRecvBuffer[bArrRecvBuffer.Length - Cl5kCONSTANT.BUFSZ_SINGLE])
                                {
                                    kind = INTERKIND.EXTENDINSERT;
                                    // This break leaves the while loop, and the break after the
                                    // loop then leaves the switch case.
                                    break;
                                }
                                else
                                {
                                    return readData;
                                }
                            }
                        }
                        
                        break;
                }
            }
                        
            // REQUEST, READ, WRITE and END are recognised but produce no data. An unknown leader
            // stays NONE and also falls through to return null.
            switch(kind)
            {
                case INTERKIND.REQUEST:
                    {
                        return readData;
                    }
                    break;
                case INTERKIND.WRITE:
                case INTERKIND.READ:
                    {
                        return readData;
                    }
                    break;
                case INTERKIND.EXTENDINSERT:
                    {
                        // bArrData is still null when the loop ran out of bytes before a valid
                        // checksummed body was found.
                        if (nCmd == 0 && bArrData != null)
                        {
                            switch (nWorkCode)
                            {
                                case 0x70: // F70
                                    // RecvPacket builds the result and sets nReturn. Other work
                                    // codes leave the result null and nReturn at 0.
                                    readData = Cl5k.SaleTransaction.RecvPacket(bArrData, nSubCommand, out nReturn);
                                    break;
                                default: // F10, F71, F80 비대응
                                    break;
                            }
                        }
                    }
                    break;
                case INTERKIND.END:
                    {
                        return readData;
                    }
                    break;
            }

            return readData;
        }

        #region Generate function
        
        /// <summary>
        /// 로컬 패킷 생성
        /// </summary>
        /// <param name="InterpretedData"></param>
        /// <param name="nReturn"></param>
        /// <returns></returns>
        public byte[] GenerateSendData(ref IData InterpretedData, out int nReturn)
        {
            nReturn = 0;
            byte[] data = null;

            // The command code alone decides whether any packet is built.
            int nCommand = InterpretedData.GetCode();
            
            if (nCommand == (int) CL5KCOMMAND.DATA_CHECKIN_DATA)
            {
                // The packet is passed by ref, so MakePacket can replace the caller's object.
                data = Cl5k.SaleTransaction.MakePacket(ref InterpretedData, out nReturn);
            }

            // Any command other than DATA_CHECKIN_DATA returns null with nReturn 0.
            return data;
        }

        #endregion
    }
}
