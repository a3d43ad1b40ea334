/*
 * Builds and parses the byte packets for a scale's origin-name table, for downloading one entry,
 * uploading all entries one at a time, and deleting one entry. MakePacket and RecvPacket read the
 * connection's WorkType, on either an Ethernet client or a serial port, and dispatch to a matching
 * Make4… or Interprete4… method. Incoming fragments are gathered by CheckRecvPacket into the
 * connection's own receive buffer, and it sets the expected total size from the header. Only after
 * that do the interpreters read the gathered bytes. The interpreters report their outcome mainly
 * through nCommState, and they force nResult to OK once a whole packet has been seen.
 */
using System;
using System.Text;
using Zaldetor;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Ethernet = Zaldetor.Ethernet;
using Serial = Zaldetor.Serial;

namespace Cl5kJr
{
	/// <summary>
	/// Holds no per-packet state of its own: every buffer, size and work type is read from or
	/// written back to the IConnect object passed in, so one instance can serve any connection.
	/// </summary>
	internal class Origin
	{
		#region Member Variables
		int UserLevel;

		// Size of Packet
		const int m_nSizeOfByte = 1;
		// Size of Unsigned Short
		const int m_nSizeOfUInt16 = 2;
		// Size of Unsigned Long
		const int m_nSizeOfUInt32 = 4;
		#endregion

		//------------------------------------------------------------------------------


		#region Member Functions

		#region Public, Member Functions
		public Origin( int nUserLevel )
		{
			// Set user Level
			UserLevel = nUserLevel;
		}
		/// <summary>
		/// Returns null and leaves nResult unchanged when the work type is none of the three
		/// handled cases, or when the connection is neither Ethernet nor serial (nWorkType stays
		/// 0).
		/// </summary>
		public byte[] MakePacket (int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
		{
			byte[] btSendBuffer = null;
			
			int nWorkType = 0;

			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
			}
			else if(  scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial  )
			{
				nWorkType = ((Serial.Port)scaleConnect).WorkType;
			}


			switch( nWorkType )
			{
				case (int)EControlTypeCl5kJr.eDownload:			// Download name table
					btSendBuffer = Make4Download( nLanguage, scaleConnect, sendData, ref nResult );
					break;
				case (int)EControlTypeCl5kJr.eUploadAll:		// upload all of name table
					 // Must run before Make4Upload, because Make4Upload sends whatever number
					 // SetNextUploadNo has just written into sendData.
					 SetNextUploadNo( scaleConnect, ref sendData );
					btSendBuffer = Make4Upload( nLanguage, scaleConnect, sendData, ref nResult );
					break;
				case (int)EControlTypeCl5kJr.eDeleteOne:
					btSendBuffer = Make4DeleteOne( nLanguage, scaleConnect, sendData, ref nResult );
					break;
			
			}

			return btSendBuffer;
		}

		/// <summary>
		/// The returned IData comes from the interpreter; for upload-all it is the backed-up send
		/// item itself, updated in place.
		/// </summary>
		public IData RecvPacket (int nLanguage, byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			IData  recvData = null;

			int nWorkType = 0;
			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
			}
			else if(  scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial  )
			{
				nWorkType = ((Serial.Port)scaleConnect).WorkType;
			}


			switch( nWorkType )
			{
				case (int)EControlTypeCl5kJr.eDownload:			// Download name table
					recvData = Interprete4Dowlnoad( nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState );
					break;
				case (int)EControlTypeCl5kJr.eUploadAll:		// upload all of name table
					 recvData = Interprete4Upload( nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState );
					// Upload-all rewrites the interpreter's state so that a zero-numbered reply
					// (-99) counts as ACK and a real ACK becomes -101; see
					// ChangeStateForUploadAll.
					nCommState = ChangeStateForUploadAll( nCommState );
					break;
				case (int)EControlTypeCl5kJr.eDeleteOne:
					recvData = Interprete4DeleteOne( nLanguage, btRecvBuffer, nRecvSize, ref scaleConnect, ref nResult, ref nCommState );
					break;
			}
			
