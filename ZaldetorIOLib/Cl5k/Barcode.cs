/*
 * Builds barcode command packets for a scale and reads the scale's replies, choosing the operation
 * from the connection's WorkType. MakePacket and RecvPacket are the entry points: each reads
 * WorkType from the Ethernet client or serial port and passes the work to a Make4* builder or an
 * Interprete4* parser. Replies can arrive in pieces, so CheckRecvPacket appends each piece to the
 * device's shared receive buffer and its size counters. It reports 1 for a complete reply, 0 for a
 * rejected one and 8 for an incomplete one, and the parsers read the accumulated buffer only after
 * a 1. Upload-all runs across several calls: Interprete4Upload stores each parsed record number in
 * LastUploadNo, and the next MakePacket requests that number plus one. Results come back through
 * the ref parameters nResult and nCommState, not through exceptions.
 */
using System;
using Zaldetor;
using GaltaVia.Data;
using GaltaVia;

namespace Cl5k
{
    /*
     * barcode 관련 기능을 수행한다
     * - send packet을 만든다.
     *   : MakeDownload, MakeUpload, MakeUploadOne, MakeDeleteOne, MakeDeleteAll
     * - receive packet을 분석한다.
     *   : InterpreteDownload, InterpreteUploadOne, InterpreteUpload, InterpreteDelete, InterpreteDeleteAll
     * */
    public static class Barcode
    {
        /// <summary>
        /// 스케일로 보낼 패킷을 생성한다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="sendData">scale 설정 데이터</param>
        /// <param name="nResult">함수 성공 여부</param>
        /// <returns>준비한 패킷 데이터</returns>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Stays null for any work type not listed below, and nResult is then left exactly as
            // the caller passed it in.
            byte[] result = null;
            int nWorkType = 0;

