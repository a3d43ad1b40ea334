/*
 * Builds the command packets for downloading, uploading and deleting tax records on a scale, and
 * decodes the scale's replies. MakePacket and RecvPacket read the current work type from the
 * connection, which is either an Ethernet client or a serial port, and dispatch to a matching
 * Make4… or Interprete4… method. Each outgoing frame is a two-letter command, a zero record
 * number, a comma, a length field, a colon, the data, a closing colon, a BCC byte and CR. Replies
 * can arrive in pieces. CheckRecvPacket gathers them in the connection's own receive buffer and
 * size counters until the expected length is reached, and only then do the interpreters read that
 * shared buffer.
 */
namespace Cl5kJr
{
   using System;
   using System.Text;

   using Zaldetor;
   using GaltaVia.Data;
   using GaltaVia.Data.Structure;
   using Zaldetor.Serial;
   using Ethernet = Zaldetor.Ethernet;

   //-------------------------------------------------------------------------

   class Tax
   {
      private int UserLevel;
      
      /// <summary>
      /// BitConverter.GetBytes(char) returns two little-endian UTF-16 bytes, so copying
      /// m_nSizeOfByte of them writes only the low byte: the ASCII code of command letters and
      /// separators.
      /// </summary>
      private const int m_nSizeOfByte = 1;
      private const int m_nSizeOfUInt16 = 2;
      private const int m_nSizeOfUInt32 = 4;

      // 업로드 계열 작업 종류
      private const int m_nWorkTypeUploadFirst = 2000;
      /// <summary>
      /// CheckRecvPacket treats this value, the one above and TAX_CMD.UPLOAD_ALL alike, so replies
      /// to any of them must start with 'W' or 'N'.
      /// </summary>
      private const int m_nWorkTypeUploadSecond = 2001;

      // 응답 형식을 알 수 없을 때의 상태
      private const int m_nUnknownErrorState = -84;

      //-------------------------------------------------------------------------