			return recvData;
		}
		#endregion

		#region Private, Member Functions
		/// <summary>
		/// Writes the connection's CountOnMultiSend plus one into the item's nNo, mutating the
		/// caller's object; e.g. a count of 4 requests entry 5. The ushort cast wraps, so a count
		/// of 65535 gives 0.
		/// </summary>
		private void SetNextUploadNo( IConnect scaleConnect, ref IData sendData )
		{
			int nNextUploadNo = 0;


			// View current data count.
			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				nNextUploadNo = ((Ethernet.Client)scaleConnect).CountOnMultiSend;
			}
			else if(scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
			{
				nNextUploadNo = ((Serial.Port)scaleConnect).CountOnMultiSend;
			}

			// Current data count plus one become Next Upload No.
			((GaltaVia.Data.Structure.Origin)sendData).nNo = (ushort)( nNextUploadNo + 1 );
			return;
		}

		/// <summary>
		/// Only two values are remapped; every other state passes through unchanged. -99 is the
		/// value Interprete4Upload sets when the scale answers with number 0.
		/// </summary>
		private int ChangeStateForUploadAll( int nCommState )
		{
			int nChangedState = nCommState;
			if( nCommState == -99 )
			{
				nChangedState = (int)ZaldetorCommResult.ACK;
			}
			else if( nCommState == (int)ZaldetorCommResult.ACK )
			{
				nChangedState = -101;
			}

			return nChangedState;
		}