            // WorkType lives on the concrete connection class, so kind 1 is cast to the Ethernet
            // client and kind 2 to the serial port. Any other kind leaves nWorkType at 0, which
            // falls to the default case and returns null.
            if (scaleConnect.GetKind() == 1)
            {// 네트워크
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            // Work types 2000 and 2002 both end in Make4Upload. The only difference is that 2002
            // first replaces the record number in sendData with LastUploadNo + 1, so for
            // upload-all the caller's own nNo is not used.
            switch (nWorkType)
            {
                case 1000: // download
                    result = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2000: // upload
                    result = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2001: // upload one
                    result = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2002: // upload all
                    // This must run before Make4Upload, because Make4Upload reads nNo from the
                    // same sendData object and rejects a value below 1.
                    SetNextUploadNo(scaleConnect, ref sendData);
                    result = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5000: // delete one
                    result = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5001: // delete all
                    result = Make4DeleteAll(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                default:
                    break;
            }

            return result;
        }
        /// <summary>
        /// 스케일에서 받은 데이터를 분석하는 함수. 
        /// </summary>
        /// <param name="nLanguage">Country code</param>
        /// <param name="btRecvBuffer">받은 바이트 배열</param>
        /// <param name="nRecvSize">받은 바이트 수</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <param name="nCommState">스케일 통신 상태</param>
        /// <returns>분석할 스케일 데이터</returns>
        public static IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Stays null when the work type is unknown. Each parser otherwise returns a fresh
            // object even on failure, so callers must check nResult and nCommState rather than
            // null.
            IData recvData = null;
            int nWorkType = 0;

            // 커넥션의 종류에 따라서 분석할 데이터가 다르다
            if (scaleConnect.GetKind() == 1)
            {// 네트워크
                nWorkType = ((Zaldetor.Ethernet.Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 
                nWorkType = ((Zaldetor.Serial.Port)scaleConnect).WorkType;
            }

            // Upload (2000) and upload-one (2001) share one parser. Upload-all (2002) uses the
            // same parser and then remaps the state so the caller can tell when to stop asking for
            // the next record.
            switch (nWorkType)
            {
                case 1000: // download
                    recvData = Interprete4Download(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2000: // upload
                case 2001: // upload one
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 2002: // upload all
                    recvData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    // Example: a parsed 'W' record sets nCommState to 1, which becomes -101 here;
                    // an 'R' reply with code 153 gives -99, which becomes 1. Other states pass
                    // through.
                    nCommState = ChangeStateForUploadAll(nCommState);
                    break;
                case 5000: // delete one
                    recvData = Interprete4Delete(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                case 5001: // delete all
                    recvData = Interprete4DeleteAll(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
                    break;
                default:
                    break;
            }

            return recvData;
        }

        /// <summary>
        /// Upload all 데이터 패킷을 준비할 때 마지막으로 받은 스케일 패킷에 포함된 번호에 1 더하여 보내는 정보를 준비
        /// 스케일에서 보낸 Upload 데이터의 last no 정보를 이용하여 그 다음 번호로 보낼 패킷을 준비
        /// 1,2,3 번 데이터가 있을 때 받은 last no 값이 3이면 +1 하여 4번 데이터를 upload 하도록 데이터를 세팅 한다.
        /// </summary>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="sendData">전송할 스케일 설정 데이터</param>
        private static void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
        {
            // If the connection is neither kind, nLastUploadNo stays 0 and record 1 is requested.
            // LastUploadNo is written by Interprete4Upload each time it parses a record number
            // from a 'W' reply.
            int nLastUploadNo = 0;

            if (scaleConnect.GetKind() == 1)
            {//네트워크
                nLastUploadNo = ((Zaldetor.Ethernet.Client)scaleConnect).LastUploadNo;
            }
            else if (scaleConnect.GetKind() == 2)
            {//시리얼포트
                nLastUploadNo = ((Zaldetor.Serial.Port)scaleConnect).LastUploadNo;
            }

            ((GaltaVia.Data.Structure.Barcode)sendData).nNo = (uint)(nLastUploadNo + 1);
        }
        /// <summary>
        /// Upload All 데이터를 받은 후 상태를 -99에서 1로, 1에서 -101로 바꾸는 기능
        /// </summary>
        /// <param name="nCommState">현재 상태</param>
        /// <returns>준비할 패킷 상태</returns>
        private static int ChangeStateForUploadAll(int nCommState)
        {
            // Only -99 and 1 are swapped to new values. Every other state is returned unchanged,
            // for example -82 stays -82.
            int nState = nCommState;

            if (nCommState == -99)
            {
                nState = 1;
            }
            else if (nCommState == 1)
            {
                nState = -101;
            }

            return nState;
        }
        /// <summary>
        /// 스케일의 HW 종류에 따라 packet을 준비한다.
        /// 이 패킷을 스케일로 보낸다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="sendData">전송할 스케일 설정 데이터</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <returns>보낼 패킷</returns>
        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // arrResult is reused for each converted field header and then for the declaration
            // bytes.
            byte[] arrResult = null; // 변환된 문자열의 바이트 배열
            byte[] btBuffer = default(byte[]);  // 패킷을 만들 때 사용하는 데이터 버퍼
            // The body (all fields plus one checksum byte) is assembled here first, because its
            // length must be known before the declaration can be written. The body must fit in
            // 4096 bytes, otherwise Buffer.BlockCopy throws ArgumentException.
            byte[] btBuffer2 = new byte[4096]; // 인덱스에 따라서 전송 데이터를 옮겨 담을 버퍼

            string strVersion = "";

            // Both connection kinds are read through GaltaViaDevice here, unlike MakePacket, which
            // uses the separate Ethernet and serial classes.
            if (scaleConnect.GetKind() == 1)
            {//네트워크
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }

            int nSize = 0;
            int nIndex = 0;

            int nNation = VERSION.GetNation(strVersion);
            int nIntDataVer = VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = VERSION.GetIntMainVer(strVersion);

            // The cast assumes the caller passed a barcode structure; any other IData type throws
            // InvalidCastException.
            GaltaVia.Data.Structure.Barcode bCode = (GaltaVia.Data.Structure.Barcode)sendData;

            // 데이터 넘버가 유효한지 체크
            if (bCode.nNo < 1)
            {
                // A record number below 1 stops the build. No packet is returned, and -1003 is the
                // only error code this builder sets.
                nResult = -1003;

                return null;
            }

            // 바코드 타입이 유효한지 체크
            if (bCode.nType > 0)
            {
                // Fields are appended in the order T, N, D, F, and each one only when it is set.
                // The type is "T=" plus two uppercase hex digits and a dot, so nType 10 gives
                // "T=0A.".
                arrResult = Language.GetBufferAsCodePage(string.Format("T={0:X2}.", bCode.nType), nLanguage);
                Buffer.BlockCopy(arrResult, 0, btBuffer2, nIndex, arrResult.Length);
                nIndex += arrResult.Length;
            }

            // 바코드 출력 form 번호가 유효한지 체크
            if (bCode.nFormatNo > 0)
            {
                // The form number uses four hex digits, so nFormatNo 300 gives "N=012C.".
                arrResult = Language.GetBufferAsCodePage(string.Format("N={0:X4}.", bCode.nFormatNo), nLanguage);
                Buffer.BlockCopy(arrResult, 0, btBuffer2, nIndex, arrResult.Length);
                nIndex += arrResult.Length;
            }


            // 상품명
            if (string.IsNullOrEmpty(bCode.strName) == false)
            {
                // The name is length-prefixed. D= carries the byte count after code-page
                // conversion, not the character count. For example, a name that converts to 3
                // bytes gives "D=03." followed by those 3 bytes, with no closing separator.
                btBuffer = Language.GetBufferAsCodePage(bCode.strName, nLanguage);      // 바이트 버퍼에 이름 복사
                nSize = btBuffer.Length;                                              // 데이터 길이 저장
                arrResult = Language.GetBufferAsCodePage(string.Format("D={0:X2}.", nSize), nLanguage);    // 데이터 길이 문자열화
                Buffer.BlockCopy(arrResult, 0, btBuffer2, nIndex, arrResult.Length);        // 전송 버퍼에 데이터 길이 복사
                nIndex += arrResult.Length;                                                        // 길이 만큼 idex++

                Buffer.BlockCopy(btBuffer, 0, btBuffer2, nIndex, nSize);                  // 전송 버퍼에 데이터는 복사
                nIndex += nSize;                                                                        // 데이터 만큼 index++
            }

            // 출력 형식 정보
            if (string.IsNullOrEmpty(bCode.strFormat) == false)
            {
                // The format string follows the same length-prefixed layout as the name, with the
                // prefix F= instead of D=.
                btBuffer = Language.GetBufferAsCodePage(bCode.strFormat, nLanguage);            // 바이트 버퍼에 데이터 복사
                nSize = btBuffer.Length;                                                      // 데이터 길이 저장                        
                arrResult = Language.GetBufferAsCodePage(string.Format("F={0:X2}.", nSize), nLanguage);     // 데이터 길이 문자열화                         
                Buffer.BlockCopy(arrResult, 0, btBuffer2, nIndex, arrResult.Length);                // 전송 버퍼에 데이터 길이 복사
                nIndex += arrResult.Length;                                                                // 길이 만큼 index++                               

                Buffer.BlockCopy(btBuffer, 0, btBuffer2, nIndex, nSize);                          // 전송 버퍼에 클래스 데이터 이름 복사
                nIndex += nSize;                                                                                // 데이터 만큼 index++
            }

            // The length is captured before the checksum byte is appended, so the declared body
            // length covers the fields only and not the trailing check byte.
            nSize = nIndex;                                                                    // 전송 버퍼에 담기 크기 지정
            // CHECKSUM.GetBcc is given the whole 4096-byte work buffer, not just the nIndex bytes
            // written. Everything past the fields is still zero at this point, because the buffer
            // is fresh on each call.
            btBuffer2[nIndex] = CHECKSUM.GetBcc(btBuffer2, 0, btBuffer2.Length);    // 전송 버퍼에 checksum 복사
            nIndex++;                                                                      // 1 만큼 index 증가

            // declaration code 문자열 생성
            string strDeclare = string.Format("W20F08,{0:X4}L{1:X3}:", bCode.nNo, nSize);

            // nSize now counts fields plus checksum. Example: nNo 5, nType 3 and a 2-byte name
            // give the body "T=03.D=02.AB" (12 bytes) plus the checksum (13 bytes), and the
            // declaration "W20F08,0005L00C:" (16 bytes), where 00C is the 12-byte field length.
            nSize = nIndex;                                                                        // 전송 버퍼에 담은 만큼 길이 저장
            nIndex = 0;

            arrResult = Language.GetBufferAsCodePage(strDeclare, nLanguage);          // 선언 정보바이트 버퍼에 복사

            // The packet is sized exactly to the declaration plus the body plus the checksum, so
            // the unused tail of the 4096-byte work buffer is not sent; the example above gives 29
            // bytes.
            byte[] btemp = new byte[nSize + arrResult.Length];               // 배이트 버퍼 사이즈 만큼 버퍼 할당

            Buffer.BlockCopy(arrResult, 0, btemp, nIndex, arrResult.Length);            // 전송 버퍼에 선언 정보 복사
            nIndex += arrResult.Length;                                                      // 해당 길이 만큼 index 증가                                                     

            Buffer.BlockCopy(btBuffer2, 0, btemp, nIndex, nSize);                       // 전송 버퍼에 클래스 정보 복사
            nIndex += nSize;                                                                      // 해당 길이 만큼 index 증가

            // Success is reported only here, after both copies; the early return for a bad record
            // number is the only failure path in this builder.
            nResult = 1;

            return btemp;
        }
        /// <summary>
        /// 스케일의 HW 종류에 따라 packet을 준비한다.
        /// 이 패킷을 스케일로 보낸다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="sendData">전송할 스케일 설정 데이터</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <returns>보낼 패킷</returns>
        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Stays null when the record number check fails, so the caller gets null together with
            // nResult -1003.
            byte[] arrResult = null; // 변환된 문자열의 바이트 배열
            byte[] btBuffer = null;  // 패킷을 만들 때 사용하는 데이터 버퍼
            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {//네트워크
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }

            // Only the copy into arrResult uses this index, and the copy always starts at 0.
            int nIndex = 0;

            int nNation = VERSION.GetNation(strVersion);
            int nIntDataVer = VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = VERSION.GetIntMainVer(strVersion);

            // packet 데이터 선언
            GaltaVia.Data.Structure.Barcode bData = (GaltaVia.Data.Structure.Barcode)sendData;

            // 데이터 넘버 체크
            if (bData.nNo < 1)
            {
                // Same rule as the download builder: a record number below 1 produces no packet.
                nResult = -1003;

                return arrResult;
            }

            // The record number is written as four uppercase hex digits after the fixed prefix, so
            // nNo 10 gives "R21F08,000A".
            btBuffer = Language.GetBufferAsCodePage(string.Format("R21F08,{0:X4}", bData.nNo), nLanguage);      // 패킷 만들기
            arrResult = new byte[btBuffer.Length + 1];                                   // 크기 할당

            Buffer.BlockCopy(btBuffer, 0, arrResult, nIndex, btBuffer.Length);      // 전송 버퍼에 데이터 길이 복사
            // The command ends with a single line feed byte (10), making the earlier example 12
            // bytes long.
            arrResult[btBuffer.Length] = 10;                            // 엔터키 1

            // The array always has at least the line feed byte, so this path reports 1.
            if (arrResult.Length > 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }


            return arrResult;
        }
        /// <summary>
        /// 스케일의 HW 종류에 따라 packet을 준비한다.
        /// 이 패킷을 스케일로 보낸다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="sendData">전송할 스케일 설정 데이터</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <returns>보낼 패킷</returns>
        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }
        /// <summary>
        /// 스케일의 HW 종류에 따라 packet을 준비한다.
        /// 이 패킷을 스케일로 보낸다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="sendData">전송할 스케일 설정 데이터</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <returns>보낼 패킷</returns>
        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // Stays null when the record number check fails, so the caller receives null together
            // with nResult -1003.
            byte[] arrResult = null;                                              // 변환된 문자열의 바이트 배열
            byte[] btBuffer1 = null;                                              // 패킷을 만들 때 사용하는 데이터 버퍼

            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {//네트워크
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }


            int nIndex = 0;

            int nNation = VERSION.GetNation(strVersion);
            int nIntDataVer = VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = VERSION.GetIntMainVer(strVersion);

            // packet 데이터 선언
            GaltaVia.Data.Structure.Barcode bData = (GaltaVia.Data.Structure.Barcode)sendData;

            // 데이터 넘버 체크
            if (bData.nNo < 1)
            {
                // A record number below 1 stops the build, as in the other builders that need a
                // record number.
                nResult = -1003;

                return arrResult;
            }

            // The record number follows the fixed prefix as four hex digits, so nNo 255 gives
            // "C41F21,0800FF".
            btBuffer1 = Language.GetBufferAsCodePage(string.Format("C41F21,08{0:X4}", bData.nNo), nLanguage);    // 패킷 만들기
            arrResult = new byte[btBuffer1.Length + 1];                             // 패킷만큼 할당

            Buffer.BlockCopy(btBuffer1, 0, arrResult, nIndex, btBuffer1.Length);    // 전송 버퍼에 데이터 길이 복사
            // The command ends with the same single line feed terminator as the upload command.
            arrResult[btBuffer1.Length] = 10;                       // 엔터키 1

            if (arrResult.Length > 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }


            return arrResult;
        }
        /// <summary>
        /// 스케일의 HW 종류에 따라 packet을 준비한다.
        /// 이 패킷을 스케일로 보낸다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="sendData">전송할 스케일 설정 데이터</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <returns>보낼 패킷</returns>
        public static byte[] Make4DeleteAll(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            // This builder takes no record number from sendData, so it has no -1003 check and only
            // nResult 1 is set on its paths.
            byte[] arrResult = null;                                              // 변환된 문자열의 바이트 배열
            byte[] btBuffer1 = null;                                              // 패킷을 만들 때 사용하는 데이터 버퍼

            string strVersion = "";

            if (scaleConnect.GetKind() == 1)
            {//네트워크
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                ((GaltaViaDevice)scaleConnect).ScaleInfo.GetModel();
                strVersion = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }

            int nIndex = 0;

            int nNation = VERSION.GetNation(strVersion);
            int nIntDataVer = VERSION.GetIntDataVer(strVersion);
            int nIntMainVer = VERSION.GetIntMainVer(strVersion);

            // The command text is fixed and identical on every call; only the code page chosen by
            // nLanguage can change its bytes.
            btBuffer1 = Language.GetBufferAsCodePage(string.Format("C41F20,08", new object[] { }), nLanguage);    // 패킷 만들기
            arrResult = new byte[btBuffer1.Length + 1];                             // 패킷만큼 할당

            Buffer.BlockCopy(btBuffer1, 0, arrResult, nIndex, btBuffer1.Length);    // 전송 버퍼에 데이터 길이 복사
            // The command ends with a line feed, giving the fixed text plus one byte.
            arrResult[btBuffer1.Length] = 10;            // 엔터키 1

            if (arrResult.Length > 0)
            {
                nResult = 1;
            }
            else
            {
                nResult = 0;
            }


            return arrResult;
        }
        /// <summary>
        /// 스케일의 정보를 분석한다(Download). packet format에 맞게 data를 분석한다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="btNowBuffer">받은 패킷</param>
        /// <param name="nNowSize">받은 패킷 크기</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <param name="nCommState">scale 상태</param>
        /// <returns>분석한 packet</returns>
        public static IData Interprete4Download(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Barcode receiveData = new GaltaVia.Data.Structure.Barcode();

            // Unlike the other parsers, an empty call is reported as state -97 before anything is
            // buffered, and nResult is left as it was.
            if (btNowBuffer == null || nNowSize == 0)
            {
                nCommState = -97;
                return receiveData;
            }

            // This appends the fragment to the device buffer. Any result other than 1 (0 rejected,
            // 8 incomplete) returns an empty Barcode and leaves nCommState unchanged, so the
            // caller can feed the next fragment.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receiveData;
            }

            byte[] arrBuffer = null;
            int nBufferSize = 0;

            // Parsing uses the device's accumulated buffer rather than btNowBuffer, because one
            // reply can span several fragments.
            if (scaleConnect.GetKind() == 1)
            {//네트워크
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }

            int nMoveSize = 0;
            byte[] buffer;
            int nKindPacket = 0;
            // Parsing starts at the offset returned by RecvHandler.GetDataPosition. If that offset
            // is at or past the filled size, nothing is parsed and nCommState is not touched.
            int nIndex = RecvHandler.GetDataPosition(arrBuffer, nBufferSize);           // 분석을 시작하는 위치

            if (nIndex < nBufferSize) // packet 데이터 최소 길이
            {
                // An 'O' reply carries four hex characters. Code 1 maps to state 1, and for
                // example "0096" gives 150, which maps to -96. Codes without a case are passed
                // through as positive states.
                if (arrBuffer[nIndex] == 'O')
                {   // recv string[0]
                    nIndex++;
                    nMoveSize = 4;
                    buffer = new byte[nMoveSize];
                    Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nMoveSize);
                    // Characters that are not hex make Convert.ToInt32 throw FormatException, and
                    // this method does not catch it.
                    nKindPacket = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16); // string to value
                    switch (nKindPacket)
                    {
                        case 1://DONE
                            nCommState = 1;
                            break;
                        case 150:
                            nCommState = -96;
                            break;
                        case 151:
                            nCommState = -97;
                            break;
                        case 153:
                            nCommState = -89;
                            break;
                        default:
                            nCommState = nKindPacket;
                            break;
                    }
                    // A status reply carries no record, so the returned Barcode has record number
                    // 0.
                    receiveData.nNo = 0;
                }
                else if (arrBuffer[nIndex] == 'E')
                {   // recv string[0]
                    nIndex++;
                    nMoveSize = 2;
                    buffer = new byte[nMoveSize];
                    Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nMoveSize);          // recv string[2]
                    nKindPacket = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16); // string to value
                    switch (nKindPacket)
                    {
                        case 151:
                            nCommState = -97;
                            break;
                        case 254:
                            nCommState = -254;
                            break;
                        default:
                            nCommState = nKindPacket;
                            break;
                    }
                    receiveData.nNo = 0;
                }
                else
                {
                    // Any other first byte at the data position is reported as -97.
                    nCommState = -97;
                }
                // Reached only when the data position was inside the buffer; nResult is already 1
                // from CheckRecvPacket.
                nResult = 1;
            }

            return receiveData;
        }
        /// <summary>
        /// 스케일의 정보를 분석한다(Upload). packet format에 맞게 data를 분석한다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="btNowBuffer">받은 패킷</param>
        /// <param name="nNowSize">받은 패킷 크기</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <param name="nCommState">scale 상태</param>
        /// <returns>분석한 packet</returns>
        public static IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Barcode receiveData = new GaltaVia.Data.Structure.Barcode();

            byte[] buffer = null;
            string str1 = "";
            string strVer = "";

            // There is no empty-input guard here: a call with nNowSize 0 gets 8 from
            // CheckRecvPacket and returns at once with nCommState unchanged.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receiveData;
            }

            byte[] arrBuffer = null;
            int nBufferSize = 0;

            // Reads the buffer and fill size that CheckRecvPacket just updated on the device.
            if (scaleConnect.GetKind() == 1)
            {//네트워크
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }


            if (scaleConnect.GetKind() == 1)
            {//네트워크
                strVer = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                strVer = ((GaltaViaDevice)scaleConnect).ScaleInfo.GetVersion();
            }

            int nNowLen = 0;
            int nIndex = 0;
            int nDataLen = 0;
            int nPacketNum = 0;
            int nComp = 0;


            int nNation = VERSION.GetNation(strVer);
            int nIntDataVer = VERSION.GetIntDataVer(strVer);
            int nIntMainVer = VERSION.GetIntMainVer(strVer);

            int nKindPacket = 0;
            bool bFlag = false;

            // A 'W' reply holds one or more records. nComp tracks progress through them: 0 is the
            // record number, 1 the length, 2 the name, 3 the format, 4 the form number, 5 the type
            // and 6 the end of a record.
            if (arrBuffer[nIndex] == 'W')
            {
                while (nIndex < nBufferSize)
                {
                    // The index is advanced before each test, so the byte at the starting index,
                    // the 'W', is never read as field data.
                    nIndex++;
                    if (nComp == 0)
                    {
                        // The record number is the text between ',' and 'L'; the comma itself is
                        // skipped.
                        if (arrBuffer[nIndex] == ',')
                        {	// 패킷 no 시작
                            bFlag = true;
                            str1 = "";
                            nIndex++;
                        }
                        else if (arrBuffer[nIndex] == 'L')
                        {	// 패킷 no 끝
                            bFlag = false;
                            nComp++;
                        }

                        if (bFlag)
                        {	// 패킷 no 추가
                            str1 += Convert.ToChar(arrBuffer[nIndex]).ToString();
                        }
                        if (nComp == 1)
                        {	// 패킷 번호 등록										
                            // For example, ",000AL" gives record 10, which is also stored as
                            // LastUploadNo so that upload-all asks for record 11 next.
                            receiveData.nNo = Convert.ToUInt32(str1, 16);

                            if (scaleConnect.GetKind() == 1)
                            {//네트워크
                                ((GaltaViaDevice)scaleConnect).LastUploadNo = (int)receiveData.nNo;
                            }
                            else if (scaleConnect.GetKind() == 2)
                            {// 시리얼 포트
                                ((GaltaViaDevice)scaleConnect).LastUploadNo = (int)receiveData.nNo;
                            }
                        }
                    }
                    // This block runs in the same pass that closed the record number, while the
                    // index still rests on the 'L', so the length starts being collected right
                    // away.
                    if (nComp == 1)
                    {
                        if (arrBuffer[nIndex] == 'L')
                        {
                            bFlag = true;
                            str1 = "";
                            nIndex++;
                        }
                        else if (arrBuffer[nIndex] == ':')
                        {
                            bFlag = false;
                            nComp++;
                        }
                        if (bFlag)
                        {
                            str1 += Convert.ToChar(arrBuffer[nIndex]).ToString();
                        }
                        if (nComp == 2)
                        {
                            // For example, "L020:" gives 32.
                            nPacketNum = Convert.ToUInt16(str1, 16);  // "L cc" 의  cc 16진수, 헥사데시말.               
                        }
                    }
                    if (nComp == 2)
                    {	// 바코드 데이터 추출
                        // The colon ending the length is skipped here, so the field tests below
                        // start at the first field byte.
                        if (arrBuffer[nIndex] == ':')
                        {
                            str1 = "";
                            nIndex++;
                        }
                        // The index skips "D=", then the two hex digits and one separator byte
                        // (nIndex += 3). This matches the "D=XX." layout that Make4Download
                        // writes.
                        if ((arrBuffer[nIndex] == 'D') && arrBuffer[nIndex + 1] == '=')
                        {	// 길이 추출
                            nNowLen = 2;
                            nIndex += 2;
                            // A length field cut off by the end of the buffer is reported as -97
                            // and returns the record parsed so far.
                            if (nIndex + nNowLen > nBufferSize)
                            {
                                nCommState = -97;
                                return receiveData;
                            }
                            buffer = new byte[nNowLen];
                            Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nNowLen);
                            str1 = Language.GetStringOfBuffer(buffer);
                            nDataLen = Convert.ToInt32(str1, 16);               // 아스키로 표현된 cc에 대한 16를 데시말 cc 값을 가져온다.

                            // 실제 데이터 추출
                            nIndex += 3;
                            // The declared data length must fit in the bytes received, otherwise
                            // the reply is treated as -97.
                            if (nDataLen < 0 || nIndex + nDataLen > nBufferSize)
                            {
                                nCommState = -97;
                                return receiveData;
                            }
                            buffer = new byte[nDataLen];
                            Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nDataLen);
                            str1 = Language.GetStringOfBuffer(buffer);

                            // The name is decoded by Language.GetStringOfBuffer, not with the
                            // nLanguage code page used when sending.
                            receiveData.strName = str1;                                  // 바코드명 넣기

                            nIndex += nDataLen;
                            nComp++;
                        }


                    }
                    // Fields must arrive in the order D, F, N, T. If one is absent, nComp stops
                    // advancing and the later fields are not stored.
                    if ((nComp == 3) && (arrBuffer[nIndex] == 'F') && (arrBuffer[nIndex + 1] == '='))
                    {	// 포맷 데이터 추출
                        // 길이 추출
                        nNowLen = 2;
                        nIndex += 2;
                        if (nIndex + nNowLen > nBufferSize)
                        {
                            nCommState = -97;
                            return receiveData;
                        }
                        buffer = new byte[nNowLen];
                        Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nNowLen);
                        str1 = Language.GetStringOfBuffer(buffer);
                        nDataLen = Convert.ToInt32(str1, 16);

                        // 포멧 추출
                        nIndex += 3;
                        if (nDataLen < 0 || nIndex + nDataLen > nBufferSize)
                        {
                            nCommState = -97;
                            return receiveData;
                        }
                        buffer = new byte[nDataLen];
                        Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nDataLen);
                        str1 = Language.GetStringOfBuffer(buffer);

                        receiveData.strFormat = str1;

                        nIndex += nDataLen;
                        nComp++;
                    }
                    // The form number is read as three hex characters after "N=", with no length
                    // check before the copy.
                    if ((nComp == 4) && (arrBuffer[nIndex] == 'N') && arrBuffer[nIndex + 1] == '=')
                    {
                        // 길이 추출
                        nNowLen = 3;
                        nIndex += 2;
                        buffer = new byte[nNowLen];
                        Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nNowLen);
                        str1 = Language.GetStringOfBuffer(buffer);

                        receiveData.nFormatNo = Convert.ToUInt16(str1, 16);

                        nIndex += nNowLen;
                        nComp++;
                    }
                    // The type is read as two hex characters after "T=", which completes the
                    // record (nComp 6).
                    if ((nComp == 5) && (arrBuffer[nIndex] == 'T') && (arrBuffer[nIndex + 1] == '='))
                    {
                        // 길이 추출
                        nNowLen = 2;
                        nIndex += 2;
                        buffer = new byte[nNowLen];
                        Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nNowLen);
                        str1 = Language.GetStringOfBuffer(buffer);

                        receiveData.nType = Convert.ToUInt16(str1, 16);

                        nIndex += nNowLen;
                        nComp++;
                    }

                    // After a full record, 'R' ends the loop. 'W' starts another record: the index
                    // steps back so the next increment lands on that 'W' again, and the new record
                    // overwrites the fields and LastUploadNo.
                    if (nComp == 6)
                    {
                        if (arrBuffer[nIndex] == 'R')
                        { break; }
                        else if (arrBuffer[nIndex] == 'W')
                        {
                            nIndex--;
                            nComp = 0;
                        }
                    }
                }
                // Any 'W' reply whose loop finishes, or that leaves through the 'R' break, is
                // reported as state 1, even if some fields were not found.
                nCommState = 1;
            }
            else
            {
                // An 'R' reply carries a two-hex-digit code after the data position. 130 maps to
                // -82 and 153 maps to -99; other codes pass through unchanged.
                if (arrBuffer[nIndex] == 'R')
                {
                    int nPacketPosition = RecvHandler.GetDataPosition(arrBuffer, nBufferSize);
                    receiveData.nNo = 0;
                    nPacketPosition++;
                    nNowLen = 2;
                    buffer = new byte[nNowLen];
                    Buffer.BlockCopy(arrBuffer, nPacketPosition, buffer, 0, nNowLen);
                    nKindPacket = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16); // string to value

                    switch (nKindPacket)
                    {
                        case 130:
                            nCommState = -82;
                            break;
                        case 153:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nKindPacket;
                            break;
                    }
                }
                else
                {
                    // A reply that starts with neither 'W' nor 'R' is reported as -97.
                    nCommState = -97;
                }
            }
            nResult = 1;

            return receiveData;
        }
        /// <summary>
        /// 스케일의 정보를 분석한다(DeleteOne). packet format에 맞게 data를 분석한다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="btNowBuffer">받은 패킷</param>
        /// <param name="nNowSize">받은 패킷 크기</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <param name="nCommState">scale 상태</param>
        /// <returns>분석한 packet</returns>
        public static IData Interprete4Delete(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            GaltaVia.Data.Structure.Barcode receiveData = new GaltaVia.Data.Structure.Barcode();

            // As in the upload parser, an empty call returns at once with nResult 8 and no state
            // change.
            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receiveData;
            }

            byte[] arrBuffer = null;
            int nBufferSize = 0;
            if (scaleConnect.GetKind() == 1)
            {//네트워크
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }

            // This guard runs only after the fragment has been buffered, so it catches an empty
            // device buffer.
            if (arrBuffer == null || nBufferSize == 0)
            {
                nCommState = -97;
                return receiveData;
            }

            int nNowLen = 0;
            int nKindPacket = 0;

            byte[] buffer;

            string strName = "";
            // The text from the offset given by RecvHandler.GetStartPosition up to the first line
            // feed, or the end of the filled data, is kept as the name reported on success.
            int nPosition = RecvHandler.GetStartPosition(arrBuffer, nBufferSize);
            int i;

            for (i = 0; arrBuffer[nPosition + i] != '\n' && nPosition + i < nBufferSize; i++)
            {
                strName += Convert.ToChar(arrBuffer[nPosition + i]).ToString();
            }

            // The reply code is read from a second offset, given by RecvHandler.GetDataPosition.
            int nIndex = RecvHandler.GetDataPosition(arrBuffer, nBufferSize);


            if (nIndex < nBufferSize)
            {

                // Only an 'E' reply is treated as an error. Its two hex characters map as in the
                // upload 'R' case: 130 to -82 and 153 to -99.
                if (arrBuffer[nIndex] == 'E')
                {   // recv string[0]
                    nIndex++;
                    nNowLen = 2;                              // recv string[1], string[2]
                    buffer = new byte[nNowLen];
                    Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nNowLen);        // recv string[2]
                    nKindPacket = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16); // string to value
                    switch (nKindPacket)
                    {
                        case 130:
                            nCommState = -82;
                            break;
                        case 153:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nKindPacket;
                            break;
                    }
                }
                else
                {
                    // Any reply not starting with 'E' counts as success and returns the collected
                    // line as the name.
                    receiveData.strName = strName;
                    nCommState = 1;
                }
                nResult = 1;
            }

            return receiveData;
        }
        /// <summary>
        /// 스케일의 정보를 분석한다(DeleteAll). packet format에 맞게 data를 분석한다.
        /// </summary>
        /// <param name="nLanguage">country code</param>
        /// <param name="btNowBuffer">받은 패킷</param>
        /// <param name="nNowSize">받은 패킷 크기</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <param name="nResult">함수 실행 결과</param>
        /// <param name="nCommState">scale 상태</param>
        /// <returns>분석한 packet</returns>
        public static IData Interprete4DeleteAll(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
        {
            // Uses the same reply handling as the single delete, but returns a SaleMsg rather than
            // a Barcode structure.
            GaltaVia.Data.Structure.SaleMsg receiveData = new GaltaVia.Data.Structure.SaleMsg();

            nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
            if (nResult != 1)
            {
                return receiveData;
            }

            byte[] arrBuffer = null;
            int nBufferSize = 0;

            if (scaleConnect.GetKind() == 1)
            {//네트워크
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                nBufferSize = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }

            // This guard runs after buffering, so it catches an empty device buffer.
            if (arrBuffer == null || nBufferSize == 0)
            {
                nCommState = -97;
                return receiveData;
            }

            int nNowLen = 0;
            int nKindPacket = 0;

            byte[] buffer;

            string strName = "";
            // Collects the line from the start position up to the first line feed; it is returned
            // as strName only on success.
            int nPosition = RecvHandler.GetStartPosition(arrBuffer, nBufferSize);
            int i;

            for (i = 0; arrBuffer[nPosition + i] != '\n' && nPosition + i < nBufferSize; i++)
            {
                strName += Convert.ToChar(arrBuffer[nPosition + i]).ToString();
            }

            int nIndex = RecvHandler.GetDataPosition(arrBuffer, nBufferSize);


            if (nIndex < nBufferSize)
            {

                // 'E' error codes map as in the single delete. Every other first byte is taken as
                // success with state 1.
                if (arrBuffer[nIndex] == 'E')
                {   // recv string[0]
                    nIndex++;
                    nNowLen = 2;                              // recv string[1], string[2]
                    buffer = new byte[nNowLen];
                    Buffer.BlockCopy(arrBuffer, nIndex, buffer, 0, nNowLen);        // recv string[2]
                    nKindPacket = Convert.ToInt32(Language.GetStringOfBuffer(buffer), 16); // string to value
                    switch (nKindPacket)
                    {
                        case 130:
                            nCommState = -82;
                            break;
                        case 153:
                            nCommState = -99;
                            break;
                        default:
                            nCommState = nKindPacket;
                            break;
                    }
                }
                else
                {
                    receiveData.strName = strName;
                    nCommState = 1;
                }
                nResult = 1;
            }

            return receiveData;
        }
        /// <summary>
        /// this data is full?
        /// </summary>
        /// <param name="btRecvBuffer">받은 버퍼</param>
        /// <param name="nRecvSize">받은 버퍼 사이즈</param>
        /// <param name="scaleConnect">IConnect instance</param>
        /// <returns>1: 수신 완료, 0: 잘못된 패킷, 8: 수신 미완료</returns>
        private static int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
        {
            // The result stays 8, meaning incomplete, unless a completion rule below sets 1 or a
            // rejection returns 0.
            int nResult = 8;
            int btCurCount = 0;
            int btExpectCount = 0;
            int nWorkType = 0;
            byte[] arrBuffer = null;
            int i = 0;

            // Both connection kinds store the receive state on the device object. The current and
            // expected sizes persist between calls, which is how fragments are joined.
            if (scaleConnect.GetKind() == 1)
            {//네트워크
                btCurCount = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btExpectCount = ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((GaltaViaDevice)scaleConnect).WorkType;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                btCurCount = ((GaltaViaDevice)scaleConnect).m_nRecvCurSize;
                btExpectCount = ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize;
                nWorkType = ((GaltaViaDevice)scaleConnect).WorkType;
                arrBuffer = ((GaltaViaDevice)scaleConnect).m_arrRecvBuffer;
            }

            // This rejects a fragment that is larger than its own array or that would overrun the
            // device buffer. For example, 95 bytes held plus a 10-byte fragment in a 100-byte
            // buffer clears everything and returns 0.
            if (nRecvSize > 0 && (nRecvSize > btRecvBuffer.Length || btCurCount < 0 || btCurCount + nRecvSize > arrBuffer.Length))
            {
                Array.Clear(arrBuffer, 0, arrBuffer.Length);

                ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
                ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;

                return 0;
            }

            // While a reply is in progress (count above 0), the new bytes are appended after the
            // ones already held.
            if (btCurCount > 0 && nRecvSize > 0)
            {
                Array.Copy(btRecvBuffer, 0, arrBuffer, btCurCount, nRecvSize);
                btCurCount += nRecvSize;
            }
            else if (nRecvSize > 0)
            {
                // A count of 0 means a new reply, so the buffer is wiped first; stale bytes past
                // the new data then cannot be read as part of it.
                Array.Clear(arrBuffer, 0, arrBuffer.Length);
                Array.Copy(btRecvBuffer, 0, arrBuffer, 0, nRecvSize);
                btCurCount = nRecvSize;
            }
            else
            {
                // An empty fragment changes nothing and reports 8, meaning still incomplete.
                return nResult;
            }

            // The new count is stored back before any completion test, so the next call appends
            // after it.
            if (scaleConnect.GetKind() == 1)
            {//네트워크
                ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = btCurCount;
            }
            else if (scaleConnect.GetKind() == 2)
            {// 시리얼 포트
                ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = btCurCount;
            }

            // 업로드시는 기대값을 넘어간 불필요한 패킷은 받지 않는다.
            if ((nWorkType == 2000) || (nWorkType == 2001) || (nWorkType == 2002))
            {
                // An upload reply must start with 'W' or 'R'. Anything else clears the buffer and
                // both counters and returns 0.
                if ((arrBuffer[0] != 'W') && (arrBuffer[0] != 'R'))
                {
                    Array.Clear(arrBuffer, 0, arrBuffer.Length);

                    ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
                    ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;

                    return 0;
                }

                string strLog = string.Format("expectsize:{0}  cursize:{1}", btExpectCount, btCurCount);

                if (arrBuffer[0] == 'W')
                {
                    // The expected size is computed once, when at least 16 bytes are present. Four
                    // characters at offset 11 are read as hex and 17 is added, so "0020" gives 32
                    // + 17 = 49.
                    if ((btExpectCount == 0) && (btCurCount >= 16))
                    {
                        byte[] btLength = new byte[4];
                        Buffer.BlockCopy(arrBuffer, 11, btLength, 0, 4);
                        btExpectCount = Convert.ToInt32(Language.GetStringOfBuffer(btLength), 16);
                        btExpectCount += 17;

                        if (scaleConnect.GetKind() == 1)
                        {//네트워크
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = btExpectCount;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {// 시리얼 포트
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = btExpectCount;
                        }
                    }
                }
                else if (arrBuffer[0] == 'R')
                {
                    // An 'R' reply is taken as complete at 8 bytes. This value is local and is not
                    // stored in m_nRecvExpectSize.
                    btExpectCount = 8;
                }

                // A reply is complete once the bytes held reach a nonzero expected size. Until the
                // 'W' length is known, the expected size is 0 and the result stays 8.
                if ((btCurCount >= btExpectCount) && btExpectCount > 0)
                {
                    nResult = 1;
                }

                if ((btCurCount >= btExpectCount) && (btExpectCount > 0))
                {
                    nResult = 1;
                }
            }
            else
            {
                string strLog = string.Format("check count:{0}", btCurCount);

                if (btCurCount > 0)
                {
                    // For other work types the reply must start with '^', 'C' or 'R'. Otherwise
                    // the buffer and both counters are reset and 0 is returned.
                    if ((arrBuffer[0] != '^') && (arrBuffer[0] != 'C') && (arrBuffer[0] != 'R'))
                    {
                        if (scaleConnect.GetKind() == 1)
                        {//네트워크
                            Array.Clear(arrBuffer, 0, arrBuffer.Length);

                            ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        else if (scaleConnect.GetKind() == 2)
                        {// 시리얼 포트
                            Array.Clear(arrBuffer, 0, arrBuffer.Length);

                            ((GaltaViaDevice)scaleConnect).m_nRecvCurSize = 0;
                            ((GaltaViaDevice)scaleConnect).m_nRecvExpectSize = 0;
                        }
                        return 0;
                    }


                    // Completion here means a colon followed by a run of ASCII letters or digits
                    // and then any other byte. For example, after ':' the bytes
                    // 'O','0','0','0','1' are skipped and a following line feed returns 1.
                    for (i = 0; i < btCurCount; i++)
                    {
                        if (arrBuffer[i] == ':')
                        {
                            i++;

                            for (; i < btCurCount; i++)
                            {
                                if ((arrBuffer[i] >= 'A') && (arrBuffer[i] <= 'Z'))
                                {
                                    continue;
                                }
                                else if ((arrBuffer[i] >= 'a') && (arrBuffer[i] <= 'z'))
                                {
                                    continue;
                                }
                                else if ((arrBuffer[i] >= '0') && (arrBuffer[i] <= '9'))
                                {
                                    continue;
                                }

                                nResult = 1;

                                return nResult;
                            }
                        }
                    }
                }
            }

            // Reached with 8 when no completion rule matched, so the caller waits for more
            // fragments.
            return nResult;
        }
    }
}