      /// <summary>
      /// 생성자
      /// </summary>
      public Tax(int nUserLevel)
      {
         UserLevel = nUserLevel;
      }
      /// <summary>
      /// Returns null when the work type matches no case, and leaves nResult as the caller set it.
      /// Otherwise the chosen builder sets nResult to 1 on success or WRONG_PARAM.
      /// </summary>
      public byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
      {
         byte[] btPacket = null;
         int nWorkType = 0;

         // The work type lives on the concrete connection class. A connection of any other kind
         // leaves it at 0.
         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
            nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
            nWorkType = ((Port)scaleConnect).WorkType;

         switch (nWorkType)
         {
            case (int)TAX_CMD.DOWLOAD_NO_TAX:
               btPacket = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
               break;
            case (int)TAX_CMD.UPLOAD_ALL:
               // Must run before Make4Upload so that the request carries the next record number of
               // the multi-send run.
               SetNextUploadNo(scaleConnect, ref sendData);
               btPacket = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
               break;
            case (int)TAX_CMD.DELETE_ONE_TAX:
               btPacket = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
               break;
            default:
               break;
         }
         return btPacket;
      }
      /// <summary>
      /// Each interpreter reads the connection's accumulated receive buffer, not btRecvBuffer
      /// alone. It reports progress through nResult: 1 means a complete reply was handled, and
      /// anything else means it is still incomplete or was rejected.
      /// </summary>
      public IData RecvPacket(int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
      {
         IData ReceiveData = null;
         int nWorkType = 0;

         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
            nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
            nWorkType = ((Port)scaleConnect).WorkType;

         switch (nWorkType)
         {
            case (int)TAX_CMD.DOWLOAD_NO_TAX:
               ReceiveData = Interprete4Dowlnoad(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
               break;
            case (int)TAX_CMD.UPLOAD_ALL:
               ReceiveData = Interprete4Upload(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
               // Applied even when the interpreter returned early, so a state the caller passed in
               // as FINISH still becomes IDLESTATUS_BYTE.
               nCommState = ChangeStateForUploadAll(nCommState);
               break;
            case (int)TAX_CMD.DELETE_ONE_TAX:
               ReceiveData = Interprete4DeleteOne(nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState);
               break;
            default:
               break;
         }
         return ReceiveData;
      }
      /// <summary>
      /// Record numbers count from 1. With CountOnMultiSend at 0 the request asks for record 1, and
      /// at 4 it asks for record 5. The value is cast to ushort, so it wraps past 65535.
      /// </summary>
      private void SetNextUploadNo(IConnect scaleConnect, ref IData sendData)
      {
         int nMultiSendCount = 0;

         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
            nMultiSendCount = ((Ethernet.Client)scaleConnect).CountOnMultiSend;
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
            nMultiSendCount = ((Port)scaleConnect).CountOnMultiSend;

         ((GaltaVia.Data.Structure.Tax)sendData).nNo = (ushort)(nMultiSendCount + 1);
      }
      /// <summary>
      /// Gives the state after an upload reply. A scale reporting no internal tax ends the run as
      /// FINISH. A normal record's FINISH becomes IDLESTATUS_BYTE. Any other state, such as
      /// TAX_FILLDONE or BCC_ERROR, passes through unchanged.
      /// </summary>
      private int ChangeStateForUploadAll(int nCommState)
      {
         int nResultState = nCommState;
         switch (nCommState)
         {
            case (int)COMM_STATE.INTERNAL_TAX_NONE:   // INTERNAL_TAX_NONE 이면 FINISH
               nResultState = (int)COMM_STATE.FINISH;
               break;
            case (int)COMM_STATE.FINISH:              // FINISH 이면 신호 IDLESTATUS_BYTE
               nResultState = (int)COMM_STATE.IDLESTATUS_BYTE;
               break;
         }
         return nResultState;
      }
      /// <summary>
      /// Builds a 23-byte 'Wt' frame. It holds 10 header bytes, then 10 data bytes: a 4-byte
      /// number, a 2-byte type and a 4-byte value. These are followed by ':' at 20, BCC at 21 and
      /// CR at 22, with multi-byte fields written little-endian.
      /// </summary>
      public byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
      {
         byte[] btPacket = null;
         byte[] btSendBuffer = new byte[(int)Size.PACKET_MAX];
         uint nNo = 0;
         int nSize = 0;
         int nIndex = 0;

         //세금 정보 구조체 변환
         GaltaVia.Data.Structure.Tax taxData = (GaltaVia.Data.Structure.Tax)sendData;

         //번호 
         nNo = taxData.nNo;

         // '0'이면 에러
         if (taxData.nNo < 1)
         {
            // Number 0 is rejected before anything is written, and no packet is returned.
            nResult = (int)ACK_NACK.WRONG_PARAM;
            return btPacket;
         }

         // 'W' 
         System.Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         // 't'
         System.Buffer.BlockCopy(BitConverter.GetBytes('t'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         // Record No (0)
         int Number = 0;
         // The header record number is always 0. The tax number travels in the data part instead.
         nSize = m_nSizeOfUInt32;
         System.Buffer.BlockCopy(BitConverter.GetBytes((UInt32)Number), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;

         // ','
         System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         // Data Length (10)
         int Length = (int)(Size.TAX_DATA + Size.DATA_LENGTH);
         // Only the low two bytes of the sum are sent.
         nSize = m_nSizeOfUInt16;
         System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)Length), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;
         // ':' 
         System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         //번호(Upload Order)
         nSize = m_nSizeOfUInt32;
         // The tax number is widened to 4 bytes here, occupying offsets 10 to 13.
         System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;

         //세금타입(세금종류)
         UInt16 nType = taxData.nType;
         nSize = m_nSizeOfUInt16;
         System.Buffer.BlockCopy(BitConverter.GetBytes(nType), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;

         //세금(세율)
         UInt32 nValue = taxData.nValue;
         nSize = m_nSizeOfUInt32;
         System.Buffer.BlockCopy(BitConverter.GetBytes(nValue), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;

         // ':'
         System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         // Checksum
         nSize = nIndex;
         // nIndex is 21 here, so the BCC is taken from offset 2 with 21 as the third argument and
         // stored at offset 21.
         btSendBuffer[nIndex] = CHECKSUM.GetBccSum(btSendBuffer, 2, nSize);      // 문자 'W' 't' 다음부터 & 문자 ':' 으로 끝난 이전까지 TOTAL!!
         nIndex += m_nSizeOfByte;

         // <CR>
         btSendBuffer[nIndex] = 0x0d;
         // CR closes the frame.
         nIndex += m_nSizeOfByte;

         if (btPacket == null)
            btPacket = new byte[nIndex];
         // Trims the PACKET_MAX work buffer to the bytes actually written.
         System.Buffer.BlockCopy(btSendBuffer, 0, btPacket, 0, nIndex);

         nResult = 1;
         return btPacket;
      }
      /// <summary>
      /// Builds a 17-byte 'RO' read request for the tax number already set on sendData. It skips
      /// the zero check the other builders make, because SetNextUploadNo always yields at least 1
      /// in the MakePacket path, barring wraparound.
      /// </summary>
      public byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
      {
         byte[] btPacket = null;
         byte[] btSendBuffer = new byte[(int)Size.PACKET_MAX];
         int nSize = 0;
         int nIndex = 0;

         //세금 정보 구조체 변환
         GaltaVia.Data.Structure.Tax taxData = (GaltaVia.Data.Structure.Tax)sendData;

         // 'R' 
         System.Buffer.BlockCopy(BitConverter.GetBytes('R'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         // 'O'
         System.Buffer.BlockCopy(BitConverter.GetBytes('O'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         // Record No (0)
         int Number = 0;
         nSize = m_nSizeOfUInt32;
         System.Buffer.BlockCopy(BitConverter.GetBytes((UInt32)Number), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;

         // ','
         System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         // Data Length (04)
         int Length = (int)Size.DATA_LENGTH;
         nSize = m_nSizeOfUInt16;
         System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)Length), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;

         // ':' 
         System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;

         //세금번호
         uint nNo = taxData.nNo;
         nSize = m_nSizeOfUInt32;
         // The requested number occupies offsets 10 to 13, so the closing ':' lands at 14.
         System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btSendBuffer, nIndex, nSize);
         nIndex += nSize;

         // ':'
         System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
         nIndex += m_nSizeOfByte;
         // nSize is 15 here, so the BCC call gets offset 2 and 13 as its third argument, and the
         // BCC lands at 15 with CR at 16.
         nSize = nIndex;

         // Checksum
         btSendBuffer[nIndex] = CHECKSUM.GetBccSum(btSendBuffer, 2, nSize - 2);      // 문자 'O' 다음부터 ':' 으로 끝난 이전까지 TOTAL!!
         nIndex += m_nSizeOfByte;

         // <CR>
         btSendBuffer[nIndex] = 0x0d;
         nIndex += m_nSizeOfByte;

         if (btPacket == null)
            btPacket = new byte[nIndex];
         System.Buffer.BlockCopy(btSendBuffer, 0, btPacket, 0, nIndex);

         if (btPacket.Length != 0)
            nResult = 1;
         else 
            nResult = 0;
         return btPacket;
      }
      /// <summary>
      /// Builds a 17-byte 'WO' frame for deleting one tax record. It has the same layout as the
      /// upload request but a different command. Number 0 is rejected with WRONG_PARAM and a null
      /// packet.
      /// </summary>
      public byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
      {
         byte[] btPacket = null;
         byte[] btSendBuffer = new byte[(int)Size.PACKET_MAX];
         int nSize = 0;
         int nIndex = 0;

         //세금 정보 구조체 변환
         GaltaVia.Data.Structure.Tax taxData = (GaltaVia.Data.Structure.Tax)sendData;

         // '0'이면 에러
         if (taxData.nNo < 1)
         {
            nResult = (int)ACK_NACK.WRONG_PARAM;
            return btPacket;
         }
         else
         {
            //세금번호
            uint nNo = taxData.nNo;

            // 'W' 
            System.Buffer.BlockCopy(BitConverter.GetBytes('W'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
            nIndex += m_nSizeOfByte;

            // 'O'
            System.Buffer.BlockCopy(BitConverter.GetBytes('O'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
            nIndex += m_nSizeOfByte;

            // Record No (0)
            int Number = 0;
            nSize = m_nSizeOfUInt32;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt32)Number), 0, btSendBuffer, nIndex, nSize);
            nIndex += nSize;

            // ','
            System.Buffer.BlockCopy(BitConverter.GetBytes(','), 0, btSendBuffer, nIndex, m_nSizeOfByte);
            nIndex += m_nSizeOfByte;

            // Data Length (04)
            int Length = (int)Size.DATA_LENGTH;
            nSize = m_nSizeOfUInt16;
            System.Buffer.BlockCopy(BitConverter.GetBytes((UInt16)Length), 0, btSendBuffer, nIndex, nSize);
            nIndex += nSize;

            // ':' 
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
            nIndex += m_nSizeOfByte;

            //세금번호
            nSize = m_nSizeOfUInt32;
            // The number to delete goes in offsets 10 to 13.
            System.Buffer.BlockCopy(BitConverter.GetBytes(nNo), 0, btSendBuffer, nIndex, nSize);
            nIndex += nSize;

            // ':'
            System.Buffer.BlockCopy(BitConverter.GetBytes(':'), 0, btSendBuffer, nIndex, m_nSizeOfByte);
            nIndex += m_nSizeOfByte;

            // Checksum
            nSize = nIndex;
            // nSize is 15 here, and the whole 15 is passed as the third argument, unlike the nSize
            // - 2 in Make4Upload.
            btSendBuffer[nIndex] = CHECKSUM.GetBccSum(btSendBuffer, 2, nSize);      // 문자 'W' 'O' 다음부터 문자 ':' 으로 끝난 이전까지 TOTAL!!
            nIndex += m_nSizeOfByte;

            // <CR>
            btSendBuffer[nIndex] = 0x0d;
            nIndex += m_nSizeOfByte;
         }

         if (btPacket == null)
            btPacket = new byte[nIndex];
         System.Buffer.BlockCopy(btSendBuffer, 0, btPacket, 0, nIndex);

         nResult = 1;
         return btPacket;
      }
      /// <summary>
      /// Reads the reply to a download. A 'Gt' frame with a matching BCC sets nNo to 1 as the
      /// success marker. Every other outcome leaves nNo at 0 and reports the reason through
      /// nCommState.
      /// </summary>
      public IData Interprete4Dowlnoad(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
      {
         GaltaVia.Data.Structure.Tax Data = new GaltaVia.Data.Structure.Tax();

         //체크섬 암호 
         byte byBcc;
         byte[] btBuffer = null;

         int nSize = 0;

         // An empty read is treated as a timeout, and nResult is left untouched.
         if (btNowBuffer == null || nNowSize == 0)
         {
            nCommState = (int)COMM_STATE.RESPONSE_TIMEOUT;
            Data.nNo = 0;
            return Data;
         }

         // Appends this fragment to the connection's buffer. Any result other than 1 means the
         // reply is not complete yet, or was discarded, so there is nothing to interpret.
         nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
         if (nResult != 1)
         {
            return Data;
         }

         // Reads back the reassembled reply, which may span several calls, and its total size.
         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
         {
            nSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
            btBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
         }
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
         {
            nSize = ((Port)scaleConnect).m_nRecvCurSize;
            btBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
         }
         // The received BCC sits second to last, before CR. For a 23-byte reply the sum starts at
         // offset 2 with 19 as the third argument, and is compared with byte 21.
         if (btBuffer[0] == 'G' && btBuffer[1] == 't')
         {
            //체크섬값구하자
            byBcc = CHECKSUM.GetBccSum(btBuffer, 2, nSize - 4);//BCC
            if (btBuffer[nSize - 2] == byBcc)
            {
               nCommState = (int)COMM_STATE.FINISH;
               Data.nNo = 1;
            }
            else
            {
               nCommState = (int)COMM_STATE.BCC_ERROR;
               Data.nNo = 0;
               // nResult is 1 so the caller treats the exchange as finished, with BCC_ERROR as its
               // outcome.
               nResult = 1;
            }
         }
         else
         {
            int nErrorCode;
            // A reply whose length field at offset 7 equals 5 carries its code in byte 14, the
            // last of its five data bytes at offsets 10 to 14. Any other shape yields -84.
            if (BitConverter.ToUInt16(btBuffer, 7) == 0x05)
               nErrorCode = btBuffer[14];
            else
               nErrorCode = m_nUnknownErrorState;

            // 0x99 and 0x95 map to named states. The marker code maps to ERROR_SCALE_ONLY. Any
            // other byte, or -84, is passed through as the state itself.
            switch (nErrorCode)
            {
               // 증세 중 오류             
               case 0x99:
                  nCommState = (int)COMM_STATE.TAX_DOWNLOADING;
                  break;
               // 증세 완료후 
               case 0x95:
                  nCommState = (int)COMM_STATE.TAX_FILLDONE;
                  break;
               default:
                  if (nErrorCode == (int)Zaldetor.ERROR_NODE.UNKNOWN_ERROR_WITH_CODE)	//= 0xFE		//Error(해당파일)
                     nCommState = (int)COMM_STATE.ERROR_SCALE_ONLY;
                  else
                     nCommState = nErrorCode;
                  break;
            }
            Data.nNo = 0;
            nResult = 1;
         }
         return Data;
      }
      /// <summary>
      /// Reads one record returned for an 'RO' request. The number, type and value are written into
      /// the first backed-up send item, which is a class object because MakePacket assigns its
      /// field through a cast, and that same object is returned. The method returns null if the
      /// reply is not yet complete.
      /// </summary>
      public IData Interprete4Upload(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
      {
         IData backupData = null;
         GaltaVia.Data.Structure.Tax rreceiveData = null;
         byte byBcc;
         uint uiData = 0;
         ushort usData = 0;

         nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
         if (nResult != 1)
            return rreceiveData;

         byte[] btBuffer = null;
         int nSize = 0;

         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
         {
            nSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
            btBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
            // Only the first backed-up item is used, so the reply is matched to the first queued
            // request.
            backupData = ((Ethernet.Client)scaleConnect).BackupSendData.arrData[0];
         }
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
         {
            nSize = ((Port)scaleConnect).m_nRecvCurSize;
            btBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
            backupData = ((Port)scaleConnect).BackupSendData.arrData[0];
         }

         rreceiveData = (GaltaVia.Data.Structure.Tax)backupData;

         int nIndex = 0;
         // A reply starting with 'W' carries data, and any other accepted first byte is an error
         // reply. CheckRecvPacket has already rejected first bytes other than 'W' or 'N' for
         // upload work types.
         if (btBuffer[0] == 'W')
         {
            // The record number is at offset 10, the same place the request put it. usData is read
            // from the length field but not used in this branch.
            uiData = BitConverter.ToUInt32(btBuffer, 10);
            usData = BitConverter.ToUInt16(btBuffer, 7);

            //CHECKSUM
            //체크섬값구하자
            byBcc = CHECKSUM.GetBccSum(btBuffer, 2, nSize - 4);//BCC
            // BCC is checked the same way as in the download reply: from offset 2 with nSize - 4,
            // against the byte before CR.
            if (btBuffer[nSize - 2] == byBcc)
            {
               nCommState = (int)COMM_STATE.FINISH;
               if (btBuffer[1] == 't')
               {
                  // Convert.ToUInt16 throws OverflowException for values above 65535.
                  rreceiveData.nNo = Convert.ToUInt16(uiData);
                  nIndex = 14;
                  // Type and value follow the number at offsets 14 and 16, matching the download
                  // layout.
                  rreceiveData.nType = BitConverter.ToUInt16(btBuffer, nIndex);
                  nIndex += m_nSizeOfUInt16;
                  rreceiveData.nValue = BitConverter.ToUInt32(btBuffer, nIndex);
                  nIndex += m_nSizeOfUInt32;

                  //져울이 Internal 의 세금이 없는 상황을 알려주니까 
                  if (rreceiveData.nNo == 0)
                     nCommState = (int)COMM_STATE.INTERNAL_TAX_NONE; //컴으로 프로토콜 만들고 
                  else
                  if (rreceiveData.nNo == ushort.MaxValue)
                     nCommState = (int)COMM_STATE.TAX_FILLDONE;
               }

               //져울은 NAK을 하지않는다
               if (nCommState != (int)COMM_STATE.INTERNAL_TAX_NONE && nCommState != (int)COMM_STATE.TAX_FILLDONE)
                  nCommState = (int)COMM_STATE.FINISH;
            }
            else
            {
               // The record fields keep the request's values, and nResult 1 ends the exchange with
               // BCC_ERROR.
               nCommState = (int)COMM_STATE.BCC_ERROR;
               nResult = 1;
            }
         }
         else
         {
            usData = BitConverter.ToUInt16(btBuffer, 7);
            // Unlike the download and delete replies, the code byte is negated here. A code of
            // 0x99 gives state -153. A reply of any other shape gives -84.
            if (usData == 0x05)
               nCommState = -btBuffer[14];
            else
               nCommState = m_nUnknownErrorState;

            // nNo 0 on the returned object signals that no record was read.
            rreceiveData.nNo = 0;
            nResult = 1;
         }

         return rreceiveData;
      }
      /// <summary>
      /// Has the same reply handling as Interprete4Dowlnoad. A 'Gt' frame with a matching BCC sets
      /// nNo to 1, and error replies map 0x99, 0x95 and the marker code to states.
      /// </summary>
      public IData Interprete4DeleteOne(int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
      {
         GaltaVia.Data.Structure.Tax Data = new GaltaVia.Data.Structure.Tax();

         //체크섬 암호 
         byte byBcc;
         byte[] btBuffer = null;

         int nSize = 0;

         if (btNowBuffer == null || nNowSize == 0)
         {
            nCommState = (int)COMM_STATE.RESPONSE_TIMEOUT;
            Data.nNo = 0;
            return Data;
         }

         nResult = CheckRecvPacket(btNowBuffer, nNowSize, ref scaleConnect);
         if (nResult != 1)
         {
            return Data;
         }

         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
         {
            nSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
            btBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
         }
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
         {
            nSize = ((Port)scaleConnect).m_nRecvCurSize;
            btBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
         }
         // For a 23-byte reply the sum covers offset 2 with 19 as the third argument, and is
         // compared with byte 21, just before CR.
         if (btBuffer[0] == 'G' && btBuffer[1] == 't')
         {
            //체크섬값구하자
            byBcc = CHECKSUM.GetBccSum(btBuffer, 2, nSize - 4);//BCC
            if (btBuffer[nSize - 2] == byBcc)
            {
               nCommState = (int)COMM_STATE.FINISH;
               Data.nNo = 1;
            }
            else
            {
               nCommState = (int)COMM_STATE.BCC_ERROR;
               Data.nNo = 0;
               nResult = 1;
            }
         }
         else
         {
            int nErrorCode;
            // A length field of 5 at offset 7 means byte 14 holds the scale's code. Otherwise -84
            // is used.
            if (BitConverter.ToUInt16(btBuffer, 7) == 0x05)
               nErrorCode = btBuffer[14];
            else
               nErrorCode = m_nUnknownErrorState;

            // Codes other than the three named cases become the state unchanged, including -84.
            switch (nErrorCode)
            {
               // 증세 중 오류             
               case 0x99:
                  nCommState = (int)COMM_STATE.TAX_DOWNLOADING;
                  break;
               // 증세 완료후 
               case 0x95:
                  nCommState = (int)COMM_STATE.TAX_FILLDONE;
                  break;
               default:
                  if (nErrorCode == (int)Zaldetor.ERROR_NODE.UNKNOWN_ERROR_WITH_CODE)	//= 0xFE		//Error(해당파일)
                     nCommState = (int)COMM_STATE.ERROR_SCALE_ONLY;
                  else
                     nCommState = nErrorCode;
                  break;
            }
            Data.nNo = 0;
            nResult = 1;
         }
         return Data;
      }

      /// <summary>
      /// Reassembles one reply across calls in the connection's receive buffer. It returns 1 only
      /// once the stored byte count reaches the expected size. It returns 0 after discarding a
      /// frame with a wrong first byte. Otherwise it returns STX_ERROR, meaning either an error or
      /// not complete yet. The expected size is set once, from the first 11 bytes, and these
      /// counters are not cleared after a complete reply.
      /// </summary>
      private int CheckRecvPacket(byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect)
      {
         int nResult = (int)ACK_NACK.STX_ERROR;
         int nRecvCurSize = 0;
         int nRecvExpectSize = 0;
         int nWorkType = 0;
         byte[] arrRecvBuffer = null;
         int nDLEOffset = 0;

         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
         {
            nRecvCurSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
            nRecvExpectSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
            nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
            arrRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;

         }
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
         {
            nRecvCurSize = ((Port)scaleConnect).m_nRecvCurSize;
            nRecvExpectSize = ((Port)scaleConnect).m_nRecvExpectSize;
            nWorkType = ((Port)scaleConnect).WorkType;
            arrRecvBuffer = ((Port)scaleConnect).m_arrRecvBuffer;
         }

         // A fragment that cannot fit resets the reassembly and is dropped. For example, with a
         // 1024-byte buffer already holding 1000 bytes, a 30-byte fragment exceeds the 24 bytes
         // left.
         if (nRecvSize > 0 &&
             (btRecvBuffer == null || arrRecvBuffer == null ||
              nRecvSize > btRecvBuffer.Length ||
              nRecvSize > arrRecvBuffer.Length - Math.Max(nRecvCurSize, 0)))
         {
            if (arrRecvBuffer != null)
               Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
            if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
            {
               ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
               ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
            }
            else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
            {
               ((Port)scaleConnect).m_nRecvCurSize = 0;
               ((Port)scaleConnect).m_nRecvExpectSize = 0;
            }
            return (int)ACK_NACK.STX_ERROR;
         }

         // A partial reply is already stored, so this fragment is appended after it.
         if ((nRecvCurSize > 0) && (nRecvSize > 0))
         {
            Array.Copy(btRecvBuffer, 0, arrRecvBuffer, nRecvCurSize, nRecvSize);  //DLE뺀 자료 형태라서 이미 9개 필터링됨
            nRecvCurSize += nRecvSize;
         }
         else if (nRecvSize > 0)
         {
            // Nothing is stored yet, so this fragment starts a new reply in a cleared buffer.
            Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
            Array.Copy(btRecvBuffer, 0, arrRecvBuffer, 0, nRecvSize);
            nRecvCurSize = nRecvSize;
         }
         else
            return (int)ACK_NACK.STX_ERROR;

         // The count is stored on the connection before the header check, so a later call resumes
         // from it.
         if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
            ((Ethernet.Client)scaleConnect).m_nRecvCurSize = nRecvCurSize;
         else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
            ((Port)scaleConnect).m_nRecvCurSize = nRecvCurSize;

         // The expected size is worked out only once, after more than 10 bytes have arrived, so
         // the whole 10-byte header is present.
         if (nRecvExpectSize == 0 && nRecvCurSize > 10)
         {
            if (nWorkType == m_nWorkTypeUploadFirst ||
                nWorkType == m_nWorkTypeUploadSecond ||
                nWorkType == (int)TAX_CMD.UPLOAD_ALL)
            {
               // Upload replies must start with 'W' or 'N'. Any other first byte clears the buffer
               // and counters, and the next fragment starts afresh.
               if (arrRecvBuffer[0] != 'W' && arrRecvBuffer[0] != 'N')
               {
                  if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
                  {
                     Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                     ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                     ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                  }
                  else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
                  {
                     Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                     ((Port)scaleConnect).m_nRecvCurSize = 0;
                     ((Port)scaleConnect).m_nRecvExpectSize = 0;
                  }
                  return 0;
               }
            }
            else
            {
               // Replies to other work types must start with 'G' or 'N', and are discarded the
               // same way.
               if (arrRecvBuffer[0] != 'G' && arrRecvBuffer[0] != 'N')
               {
                  if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
                  {
                     Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                     ((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
                     ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
                  }
                  else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
                  {
                     Array.Clear(arrRecvBuffer, 0, arrRecvBuffer.Length);
                     ((Port)scaleConnect).m_nRecvCurSize = 0;
                     ((Port)scaleConnect).m_nRecvExpectSize = 0;
                  }
                  return 0;
               }
            }

            // Covers the 3 trailing bytes after the data: ':', BCC and CR.
            nDLEOffset = 3;

            /// 기대 수신할 크기 구함
            ushort usDLEOffset = 0;

            // Only byte 7, the low byte of the little-endian length field, is read.
            usDLEOffset = Convert.ToUInt16(arrRecvBuffer[7]);
            if (nWorkType == m_nWorkTypeUploadFirst ||
                nWorkType == m_nWorkTypeUploadSecond ||
                nWorkType == (int)TAX_CMD.UPLOAD_ALL)
            {
               // For a 'Wt' upload reply, the expected size is the header, the data length and
               // the trailing ':', BCC and CR.
               if (arrRecvBuffer[0] == 'W' && arrRecvBuffer[1] == 't')
               {
                  if(usDLEOffset > 10)
                  nRecvExpectSize = (Convert.ToUInt16(usDLEOffset + 10 + nDLEOffset));
                  else
                  nRecvExpectSize = (Convert.ToUInt16(usDLEOffset + 10 + nDLEOffset));
               }
               else
                  nRecvExpectSize = (Convert.ToUInt16(usDLEOffset + 10 + nDLEOffset));
            }
            else
               nRecvExpectSize = (Convert.ToUInt16(usDLEOffset + 10 + nDLEOffset));
            
            // Saved so later fragments compare against it. In the Wt case, data length 10 gives 10
            // + 10 + 3 = 23 bytes. An error reply with length 5 gives 18.
            if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.ETHERNET)
               ((Ethernet.Client)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
            else if (scaleConnect.GetKind() == (int)ScaleDevice.CONNECT.COMM)
               ((Port)scaleConnect).m_nRecvExpectSize = nRecvExpectSize;
         }

         // A zero expected size means the header has not arrived yet, so the result stays
         // STX_ERROR even though bytes were stored.
         if (nRecvCurSize >= nRecvExpectSize && nRecvExpectSize > 0)
            nResult = 1;
         return nResult;
      }
   }
}