		/// <summary>
		/// Layout built below: 'W','O' at 0–1, a 4-byte zero ID at 2–5, ',' at 6, a 2-byte length
		/// at 7–8, ':' at 9, the 4-byte number at 10–13, the name field from 14, then ':', a
		/// checksum byte and CR. Multi-byte fields use BitConverter, so they follow host byte
		/// order.
		/// </summary>
		public byte[] Make4Download( int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult )
		{
			byte[] btSendBuffer = null;
			byte[] btTemp = null;
			byte[] btSource = new byte[ (int)ZaldetorBufferSize.BUFFER_SIZE_4096 ];

			uint nNo = 0;

			int nSizeToSend = 0;
			int nIndex = 0;

			GaltaVia.Data.Structure.Origin origin = (GaltaVia.Data.Structure.Origin)	sendData;
			nNo = origin.nNo;
			// error when no is less than one.
			if( origin.nNo < 1 )	
			{
				nResult = (int)ZaldetorResult.ERR_NODATA;
				return btSendBuffer;
			}

			//  0 STX "WO"
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)'W'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;       
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)'O'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;       
			//  2 ID 00000000
			uint nID = (uint)0;
			nSizeToSend = m_nSizeOfUInt32;
			System.Buffer.BlockCopy( BitConverter.GetBytes(nID), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			//  6 ,
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)','), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex++;
			//  7 Length
			uint nLen = (uint)(36);
			nSizeToSend = m_nSizeOfUInt16;
			System.Buffer.BlockCopy( BitConverter.GetBytes(Convert.ToUInt16(nLen)), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			//  9 :
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)':'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex++;
			// 10 No
			nSizeToSend = m_nSizeOfUInt32;
			System.Buffer.BlockCopy( BitConverter.GetBytes(nNo), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			// 14 Name
			nSizeToSend = (int)ZaldetorStringLength.LEN_32;
			// A null or empty name leaves the whole field as zeros, since btSource is newly
			// allocated. A shorter encoded name is zero-padded. A name at least LEN_32 bytes long
			// has its last kept byte forced to 0, so only LEN_32 − 1 bytes of text go out.
			if( !String.IsNullOrEmpty( origin.strName ) )
			{
				btTemp = GaltaVia.Language.GetBufferAsCodePage( origin.strName, nLanguage );
				if( btTemp.Length >= nSizeToSend )
				{
					btTemp[nSizeToSend - 1] = 0;
					System.Buffer.BlockCopy( btTemp, 0, btSource, nIndex, nSizeToSend );
				}
				else
				{
					System.Buffer.BlockCopy( btTemp, 0, btSource, nIndex, btTemp.Length );
				}
			}
			// Advances by the full field width whatever the name length, so the ':' and checksum
			// always land at the same offset.
			nIndex += nSizeToSend;
			//  : + check
 			System.Buffer.BlockCopy( BitConverter.GetBytes((char)':'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;
			int nCBPos = nIndex; // store the cb position		
			// The checksum byte is written at nCBPos, just after the ':', using the BCC helper
			// over btSource from index 2 with nCBPos as its bound argument.
			btSource[nIndex] = Zaldetor.CHECKSUM.GetBccSum( btSource, 2, nCBPos);
			nIndex += m_nSizeOfByte;
			btSource[nIndex] = (byte)0x0d;			
			nIndex += m_nSizeOfByte;


			if( btSendBuffer == null )
			{
				// The packet is copied out of the 4096-byte work buffer at its exact length,
				// nIndex bytes.
				btSendBuffer = new byte[nIndex];
			}

			System.Buffer.BlockCopy( btSource, 0, btSendBuffer, 0, nIndex );
			nResult = (int)ZaldetorResult.OK;

			return btSendBuffer;
		}

		/// <summary>
		/// Same frame as Make4Download but with 'R','O', length 4 and only a 4-byte index at 10–13.
		/// It is followed by ':' at 14, the checksum at 15 and CR at 16, for 17 bytes in all.
		/// </summary>
		public byte[] Make4Upload( int nLanguage, IConnect scaleConnect,  IData sendData, ref int nResult)
		{
			byte[] btSendBuffer = null;
			byte[] btSource = new byte[ (int)ZaldetorBufferSize.BUFFER_SIZE_4096 ];
			int nSizeToSend = 0;
			int nIndex = 0;


			GaltaVia.Data.Structure.Origin origin = (GaltaVia.Data.Structure.Origin)	sendData;

			//  0 STX "RO"
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)'R'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;       
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)'O'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;       
			//  2 ID 00000000
			uint nID = (uint)0;
			nSizeToSend = m_nSizeOfUInt32;
			System.Buffer.BlockCopy( BitConverter.GetBytes(nID), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			//  6 ,
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)','), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex++;
			//  7 Length (Now 4)
			uint nLen = (uint)4;
			nSizeToSend = m_nSizeOfUInt16;
			System.Buffer.BlockCopy( BitConverter.GetBytes(Convert.ToUInt16(nLen)), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			//  9 :
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)':'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex++;
			// 10 Index (Next index number)
			uint nIndexNo = origin.nNo;
			nSizeToSend = m_nSizeOfUInt32;
			System.Buffer.BlockCopy( BitConverter.GetBytes(nIndexNo), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			//  : + check
 			System.Buffer.BlockCopy( BitConverter.GetBytes((char)':'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;
			int nCBPos = nIndex; // store the cb position		
			// The checksum helper here gets nCBPos − 2 as its bound, where the download and delete
			// builders pass nCBPos.
			btSource[nIndex] = Zaldetor.CHECKSUM.GetBccSum( btSource, 2, nCBPos - 2);
			nIndex += m_nSizeOfByte;
			btSource[nIndex] = (byte)0x0d;			
			nIndex += m_nSizeOfByte;


			if( btSendBuffer == null )
			{
				btSendBuffer = new byte[nIndex];
			}

			System.Buffer.BlockCopy( btSource, 0, btSendBuffer, 0, nIndex );

			// btSendBuffer always holds nIndex (17) bytes at this point, so the OK branch is the
			// one taken.
			if( btSendBuffer.Length != 0)
			{
				nResult = (int)ZaldetorResult.OK;
			}
			else 
			{
				nResult = 0;
			}

			return btSendBuffer;
		}

		/// <summary>
		/// Uses the "WO" frame of Make4Download with length 4 and no name field: 'W','O', zero ID,
		/// ',', length, ':', number at 10–13, ':', checksum, CR, for 17 bytes. Number 0 is refused
		/// with ERR_NODATA and a null result.
		/// </summary>
		public byte[] Make4DeleteOne( int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult )
		{
			byte[] btSendBuffer = null;
			byte[] btSource = new byte[ (int)ZaldetorBufferSize.BUFFER_SIZE_4096 ];
			int nSizeToSend = 0;
			int nIndex = 0;
			uint nID = 0;

			GaltaVia.Data.Structure.Origin origin = (GaltaVia.Data.Structure.Origin)	sendData;

			
			if( origin.nNo < 1 )
			{
				nResult = (int)ZaldetorResult.ERR_NODATA;
				return btSendBuffer;
			}

			uint nNo = origin.nNo;

			//  0 STX "WO"
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)'W'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;       
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)'O'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;       
			//  2 ID 00000000
			nSizeToSend = m_nSizeOfUInt32;
			System.Buffer.BlockCopy( BitConverter.GetBytes(nID), 0, btSource, nIndex, nSizeToSend ); 
			nIndex += nSizeToSend;
			//  6 ,
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)','), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex++;
			//  7 Length 4
			uint nLen = (uint)(4);
			nSizeToSend = m_nSizeOfUInt16;
			System.Buffer.BlockCopy( BitConverter.GetBytes(Convert.ToUInt16(nLen)), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			//  9 :
			System.Buffer.BlockCopy( BitConverter.GetBytes((char)':'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex++;
			// 10 No
			nSizeToSend = m_nSizeOfUInt32;
			System.Buffer.BlockCopy( BitConverter.GetBytes(nNo), 0, btSource, nIndex, nSizeToSend );
			nIndex += nSizeToSend;
			//  : + check
 			System.Buffer.BlockCopy( BitConverter.GetBytes((char)':'), 0, btSource, nIndex, m_nSizeOfByte );
			nIndex += m_nSizeOfByte;
			int nCBPos = nIndex; // store the cb position		
			btSource[nIndex] = Zaldetor.CHECKSUM.GetBccSum( btSource, 2, nCBPos);
			nIndex += m_nSizeOfByte;
			btSource[nIndex] = (byte)0x0d;			
			nIndex += m_nSizeOfByte;


			if( btSendBuffer == null )
			{
				btSendBuffer = new byte[nIndex];
			}

			System.Buffer.BlockCopy( btSource, 0, btSendBuffer, 0, nIndex );

			nResult = (int)ZaldetorResult.OK;

			return btSendBuffer;
		}

		/// <summary>
		/// Returns a new Origin whose nNo is 1 only on a checksum-valid "GO" reply, and 0 in every
		/// other case. nCommState carries the detail.
		/// </summary>
		public IData Interprete4Dowlnoad( int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState)
		{
			GaltaVia.Data.Structure.Origin recvData = new GaltaVia.Data.Structure.Origin();

			// An empty call sets state -97 and returns without touching the receive buffer or
			// nResult.
			if( ( btNowBuffer == null ) || ( nNowSize == 0 ) )
			{
				nCommState = -97;
				recvData.nNo = 0;
				return recvData;
			}

			// view packet
			nResult = CheckRecvPacket( btNowBuffer, nNowSize, ref scaleConnect );
			// nCommState is not changed when the packet is still incomplete, so the caller keeps
			// its previous state.
			if( nResult != (int)ZaldetorResult.OK )
			{
				return recvData;
			}

			byte[] btRecvBuffer = null;
			int nRecvSize = 0;
			byte cb;

			// The reply is read from the connection's gathered buffer, not from btNowBuffer, which
			// may hold only the last fragment.
			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
			{
				nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			if( ( btRecvBuffer[0] == 'G' ) && ( btRecvBuffer[1] == 'O' ) )
			{
				//--- Check Checksum
				cb = Zaldetor.CHECKSUM.GetBccSum(btRecvBuffer, 2, nRecvSize - 4);

				if( (( btRecvBuffer[nRecvSize - 2] ) & 0xFF)== cb )
				{
					nCommState = (int)ZaldetorCommResult.ACK;
					recvData.nNo = 1;	// dummy number for later state
				}
				else
				{
					nCommState = (int)ZaldetorCommResult.PACKET_ERR;
					recvData.nNo = 0;
					nResult = (int)ZaldetorResult.OK;
				}
			}
			else
			{
				int nErr;
				// A reply whose length field equals LEN_ERROR carries an error code at
				// POSITION_ERROR. Any other non-"GO" reply is treated as RECV_ERR.
				if( System.BitConverter.ToUInt16( btRecvBuffer, (int)ZaldetorPacketPosition.POSITION_LENGTH ) == (int)ZaldetorStringLength.LEN_ERROR )
				{
					nErr = btRecvBuffer[(int)ZaldetorPacketPosition.POSITION_ERROR];
				}
				else
				{
					nErr = (int)ZaldetorCommResult.RECV_ERR;
				}

				switch( nErr )
				{
					case (int)Cl5000JrError.ERR_OUT_OF_RANGE:		//Number Error
						nCommState = -89;
						break;
					case (int)Cl5000JrError.ERR_INDEX_NOT_FOUND:	//Index Not Found
						nCommState = (int)ZaldetorCommResult.NAK_END_DATA;
						break;
					default:
						// An error code of 254 maps to PACKET_ERR; any other unlisted code is
						// passed through as the state value unchanged.
						if( nErr == 254 )
						{
							nCommState = (int)ZaldetorCommResult.PACKET_ERR;
						}
						else
						{
							nCommState = nErr;
						}
						break;
				}

				recvData.nNo = 0;
				// nResult is OK here even on error, because the failure is reported through
				// nCommState.
				nResult = (int)ZaldetorResult.OK;
			}


			return recvData;
		}

		/// <summary>
		/// Instead of creating a new object, this takes the first item of the connection's
		/// BackupSendData and overwrites its nNo and strName with the reply. The caller therefore
		/// gets back the same object that was sent.
		/// </summary>
		public IData Interprete4Upload( int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState )
		{
			IData sendData = null;
			GaltaVia.Data.Structure.Origin recvData = null;
			byte[] btRecvBuffer = null;
			byte cb;
			uint nID;
			int nRecvSize = 0;
			#region Buffer Analisys
			nResult = CheckRecvPacket( btNowBuffer, nNowSize, ref scaleConnect );

			// Returns null, not an empty Origin, while the packet is still incomplete.
			if( nResult != (int)ZaldetorResult.OK )
			{
				return recvData;
			}
			
			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
			{
				nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			 
			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				sendData = ((Ethernet.Client)scaleConnect).BackupSendData.arrData[0];
			}
			else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
			{
				sendData = ((Serial.Port)scaleConnect).BackupSendData.arrData[0];
			}
			recvData = (GaltaVia.Data.Structure.Origin)sendData;

			byte[] btTemp;
			// Only a reply starting with 'W' is parsed as data; CheckRecvPacket has already reset
			// the buffer for upload replies that start with anything other than 'W' or 'N'.
			if( btRecvBuffer[0] == 'W' )
			{

				// This value in nID is replaced below before it is ever read.
				nID = (uint) System.BitConverter.ToUInt16( btRecvBuffer, (int)ZaldetorPacketPosition.POSITION_LENGTH );
			
				cb = Zaldetor.CHECKSUM.GetBccSum( btRecvBuffer, 2, nRecvSize - 4);
			
				if( (( btRecvBuffer[nRecvSize - 2] ) & 0xFF)== cb )
				{
					nCommState = (int)ZaldetorCommResult.ACK;

					// A 'W' reply whose second byte is not 'O' still gets ACK but leaves nNo and
					// strName as they were sent.
					if( btRecvBuffer[1] == 'O' )
					{
						// Upload Number
						nID = System.BitConverter.ToUInt32( btRecvBuffer,  10 );
						// Convert.ToUInt16 throws OverflowException if the 32-bit number at offset
						// 10 is above 65535.
						recvData.nNo = System.Convert.ToUInt16( nID );

						// Upload name tables.
						int	 nIndex = 0;
						int	 nNameLen;

                        // The name is read from the same offset 14 and width that Make4Download
                        // writes, so upload and download share one record layout.
                        nNameLen = (int)ZaldetorStringLength.LEN_32;
				
						btTemp = new byte[nNameLen];
						// 14 Name
						nIndex = 14;
						// Get name buffer
						Array.Copy( btRecvBuffer, nIndex, btTemp, 0, nNameLen );

						// Convert Code Page To UniCode
                        recvData.strName = GaltaVia.Language.GetUnicodStringOfBuffer(btTemp, nLanguage, -1).Trim(new char[] { '\0' });

						// Error check of no
						if( recvData.nNo == 0)
						{
							nCommState = -99;
						}
						else if( recvData.nNo == 65535)
						{
							nCommState = (int)ZaldetorCommResult.NAK_END_DATA;
						}
					}
				}
				else
				{
					nCommState = (int)ZaldetorCommResult.PACKET_ERR;
					nResult = (int)ZaldetorResult.OK;
				}
			}
			else
			{
				nID = System.BitConverter.ToUInt16( btRecvBuffer, (int)ZaldetorPacketPosition.POSITION_LENGTH );
				// Unlike the download and delete interpreters, this path stores the negated error
				// byte as the state, e.g. error 3 becomes −3. A reply without the error length
				// becomes RECV_ERR.
				nCommState = (nID == (int)ZaldetorStringLength.LEN_ERROR) ? -( btRecvBuffer[(int)ZaldetorPacketPosition.POSITION_ERROR] ) : (int)ZaldetorCommResult.RECV_ERR;

				recvData.nNo = 0;
				nResult = (int)ZaldetorResult.OK;
			}
			#endregion
			return recvData;
		}

		/// <summary>
		/// Same logic as Interprete4Dowlnoad: a checksum-valid "GO" reply sets ACK with nNo 1, and
		/// errors are mapped to -89, NAK_END_DATA, PACKET_ERR or the raw code.
		/// </summary>
		public IData Interprete4DeleteOne( int nLanguage, byte[] btNowBuffer, int nNowSize, ref IConnect scaleConnect, ref int nResult, ref int nCommState )
		{
			GaltaVia.Data.Structure.Origin recvData = new GaltaVia.Data.Structure.Origin();

			if( ( btNowBuffer == null ) || ( nNowSize == 0 ) )
			{
				nCommState = -97;
				recvData.nNo = 0;
				return recvData;
			}

			// view packet
			nResult = CheckRecvPacket( btNowBuffer, nNowSize, ref scaleConnect );
			if( nResult != (int)ZaldetorResult.OK )
			{
				return recvData;
			}

			

			byte[] btRecvBuffer = null;
			int nRecvSize = 0;
			byte cb;

			
			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				nRecvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
			{
				nRecvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				btRecvBuffer = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}


			if( ( btRecvBuffer[0] == 'G' ) && ( btRecvBuffer[1] == 'O' ) )
			{
				//--- Check Checksum
				cb = Zaldetor.CHECKSUM.GetBccSum(btRecvBuffer, 2, nRecvSize - 4);

				if( (( btRecvBuffer[nRecvSize - 2] ) & 0xFF)== cb )
				{
					nCommState = (int)ZaldetorCommResult.ACK;	
					recvData.nNo = 1;	// dummy number for later state
				}
				else
				{
					nCommState = (int)ZaldetorCommResult.PACKET_ERR;
					recvData.nNo = 0;
					nResult = (int)ZaldetorResult.OK;
				}
			}
			else
			{
				int nErr;
				if( System.BitConverter.ToUInt16( btRecvBuffer, (int)ZaldetorPacketPosition.POSITION_LENGTH ) == (int)ZaldetorStringLength.LEN_ERROR )
				{
					nErr = btRecvBuffer[(int)ZaldetorPacketPosition.POSITION_ERROR];
				}
				else
				{
					nErr = (int)ZaldetorCommResult.RECV_ERR;
				}

				switch( nErr )
				{
					case (int)Cl5000JrError.ERR_OUT_OF_RANGE :	// Number Error
						nCommState = -89;
						break;
					case (int)Cl5000JrError.ERR_INDEX_NOT_FOUND:  //Not exist Index
						nCommState = (int)ZaldetorCommResult.NAK_END_DATA;
						break;
					default:
						if( nErr == 254 )
						{
							nCommState = (int)ZaldetorCommResult.PACKET_ERR;
						}
						else
						{
							nCommState = nErr;
						}
						break;
				}
				recvData.nNo = 0;
				nResult = (int)ZaldetorResult.OK;
			}

			return recvData;
		}


		/// <summary>
		/// Appends each fragment to the connection's receive buffer and records the running size in
		/// m_nRecvCurSize. Once more than 10 bytes are present, it fixes the expected size in
		/// m_nRecvExpectSize. It returns OK only when at least that many bytes have arrived, and
		/// ERR_NACK while more are needed.
		/// </summary>
		private int CheckRecvPacket( byte[] btRecvBuffer, int nRecvSize, ref IConnect scaleConnect )
		{
			int nResult = (int)ZaldetorResult.ERR_NACK;
			int nCurRcvSize = 0;
			int nMustRcvSize = 0;
			int nWorkType = 0;
			byte[] btRecvData = null;



			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				nCurRcvSize = ((Ethernet.Client)scaleConnect).m_nRecvCurSize;
				nMustRcvSize = ((Ethernet.Client)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((Ethernet.Client)scaleConnect).WorkType;
				btRecvData = ((Ethernet.Client)scaleConnect).m_arrRecvBuffer;
			}
			else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
			{
				nCurRcvSize = ((Serial.Port)scaleConnect).m_nRecvCurSize;
				nMustRcvSize = ((Serial.Port)scaleConnect).m_nRecvExpectSize;
				nWorkType = ((Serial.Port)scaleConnect).WorkType;
				btRecvData = ((Serial.Port)scaleConnect).m_arrRecvBuffer;
			}

			// A negative stored size is treated as an empty buffer.
			if( nCurRcvSize < 0 )
			{
				nCurRcvSize = 0;
			}

			// A fragment that is larger than its own array, or that would not fit after the bytes
			// already held, throws away everything gathered so far and resets both sizes.
			if( nRecvSize > 0 && ( btRecvBuffer == null || btRecvData == null || nRecvSize > btRecvBuffer.Length || nRecvSize > btRecvData.Length - nCurRcvSize ) )
			{
				if( btRecvData != null )
				{
					System.Array.Clear( btRecvData, 0, btRecvData.Length );
				}
				if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
				{
					((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
					((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
				}
				else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
				{
					((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
					((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
				}
				return nResult;
			}

			// A stored size above zero means a packet is in progress, so the fragment is appended.
			// Otherwise the buffer is cleared and the fragment starts a new packet.
			if( nCurRcvSize > 0 && nRecvSize > 0 )
			{
				System.Array.Copy( btRecvBuffer, 0, btRecvData, nCurRcvSize, nRecvSize );
				nCurRcvSize += nRecvSize;
			}
			else if( nRecvSize > 0 )
			{
				System.Array.Clear( btRecvData, 0, btRecvData.Length );
				System.Array.Copy( btRecvBuffer, 0, btRecvData, 0, nRecvSize );		
				nCurRcvSize = nRecvSize;
			}
			else
			{
				// A call with no new bytes returns ERR_NACK and leaves the stored state alone.
				return nResult;
			}

			if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
			{
				((Ethernet.Client)scaleConnect).m_nRecvCurSize =  nCurRcvSize;
			}
			else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
			{
				((Serial.Port)scaleConnect).m_nRecvCurSize  = nCurRcvSize;
			}

			// The expected size is computed once per packet, only after the header bytes through
			// offset 10 have arrived. It then stays fixed until a reset sets it back to 0.
			if( ( nMustRcvSize == 0 && nCurRcvSize > 10 ) )
			{
				if(  nWorkType == (int)EControlTypeCl5kJr.eUpload || nWorkType == (int)EControlTypeCl5kJr.eUploadOne || nWorkType == (int)EControlTypeCl5kJr.eUploadAll )
				{
					// For upload work types a reply must start with 'W' or 'N'; for the others,
					// with 'G' or 'N'. Any other lead byte discards the buffer and returns 0.
					if( btRecvData[0] != 'W' && btRecvData[0] != 'N' )
					{
						if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
						{
							System.Array.Clear( btRecvData, 0, btRecvData.Length );
							((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
						{
							System.Array.Clear( btRecvData, 0, btRecvData.Length );
							((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}
						return 0;
					}
				}
				else
				{
					if( btRecvData[0] != 'G' && btRecvData[0] != 'N' )
					{
						if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
						{
							System.Array.Clear( btRecvData, 0, btRecvData.Length );
							((Ethernet.Client)scaleConnect).m_nRecvCurSize = 0;
							((Ethernet.Client)scaleConnect).m_nRecvExpectSize = 0;
						}
						else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
						{
							System.Array.Clear( btRecvData, 0, btRecvData.Length );
							((Serial.Port)scaleConnect).m_nRecvCurSize = 0;
							((Serial.Port)scaleConnect).m_nRecvExpectSize = 0;
						}
						return 0;
					}
				}

				// nBias counts three trailing bytes, matching the ':', checksum and CR that close
				// the packets this class builds.
				int nBias = 1 + 2;
				ushort HDC = 0;
        		// Only the single byte at POSITION_LENGTH is taken, not the 2-byte length the
        		// builders write.
        		HDC = System.Convert.ToUInt16( btRecvData[(int)ZaldetorPacketPosition.POSITION_LENGTH] );

				if( nWorkType == (int)EControlTypeCl5kJr.eUpload || nWorkType == (int)EControlTypeCl5kJr.eUploadOne || nWorkType == (int)EControlTypeCl5kJr.eUploadAll )
				{
					if( ( (  btRecvData[0] == 'W' ) && ( btRecvData[1] == 'O' ) ) )
					{
						// For a "WO" read reply the data length is capped at 36. The expected
						// size is that length plus the header and the trailer.
						if( HDC > 36 )
						{
							nMustRcvSize = 36 + 10 + nBias;
						}
						else
						{
							nMustRcvSize = HDC + 10 + nBias;
						}
					}
					else
					{
						nMustRcvSize = HDC + 10 + nBias;
					}
				}
				else
				{
					nMustRcvSize = HDC + 10 + nBias;
				}


				if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Ethernet )
				{
					((Ethernet.Client)scaleConnect).m_nRecvExpectSize = nMustRcvSize;
				}
				else if( scaleConnect.GetKind() == (int)ZaldetorConnKind.Serial )
				{
					((Serial.Port)scaleConnect).m_nRecvExpectSize = nMustRcvSize;
				}
			}

			// An expected size of 0 never yields OK, so a packet of 10 bytes or fewer keeps the
			// result at ERR_NACK.
			if( ( nCurRcvSize >= nMustRcvSize ) && ( nMustRcvSize > 0 ) )
			{
				nResult = (int)ZaldetorResult.OK;
			}

			return nResult;
		}
		#endregion

		#endregion
	}
}
