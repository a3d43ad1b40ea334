/*
 * Runs one TCP client link to a single endpoint with asynchronous connect, send and receive, plus
 * two timers: a connect timer that ends an attempt still pending after Timeout milliseconds, and a
 * one-second retry timer that resends the last sent buffer when no reply arrives in time. Open
 * creates the socket through InitSocket and starts BeginConnect. The connect callback then starts
 * a receive loop that appends each chunk to a StateObject and passes it to the data callback,
 * whose result either clears the accumulated bytes or restarts the reply wait. SendData, the
 * receive callback and the retry tick run on different threads and share m_blOnTimeOut,
 * m_dtmRetryTimeStamp, m_nRetriedCount and m_arrBackupData. The receive callback calls the data
 * delegate directly, so SetCallBackRecvData must come before Open.
 */
using System;
using System.Threading;

using System.Net;
using System.Net.Sockets;

using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Zaldetor.Ethernet
{
	/// <summary>
	/// Receive state for one link: each BeginReceive fills btBuffer with up to 1024 bytes, and
	/// chunks are appended to btReceive, which holds ten times that, 10240 bytes; nRecvSize counts
	/// the filled bytes of btReceive.
	/// </summary>
	public class StateObject
	{
		public const int BufferSize = 1024;
		public int nRecvSize		= 0;
		public byte[] btBuffer		= new byte[BufferSize];
		public byte[] btReceive		= new byte[BufferSize * 10];
		public Socket workSocket	= null;
	}

	public class AsycSock : IConnect
	{
		# region Constant
		public new const int		Code = 1;
		public new const string		Name = "ETHERNET";
		# endregion	

		#region Property
		/// <summary>
		/// Close, a failed connect and a timed-out connect all set this to null; InitSocket builds
		/// a new one only while it is null.
		/// </summary>
		public Socket				    thisSocket;

		private StateObject			    m_clIocpState;

		public int IsServer						{ get; set; }
		public int Id							{ get; set; }
		public int Port							{ get; set; }
		public string Ip						{ get; set; }
		public int Timeout						{ get; set; }
		public int Retry						{ get; set; }
		public string mStrCountry				{ get; set; }
		public ProtocolType SockProtocolType	{ get; set; }

		#endregion

		#region Call-back
		/// <summary>
		/// Returns 1 after creating a new TCP socket, 2 when a socket already exists, and 0 when
		/// none exists and SockProtocolType is not Tcp; Open goes on for any positive result and
		/// uses 2 to decide whether to replace the old socket.
		/// </summary>
		public int InitSocket()
		{
			int nRet = 0;
			if(thisSocket == null)
			{
				if(SockProtocolType == ProtocolType.Tcp)
				{
					thisSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, SockProtocolType);
					nRet = 1;
				}	
			}
			else
			{
				nRet = 2;
			}
			
			return nRet;
		}

		private	SockReceiveDelegate		m_dgtCallBackRecvData;
		private	DataReceiveDelegate		m_dgtCallBackRecvState;
		#endregion

		# region Timer
		/// <summary>
		/// One instance is reused for every callback of this link: Open fills Id, Name, Port and
		/// Type, and the receive callback overwrites RecvSize for each chunk.
		/// </summary>
		private	readonly RecvFrom	recvFrom= new RecvFrom();

		private System.Threading.Timer	m_tRetryTimer;
		private System.DateTime			m_dtmRetryTimeStamp { get; set; }

		private System.Threading.Timer	m_tConnectTimer;
		private System.IAsyncResult		m_arConnectResult;
		# endregion

		# region Etc
		/// <summary>
		/// Counts the resends made for the current m_arrBackupData; SendData resets it to 0, and
		/// RetryTimer_Tick stops resending once it reaches Retry.
		/// </summary>
		int			m_nRetriedCount = 0;
		byte[]		m_arrBackupData = null;

		private bool m_blOnTimeOut		{ get; set; }

		/// <summary>
		/// True from BeginConnect until the connect callback or the connect timer finishes; while
		/// it is set, Open neither starts a second connect nor closes the socket being connected.
		/// </summary>
		private bool m_blOnTryOpen	= false;
		# endregion

		public AsycSock()
		{
			Timeout				= 3000;
			Retry				= 3;
			SockProtocolType	= ProtocolType.Tcp;
		}

		public AsycSock(int nId, string strIp, int nPort)
		{
			Id					= nId;
			Ip					= strIp;
			Port				= nPort;
			Timeout				= 3000;
			Retry				= 3;
			SockProtocolType	= ProtocolType.Tcp;
		}

		public AsycSock(int nId, string strIp, int nPort, int nTimeout, int nRetry)
		{
			Id					= nId;
			Ip					= strIp;
			Port				= nPort;
			Timeout				= nTimeout;
			Retry				= nRetry;
			SockProtocolType	= ProtocolType.Tcp;
		}

		public AsycSock(int nId, string strIp, int nPort, int nTimeout, int nRetry, string strCountry)
		{
			Id = nId;
			Ip = strIp;
			Port = nPort;
			Timeout = nTimeout;
			Retry = nRetry;
			SockProtocolType = ProtocolType.Tcp;
			mStrCountry = strCountry;
		}

		/// <summary>
		/// Only this constructor sets the protocol; InitSocket creates a socket only for Tcp, so
		/// with any other value Open returns 0 and nothing connects.
		/// </summary>
		public AsycSock(int nId, ProtocolType emSockType, string strIp, int nPort, int nTimeout, int nRetry)
		{
			Id					= nId;
			Ip					= strIp;
			Port				= nPort;
			Timeout				= nTimeout;
			Retry				= nRetry;
			SockProtocolType	= emSockType;
		}

		/// <summary>
		/// A null delegate leaves the previous one in place and returns UNDEFINED_ERROR.
		/// </summary>
		public int SetCallBackRecvData(SockReceiveDelegate dgtRecvData)
		{
			int nRet = ERROR_CODE.UNDEFINED_ERROR;
			if(dgtRecvData != null)
			{
				m_dgtCallBackRecvData = dgtRecvData;
				nRet = ERROR_CODE.SUCCESS;
			}
			return nRet;
		}

		public int SetCallBackRecvState(DataReceiveDelegate dgtRecvState)
		{
			int nRet = ERROR_CODE.UNDEFINED_ERROR;
			if(dgtRecvState != null)
			{
				m_dgtCallBackRecvState = dgtRecvState;
				nRet = ERROR_CODE.SUCCESS;
			}
			return nRet;
		}

		public int GetKind()
		{
			return 1;
		}

		public int GetCode()
		{
			return 1;
		}

		public string GetName()
		{
			return Name;
		}

		public bool IsOpen()
		{
			bool bRet = false;
			if(thisSocket != null)
			{
				// Socket.Connected reflects the state as of the last I/O operation, so a peer that
				// has gone silent still reads as open until a send or receive fails.
				bRet = thisSocket.Connected;
			}

			return bRet;
		}

		/// <summary>
		/// Returns UNDEFINED_ERROR when there is no socket; exceptions are swallowed, so if
		/// Shutdown throws, thisSocket stays set and the result stays UNDEFINED_ERROR.
		/// </summary>
		public int Close()
		{
			int nRet = ERROR_CODE.UNDEFINED_ERROR;
			if(thisSocket != null)
			{
				try
				{
					{
						if(thisSocket.Connected)
							thisSocket.Shutdown(SocketShutdown.Both);
						thisSocket.Close();
						
						thisSocket		= null;
						nRet			= ERROR_CODE.SUCCESS;

						// Clearing this lets the next Open start a fresh BeginConnect.
						m_blOnTryOpen	= false;
						// A closed link waits for no reply, so the resend timer reports nothing more.
						m_blOnTimeOut	= false;
					}
				}
				catch {}
			}

			return nRet;
		}

		public int Open()
		{
			return Open(Id, SockProtocolType, Ip, Port, Timeout, Retry);
		}

		public int Open(int nId, string strIp, int nPort)
		{
			return Open(nId, ProtocolType.Tcp, strIp, nPort, 3000, 3);
		}

		public int Open(int nId, string strIp, int nPort, int nTimeout, int nRetryCt)
		{
			return Open(nId, ProtocolType.Tcp, strIp, nPort, nTimeout, nRetryCt);
		}

		/// <summary>
		/// The settings passed in replace the stored Id, Port, Timeout, Retry and protocol before
		/// any check, even when the call later fails; the trimmed address is used only for the
		/// endpoint and recvFrom.Name.
		/// </summary>
		public int Open(int nId, ProtocolType emSockType, string strIp, int nPort, int nTimeout, int nRetryCt)
		{
			int nRet = ERROR_CODE.UNDEFINED_ERROR;

			strIp = strIp.Trim();

			Id					= nId;
			Port				= nPort;
			Timeout				= nTimeout;
			Retry				= nRetryCt;
			SockProtocolType	= emSockType;

			nRet				= InitSocket();
			if(nRet > 0)
			{
				// Call-Back함수에 전달할 기본 정보
				recvFrom.Id		= Id;
				recvFrom.Name	= strIp;
				recvFrom.Port	= Port;
				recvFrom.Type   = SCALE_CONNECT_TYPE.CONNECT_ETHERNET;
				recvFrom.RecvSize = 0;

				// 기존연결 해제
				if(nRet == 2 && m_blOnTryOpen == false)
				{
					// A socket that already existed and is not mid-connect is closed and rebuilt,
					// so Open on a used link starts again from a new socket.
					Close();
					InitSocket();
				}

				// These checks run after the socket exists, so a failure here returns an error
				// code and leaves a new, unconnected socket in thisSocket.
				if(strIp.Length < 1)    return ERROR_CODE.ZALDETOR_SOCK_NULL_IP;
				if(Port == 0)           return ERROR_CODE.ZALDETOR_SOCK_NULL_PORT;

				// Stays FAIL_SOCKET_OPEN when GetNoneZeroIP returns false, when its output does
				// not parse as an IP address, or when BeginConnect throws.
				nRet = ERROR_CODE.FAIL_SOCKET_OPEN; 
				try
				{
					IPAddress	ipAddress;
					string		strAddedIP = "";

					if(CommonFunction.GetNoneZeroIP(strIp, ref strAddedIP) == true)
                    {
						if(IPAddress.TryParse(strAddedIP, out ipAddress) == true)
						{
							IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, Port);

							// While a connect is in flight, no second attempt starts, yet the call
							// still returns SUCCESS below.
							if(m_blOnTryOpen == false)
							{
								// The socket is passed as the async state so OpenAsyncCallback
								// checks and ends the connect on the socket it was started on.
								IAsyncResult ar = thisSocket.BeginConnect(ipEndPoint, OpenAsyncCallback, thisSocket);

								m_blOnTryOpen	= true;

								// Arms the connect timer, which ends the attempt if the callback
								// has not come within Timeout milliseconds.
								SetConnectTimer(true, ar);
								// The retry timer ticks every 1000 ms, so a resend happens between
								// Timeout and Timeout plus one second after the last send or
								// partial reply. With the default 3000 ms, a resend comes 3 to 4
								// seconds later.
								// One resend timer per link: a second one would report the same no-response again.
								if(m_tRetryTimer == null)
									m_tRetryTimer	= new System.Threading.Timer(new TimerCallback(RetryTimer_Tick), null, 0, 1000);
							}
							
							// SUCCESS means a connect was started or was already pending, not that
							// the link is up; the outcome comes through the state callback.
							nRet = ERROR_CODE.SUCCESS;
						}
					}
				}
				catch(System.Exception ex) { String str = ex.Message; }
			}
			return nRet;
		}

		/// <summary>
		/// Needs a connected socket and an iData that is a SendData; any other type throws inside
		/// the try, and the call returns UNDEFINED_ERROR. The buffer is kept for resends and the
		/// resend count restarts at 0; with Retry at 0, no reply wait is armed.
		/// </summary>
		public int SendData(IData iData)
		{
			int nRet = ERROR_CODE.UNDEFINED_ERROR;

			if(thisSocket == null)	               return ERROR_CODE.ZALDETOR_SOCK_NON_DEFINED;
			if(thisSocket.Connected == false)      return ERROR_CODE.ZALDETOR_SOCK_NOT_CONNECTED;
			try
			{
				m_nRetriedCount = 0;
				m_arrBackupData = ((SendData)iData).btBuffer;
				thisSocket.BeginSend(m_arrBackupData, 0, m_arrBackupData.Length, SocketFlags.None, SendAsyncCallback, thisSocket);

				if(Retry > 0)
				{
					m_dtmRetryTimeStamp = System.DateTime.Now;
					m_blOnTimeOut       = true;
				}

				nRet = ERROR_CODE.SUCCESS;
			}
			catch(System.Exception ex) { String str = ex.Message; }
            
			return nRet;
		}

		/// <summary>
		/// Sends m_arrBackupData again and restarts the reply wait; RetryTimer_Tick calls it, and
		/// an earlier SendData must have set the buffer.
		/// </summary>
		public int RetrySendData()
		{
			int nRet = ERROR_CODE.UNDEFINED_ERROR;

			if(thisSocket == null)	               return ERROR_CODE.ZALDETOR_SOCK_NON_DEFINED;
			if(thisSocket.Connected == false)      return ERROR_CODE.ZALDETOR_SOCK_NOT_CONNECTED;
			try
			{
				thisSocket.BeginSend(m_arrBackupData, 0, m_arrBackupData.Length, SocketFlags.None, SendAsyncCallback, thisSocket);

				m_dtmRetryTimeStamp = System.DateTime.Now;
				m_blOnTimeOut       = true;

				nRet = ERROR_CODE.SUCCESS;
			}
			catch(System.Exception ex) { String str = ex.Message; }
			return nRet;
		}

		/// <summary>
		/// Posts one BeginReceive into btBuffer. m_clIocpState is created once and reused across
		/// reconnects, so its btReceive and nRecvSize carry over to a new connection unless a
		/// callback clears them.
		/// </summary>
		private void ReadyReceive()
		{
			try
			{
				if(thisSocket != null && thisSocket.Connected)
				{
					if(m_clIocpState == null)
					{
						m_clIocpState = new StateObject();
					}

					m_clIocpState.workSocket = thisSocket;

					thisSocket.BeginReceive
					(
						m_clIocpState.btBuffer, 
						0, 
						m_clIocpState.btBuffer.Length, 
						SocketFlags.None, 
						RecvAsyncCallback, 
						m_clIocpState
					);
				}
			}
			catch(System.Exception ex) { String str = ex.Message; }
		}

		/// <summary>
		/// Disposes the connect timer first so no later tick handles this attempt. On success it
		/// ends the connect, starts the receive loop and reports state 4; otherwise it drops the
		/// socket and reports -1002. m_blOnTryOpen is cleared at the end on every path, including
		/// after an exception.
		/// </summary>
		private void OpenAsyncCallback(IAsyncResult ar)
		{
			try
			{
				SetConnectTimer(false, null);
				Socket socket = (Socket) ar.AsyncState;
				if(socket.Connected)
				{
					socket.EndConnect(ar);
					ReadyReceive();

					if(m_dgtCallBackRecvState != null)
					{
						RecvSate recvSate	= new RecvSate();
						recvSate.StCode		= 4;
						recvSate.StText     = STATE.StateText[recvSate.StCode];
                        m_dgtCallBackRecvState(recvFrom, recvSate);
					}
				}
				else
				{
					if(thisSocket != null)
					{
						thisSocket.Close();
						thisSocket		= null;
					}
					if(m_dgtCallBackRecvState != null)
					{
						RecvSate recvSate	= new RecvSate();
						recvSate.StCode		= -1002;
						recvSate.StText     = STATE.StateText[recvSate.StCode];
                        m_dgtCallBackRecvState(recvFrom, recvSate);
					}
				}
			}
			catch(System.Exception ex) { String str = ex.Message; }

			m_blOnTryOpen = false;
		}

		private void RecvAsyncCallback(IAsyncResult ar)
		{
			// Any reply, even a partial one, ends the current wait, so no resend goes out while
			// data is arriving; PARSE_INACCURATE below starts a new wait.
			m_blOnTimeOut = false;
			try
			{
				StateObject	so		= (StateObject) ar.AsyncState;
				int			nRecvLen= so.workSocket.EndReceive(ar);
				if(nRecvLen > 0)
				{
					// 데이터를 별도 버퍼에 먼저 기록
					if(so.btReceive.Length - so.nRecvSize > nRecvLen)
					{
						// A chunk is appended only when the free room strictly exceeds it: with
						// 9216 of 10240 bytes filled, 1024 are free, so a 1024-byte chunk fails
						// the test. It is not appended and UNEXPECTED_DATA_SIZE is reported, yet
						// the chunk still goes to the data callback.
						Buffer.BlockCopy(so.btBuffer, 0, so.btReceive, so.nRecvSize, nRecvLen);
						so.nRecvSize += nRecvLen;
					}
					else
					{
						if(m_dgtCallBackRecvState != null)
						{
							RecvSate recvSate	= new RecvSate();
							recvSate.StCode		= ERROR_CODE.UNEXPECTED_DATA_SIZE;
							recvSate.StText     = STATE.StateText[recvSate.StCode];
                            m_dgtCallBackRecvState(recvFrom, recvSate);
						}
					}
					// RecvSize is this chunk's length, not the accumulated total; the data
					// callback gets btBuffer, and only its first RecvSize bytes are valid.
					recvFrom.RecvSize = nRecvLen;

					// Scale-Library엔진에 전송 후 처리방식에 따른 후속 처리
					int nRes = m_dgtCallBackRecvData(recvFrom, so.btBuffer);
					switch(nRes)
					{
						case ERROR_CODE.ZALDETOR_PARSE_COMPLETE:		// Scale-Library완전 처리 완료
							// 버퍼 초기화
							Array.Clear(so.btReceive, 0, so.btReceive.Length);
							so.nRecvSize = 0;
							break;

						case ERROR_CODE.ZALDETOR_PARSE_INACCURATE:	// Scale · library가 완전히 처리되지 않음
							// 이후 데이터가 전체 전송되지 않으면 타임아웃을 설정.
							m_dtmRetryTimeStamp = System.DateTime.Now;
							// Restarting the wait gives the rest of the reply Timeout milliseconds
							// to arrive before RetryTimer_Tick resends the stored request.
							m_blOnTimeOut       = true;
							break;
					}

					// The next receive is posted only after the data callback returns, so
					// callbacks for one link never overlap, and a slow callback delays reading.
					ReadyReceive();
				}
				else
				{
					// EndReceive returns 0 when the peer has shut down its side. State 5 is
					// reported and the link closed only when a state callback is set; the
					// accumulated count is reset either way.
					if(m_dgtCallBackRecvState != null)
					{
						RecvSate recvSate	= new RecvSate();
						recvSate.StCode		= 5;
						recvSate.StText     = STATE.StateText[recvSate.StCode];
                        m_dgtCallBackRecvState(recvFrom, recvSate);

						Close();
					}
					so.nRecvSize = 0; 
				}
			}
			catch(System.Exception ex)
			{
				String str = ex.Message;
				// Only socket errors report state 5 and close the link; other exceptions, such as
				// one thrown by the data callback, end the receive loop with no report.
				if(ex is SocketException)
				{
					if(m_dgtCallBackRecvState != null)
					{
						RecvSate recvSate	= new RecvSate();
						recvSate.StCode		= 5;
						recvSate.StText     = STATE.StateText[recvSate.StCode];
						m_dgtCallBackRecvState(recvFrom, recvSate);
					}
					Close();
				}
			}
		}

		private void SendAsyncCallback(IAsyncResult ar)
		{
            // 일단 Data Send 후 정상적으로 진행된 건에 대해선 아무 일도 하지 않게 함.
		}

		# region Timer
		/// <summary>
		/// With true, keeps ar for the tick and starts a timer that first fires after Timeout
		/// milliseconds and repeats at that period; the tick disposes it on its first run. With
		/// false, disposes the current timer if there is one.
		/// </summary>
		private void SetConnectTimer(bool blFlag, IAsyncResult ar)
		{
			if(blFlag)
			{
				m_arConnectResult	= ar;
				m_tConnectTimer		= new System.Threading.Timer(new TimerCallback(ConnectTimer_Tick), null, Timeout, Timeout);
			}
			else
			{
				if(m_tConnectTimer != null)
					m_tConnectTimer.Dispose();
			}
		}

		/// <summary>
		/// Runs every second on a thread-pool thread. With Timeout 3000 and Retry 3, a send with no
		/// reply is resent three times, m_nRetriedCount going 1, 2, 3, and the next expiry reports
		/// ZALDETOR_PARSE_NO_RESPONSE instead of resending. With Retry 0, only a wait restarted by
		/// PARSE_INACCURATE reaches this point, and it reports ZALDETOR_PARSE_FAIL at once.
		/// </summary>
		private void RetryTimer_Tick(object stateInfo)
		{
			if(m_blOnTimeOut)
			{
				if((System.DateTime.Now - m_dtmRetryTimeStamp).TotalMilliseconds > Timeout)
				{
					// Cleared before acting so each expiry is handled once; RetrySendData sets it
					// again for the next wait.
					m_blOnTimeOut = false;

					if(m_nRetriedCount >= Retry)
					{
						if(m_dgtCallBackRecvState != null)
						{
							RecvSate recvSate	= new RecvSate();
							recvSate.StCode		= (Retry > 0 ? ERROR_CODE.ZALDETOR_PARSE_NO_RESPONSE : ERROR_CODE.ZALDETOR_PARSE_FAIL);
							recvSate.StText     = STATE.StateText[recvSate.StCode];
							m_dgtCallBackRecvState(recvFrom, recvSate);
						}
                        return;
					}
					
					RetrySendData();
					// Counted whether or not RetrySendData succeeded.
					m_nRetriedCount++;
				}
			}
		}

		/// <summary>
		/// Runs on the first firing after Timeout milliseconds and stops its own timer. If the
		/// socket did connect, it ends the connect; otherwise it closes and drops thisSocket. It
		/// then clears m_blOnTryOpen so Open can try again.
		/// </summary>
		private void ConnectTimer_Tick(object stateInfo)
		{
			SetConnectTimer(false, null);

			try
			{
				Socket clientSocket = (Socket) m_arConnectResult.AsyncState;
				if(clientSocket.Connected)
				{
					clientSocket.EndConnect(m_arConnectResult);
				}
				else
				{
					if(thisSocket != null)
					{
						thisSocket.Close();
						thisSocket		= null;
					}
				}
				m_blOnTryOpen			= false;
			}
			catch(System.Exception ex) { String str = ex.Message; }
		}
		# endregion
	}
}
