/*
 * Listens for TCP clients and exchanges data with each one separately. StartListen checks its
 * arguments and both callbacks, clears IsThreadStop and starts ListenWorkerThread, which binds and
 * listens once and then blocks in Accept. Each accepted socket is added to m_mapClients and gets
 * its own OnRecvCallBack loop, which forwards chunks to the data callback and drops the client on
 * close or error. SendData with an address and port finds the client by key and sends
 * asynchronously. StopListen raises the stop flag, connects to itself to wake Accept, then closes
 * every client and the listener, each step touching m_mapClients only under a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;

using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Zaldetor.Ethernet
{
	/// <summary>
	/// TCP listener that accepts clients on a worker thread and keys each one by "address_port".
	/// Each client reads into a buffer of its own.
	/// </summary>
	public class Server : IConnect
	{
		# region Constant
		public new const int		Code = 8;
		public new const string		Name = "SERVER";
		# endregion

		# region Property
		/// <summary>
		/// Created and bound on the first ListenWorkerThread run and kept afterwards; IsListen and
		/// StopListen read it, so they need the worker to have made it.
		/// </summary>
		private Socket				m_sockListen;
		private int					m_nPort;
		private int					m_nSessionCt;
		private int					m_nTimeout;
		private string				m_strIP				= "";
		
		/// <summary>
		/// Holds the buffer of the last send whose sub-data was 9; every later send to any client
		/// reuses it until it is replaced.
		/// </summary>
		public byte[]				m_arrSendBuffer		= null;
		/// <summary>
		/// Its length sizes each accepted client's receive buffer at 10240 bytes.
		/// </summary>
		public byte[]				m_arrRecvBuffer     = null;
		public int					m_nRecvExpectSize	= 0;
		public int					m_nRecvCurSize		= 0;

		public int WorkType		{ get; set; }
        public int WorkData      { get; set; }
        public int WorkDataSub   { get; set; }

        public int RecvCountInOneData { get; set; }
        public int SendCountInOneData { get; set; }

        public int RecvDataSize { get; set; }

		public bool IsRecvRemain { get; set; }
		public bool IsSendRemain { get; set; }

		public SendData BackupSendData { get; set; }

        /// <summary>
        /// Keyed "address_port" from the client's remote endpoint, so address A on port 50123 gives
        /// "A_50123"; every access takes lock(m_mapClients).
        /// </summary>
        private Dictionary<string, Socket> m_mapClients;
		/// <summary>
		/// Starts true, so nothing runs before StartListen; StopListen sets it again, which ends
		/// the accept loop and makes receive callbacks return early.
		/// </summary>
		private bool IsThreadStop = true;

		private	SockReceiveDelegate		m_dgtCallBackRecvData;
		private	DataReceiveDelegate		m_dgtCallBackRecvState;
		# endregion

		public new int GetCode()
		{
			return 8;
		}

		public new string GetName()
		{
			return Name;
		}

        // IConnect 형태일때
		public Server()
		{
			// No callbacks are set here, so StartListen refuses to start until both setters have
			// been called.
			if(m_mapClients == null)
			{
                m_mapClients = new Dictionary<string, Socket>();
			}
            if (m_arrRecvBuffer == null)
			{
				m_arrRecvBuffer		    = new byte[10240];
				m_nRecvExpectSize	    = 0;
				m_nRecvCurSize		    = 0;
			}

            m_nTimeout = 15;
		}

		public Server(SockReceiveDelegate dgtRecvData, DataReceiveDelegate dgtRecvState)
		{
			m_strIP						= "";
			m_nPort						= 0;
			// Default backlog; StartListen replaces it with its own argument.
			m_nSessionCt				= 10;
			m_nTimeout					= 15;

			SetCallBackRecvData(dgtRecvData);
			SetCallBackRecvState(dgtRecvState);

			if(m_mapClients == null)
			{
                m_mapClients = new Dictionary<string, Socket>();
			}
            if (m_arrRecvBuffer == null)
			{
				m_arrRecvBuffer		    = new byte[10240];
				m_nRecvExpectSize	    = 0;
				m_nRecvCurSize		    = 0;
			}
		}

		/// <summary>
		/// Always false; IsListen reports the listener's state.
		/// </summary>
		public new bool IsOpen()
		{
			return false;
		}

		#region Call-Back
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
		#endregion

		# region Event
		/// <summary>
		/// Each client has one receive chain, started by ListenWorkerThread and re-posted after
		/// each chunk. The key is rebuilt from RemoteEndPoint in the same format used at accept
		/// time, so it matches the map entry.
		/// </summary>
		public void OnRecvCallBack(IAsyncResult ar)
		{
			StateObject so		= (StateObject) ar.AsyncState;
			Socket handler		= so.workSocket;
			// StopListen has closed this client; its socket can no longer be read.
			if(IsThreadStop) return;
			IPEndPoint ipend	= (IPEndPoint) handler.RemoteEndPoint;
			string strKey		= string.Format("{0}_{1}", ipend.Address.ToString(), ipend.Port);
			try
			{
				// A zero count means the client shut down its side.
				int nRecvSize = handler.EndReceive(ar);
				if(nRecvSize > 0)
				{
					if(m_dgtCallBackRecvData != null)
					{
						RecvFrom recvFrom	= new RecvFrom();
						recvFrom.Id			= (int) -1;
						recvFrom.Type		= SCALE_CONNECT_TYPE.CONNECT_ETHERNET_SERVER;
						recvFrom.WorkType	= 2;
						recvFrom.RecvSize	= nRecvSize;
						recvFrom.Name		= ipend.Address.ToString();
						recvFrom.Port		= ipend.Port;

                        // The client's own buffer, and RecvSize gives the valid length for this
                        // callback.
                        m_dgtCallBackRecvData(recvFrom, so.btBuffer);
                    }
                    // 수신 처리 후 데이터 재 수신
					handler.BeginReceive(so.btBuffer, 0, so.btBuffer.Length, SocketFlags.None, new AsyncCallback(OnRecvCallBack), so);
				}
				else
				{
					// Closed and removed in one step: StopListen closes what the map still holds.
					lock(m_mapClients)
					{
						// Closing happens only while the key is still in the map, so whichever of
						// the receive side, the send side or StopListen gets there first closes
						// the socket, and the others skip it.
						if(m_mapClients.ContainsKey(strKey))
						{
							handler.Shutdown(SocketShutdown.Both);
							handler.Close();
							m_mapClients.Remove(strKey);
						}
					}
					// State 5 goes out even when another path had already removed the client.
					if(m_dgtCallBackRecvState != null)
					{
						RecvFrom recvFrom	= new RecvFrom();
                        recvFrom.Id			= (int) -1;
						recvFrom.Type		= SCALE_CONNECT_TYPE.CONNECT_ETHERNET_SERVER;
                        recvFrom.WorkType	= 2;
                        recvFrom.RecvSize	= 0;
						recvFrom.Name		= ipend.Address.ToString();
						recvFrom.Port		= ipend.Port;

						RecvSate recvSate	= new RecvSate();
						recvSate.StCode		= 5;
						recvSate.StText        = STATE.StateText[recvSate.StCode];

                        m_dgtCallBackRecvState(recvFrom, recvSate);
					}
				}
			}
			catch
			{
				// Reached on socket errors and also when the data callback throws, since that call
				// sits inside the try; either way the client is closed and removed.
				lock(m_mapClients)
				{
					if(m_mapClients.ContainsKey(strKey))
					{
						handler.Shutdown(SocketShutdown.Both);
						handler.Close();
						m_mapClients.Remove(strKey);
					}
				}
				// A receive error closes this client only, and is told as its close.
				if(m_dgtCallBackRecvState != null)
				{
					RecvFrom recvFrom	= new RecvFrom { Id = -1, Type = SCALE_CONNECT_TYPE.CONNECT_ETHERNET_SERVER, WorkType = 2, Name = ipend.Address.ToString(), Port = ipend.Port };
					m_dgtCallBackRecvState(recvFrom, new RecvSate { StCode = 5, StText = STATE.StateText[5] });
				}
			}
		}

		// Async-Socket:발신
		public void OnSendCallback(IAsyncResult ar)
		{
			// StopListen, or the receive side on the peer's close (a scale that closes once it has its
			// answer), may shut this client while its send completes: nothing is left to end or close.
			try
			{
				// EndSendCallback reads RemoteEndPoint, which throws ObjectDisposedException once
				// the socket is closed; that and socket errors both end here with nothing left to
				// do.
				EndSendCallback(ar);
			}
			catch(ObjectDisposedException)
			{
			}
			catch(SocketException)
			{
			}
		}

		/// <summary>
		/// A failed EndSend closes and removes the client without any state report, unlike the
		/// receive side.
		/// </summary>
		private void EndSendCallback(IAsyncResult ar)
		{
			Socket handler		= (Socket) ar.AsyncState;
			IPEndPoint ipend	= (IPEndPoint) handler.RemoteEndPoint;
			string strKey		= string.Format("{0}_{1}", ipend.Address.ToString(), ipend.Port);
			try
			{
				handler.EndSend(ar);
			}
			catch
			{
				lock(m_mapClients)
				{
					if(m_mapClients.ContainsKey(strKey))
					{
						handler.Shutdown(SocketShutdown.Both);
						handler.Close();
						m_mapClients.Remove(strKey);
					}
				}
			}
		}
		# endregion

		#region Thread 함수
		public void ListenWorkerThread()
		{
            // The listener is built only once; later runs of this method reuse it.
            if (m_sockListen == null)
            {
                m_sockListen    = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                if (string.IsNullOrEmpty(m_strIP))
                {
                    m_sockListen.Bind(new IPEndPoint(IPAddress.Any, m_nPort));
                }
                else
                {
                    m_sockListen.Bind(new IPEndPoint(IPAddress.Parse(m_strIP), m_nPort));
                }
              
                m_sockListen.Listen(m_nSessionCt);
            }

			// The flag is checked again after each Accept, and StopListen's self-connect wakes a
			// blocked Accept so this check can run.
			while(!IsThreadStop)
			{
				Socket clientSock		= m_sockListen.Accept();
				// Once the flag is set, the socket accepted only to wake the loop fails this test
				// and is not added.
				if(clientSock.Connected && !IsThreadStop)
				{
					IPEndPoint ipend	= (IPEndPoint) clientSock.RemoteEndPoint;
					string strKey		= string.Format("{0}_{1}", ipend.Address, ipend.Port);

					lock(m_mapClients)
					{
						// The client enters the map before the accept report and its first
						// receive, so a callback or SendData for it already finds the key.
						m_mapClients.Add(strKey, clientSock);
					}
					if(m_dgtCallBackRecvState != null)
					{
						RecvFrom recvFrom	= new RecvFrom();
						recvFrom.Id			= (int) -1;
						recvFrom.Type		= SCALE_CONNECT_TYPE.CONNECT_ETHERNET_SERVER;
                        recvFrom.WorkType	= 3;
                        recvFrom.RecvSize	= 0;
						recvFrom.Name		= ipend.Address.ToString();
						recvFrom.Port		= ipend.Port;

						RecvSate recvSate	= new RecvSate();
						recvSate.StCode		= 10;
						recvSate.StText     = STATE.StateText[recvSate.StCode];

						m_dgtCallBackRecvState(recvFrom, recvSate);
					}
                    // Each client gets a StateObject of its own, with a btBuffer as long as
                    // m_arrRecvBuffer (10240 bytes) instead of the default 1024.
                    StateObject so          = new StateObject { workSocket = clientSock, btBuffer = new byte[m_arrRecvBuffer.Length] };
                    clientSock.BeginReceive(so.btBuffer,   // 데이터를 수신할 버퍼
									    0,                     // 데이터를 받을 버퍼의 시작위치
									    so.btBuffer.Length,// 지정한 시작 위치에서부터 버퍼길이
									    SocketFlags.None,      // 전송 인자
									    new AsyncCallback(OnRecvCallBack),    // 비동기 메소드 콜백
									    so);
				}
			}
		}
		#endregion

		public bool IsListen()
		{
			return m_sockListen.IsBound;
		}

		/// <summary>
		/// Returns UNDEFINED_ERROR without starting anything when the IP is empty, the port or
		/// session count is below 1, or either callback is missing. SUCCESS means only that the
		/// thread started: bind and listen run on that thread, and their failures never reach the
		/// caller.
		/// </summary>
		public int StartListen(string strIp, int nPort, int nSessionCt)
		{
			int nRet			= ERROR_CODE.UNDEFINED_ERROR;
            m_strIP             = strIp;
			m_nPort				= nPort;
			m_nSessionCt		= nSessionCt;
            if (string.IsNullOrEmpty(m_strIP) || m_nPort < 1 || m_nSessionCt < 1)
            {
                return nRet;
            }

			if(m_dgtCallBackRecvData == null || m_dgtCallBackRecvState == null)
			{
				return nRet;
			}

			// Cleared before the thread starts so its loop runs on the first check.
			IsThreadStop			= false;
			Thread thread			= new Thread(new ThreadStart(ListenWorkerThread));
			thread.Start();

			nRet = ERROR_CODE.SUCCESS;
			return nRet;
		}

		/// <summary>
		/// Connects once to the listening address and port, or loopback if no address was given, only
		/// to unblock Accept.
		/// </summary>
		private int ConnectListenSrv()
		{
            string strSvrIP         = string.IsNullOrEmpty(m_strIP) ? "127.0.0.1" : m_strIP;
            
            IPEndPoint ipend    = new IPEndPoint(IPAddress.Parse(strSvrIP), m_nPort);
            Socket sock         = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // A failed Connect throws SocketException, which passes on to StopListen's caller.
            sock.Connect(ipend);
            if (sock.Connected)
            {
                sock.Shutdown(SocketShutdown.Both);
                sock.Close();
            }
			
			return 1;
		}

		/// <summary>
		/// Order matters: the flag goes up before the self-connect so the woken Accept loop exits,
		/// and clients are closed before the listener. Returns SUCCESS only when the listener is
		/// still bound.
		/// </summary>
		public int StopListen()
		{
			int nRet			= ERROR_CODE.UNDEFINED_ERROR;
			IsThreadStop		= true;
            ConnectListenSrv();

            lock (m_mapClients)
            {
                // The map is cleared under the same lock, so receive and send callbacks that fail
                // afterwards find no key and close nothing a second time.
                foreach (Socket sock in m_mapClients.Values)
                {
                    sock.Shutdown(SocketShutdown.Both);
                    sock.Close();
                }
                m_mapClients.Clear();
            }
			if(IsListen())
			{
				m_sockListen.Close();
				nRet			= ERROR_CODE.SUCCESS;
			}
			return nRet;
		}

		public int GetKind()
		{
			return 0;
		}

		/// <summary>
		/// Has no effect here; sends go through the overload that takes a client address and port.
		/// </summary>
		public int SendData(IData iData)
		{
			return 0;
		}

		public int Close()
		{
			return 0;
		}

		public int Open()
		{
			return 0;
		}

		/// <summary>
		/// iData must be a SendData, and the cast is outside any try. Address A and port 50123
		/// select key "A_50123", and an unknown key returns UNDEFINED_ERROR. When GetSubData
		/// returns 9 and a buffer is given, that buffer is stored and sent; any other sub-data
		/// sends the stored buffer, and with none stored nothing is sent.
		/// </summary>
		public int SendData(string strClientIP, int nPort, IData iData)
		{
			int nRet			= ERROR_CODE.UNDEFINED_ERROR;
			string strKey		= string.Format("{0}_{1}", strClientIP, nPort);
			Socket handler		= null;
			lock(m_mapClients)
			{
				if(m_mapClients.ContainsKey(strKey))
				{
					handler		= m_mapClients[strKey];
				}
			}
			if(handler != null)
			{
				SendData sendData = (SendData) iData;

                int nDataType          = sendData.GetSubData();

                // Read once: answers to two clients may be sent at the same time.
                byte[] arrSend         = m_arrSendBuffer;
                if (nDataType == 9 && sendData.btBuffer != null)
                {
                    m_arrSendBuffer = arrSend = sendData.btBuffer;
                }
                    
				if(handler.Connected && arrSend != null && arrSend.Length != 0)
				{
                    // The socket is the async state so OnSendCallback can end the send and rebuild
                    // the key.
                    handler.BeginSend(arrSend, 0, arrSend.Length, SocketFlags.None, new AsyncCallback(OnSendCallback), handler);
					nRet	= ERROR_CODE.SUCCESS;
				}
			}
			return nRet;
		}
	}
}
