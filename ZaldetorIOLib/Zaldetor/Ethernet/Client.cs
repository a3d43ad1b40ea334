/*
 * Adapts an AsycSock TCP session to the ScaleDevice interface. The constructors pick scale
 * settings through GetScaleOfModel where a model is given, create or adopt the session, and
 * allocate a 10240-byte receive buffer when the base has none. The methods pass callbacks, open,
 * close, kind and send on to Session, so the parameterless constructor leaves each of them
 * returning 0 or UNDEFINED_ERROR until Session is set. Callbacks given to Client are stored on the
 * session and must be set before Open for its receive loop to use them.
 */
using System.Collections.Generic;
using System.Net.Sockets;

using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;

namespace Zaldetor.Ethernet
{
	public class Client : ScaleDevice, IConnect
	{
		# region Constant
		public new const int		Code = 4;
		public new const string		Name = "CLIENT";
		# endregion

		# region Property
		public AsycSock				Session { get; set; }
		# endregion

		public new int GetCode()
		{
			return 4;
		}

		public new string GetName()
		{
			return Name;
		}

		public byte[] arrResetData = new byte[6];
		public Client()
		{
			if(this.m_arrRecvBuffer == null)
			{
				this.m_arrRecvBuffer	= new byte[10240];
				this.m_nRecvExpectSize	= 0;
				this.m_nRecvCurSize     = 0;
			}
			this.arrTransData			= new List<IData>();
		}

        public bool useDtNutri { get; set; }

		// IConnect 형태일때
		public Client(int nId, string strIp, int nPort, int nTimeout, int nRetry)
		{
			Session = new AsycSock(nId, strIp, nPort, nTimeout, nRetry);

			if(m_arrRecvBuffer == null)
			{
				m_arrRecvBuffer		= new byte[10240];
				m_nRecvExpectSize	= 0;
				m_nRecvCurSize      = 0;
			}
			arrTransData			= new List<IData>();
		}

		// 저울 + IConnect 형태일때
		public Client(IScale objScale, IConnect objConnect)
		{
			if(objScale != null)			this.ScaleInfo	= objScale;
			// A connect object that is not an AsycSock throws InvalidCastException here.
			if(objConnect != null)		    Session			= (AsycSock) objConnect;

			if(m_arrRecvBuffer == null)
			{
				m_arrRecvBuffer		= new byte[10240];
			}
			arrTransData			= new List<IData>();
		}

		// 기종과 연결방식을 따로 설정 시 (IConnect + Scale)
		public Client(int nModel, string strVer, int nId, string strIp, int nPort)
		{
			// The model number is also cast to PROTOCOL_TYPE and used as the protocol.
			PROTOCOL_TYPE nProtocolType = (PROTOCOL_TYPE)nModel;
			GetScaleOfModel(nModel, strVer, nProtocolType);

			Session = new AsycSock(nId, strIp, nPort);

			if(m_arrRecvBuffer == null)    m_arrRecvBuffer		= new byte[10240];
			arrTransData			= new List<IData>();
		}

		public Client(int nModel, string strVer, int nId, string strIp, int nPort, int nTimeout, int nRetry)
		{
			PROTOCOL_TYPE nProtocolType = (PROTOCOL_TYPE)nModel;
			GetScaleOfModel(nModel, strVer, nProtocolType);

            Session = new AsycSock(nId, strIp, nPort, nTimeout, nRetry);

			if(m_arrRecvBuffer == null)    m_arrRecvBuffer = new byte[10240];
			arrTransData			= new List<IData>();
		}

		/// <summary>
		/// This is the only overload that takes the protocol separately from the model; strCountry
		/// defaults to empty and goes to the session's mStrCountry.
		/// </summary>
		public Client(int nModel, string strVer, int nId, string strIp, int nPort, int nTimeout, int nRetry, PROTOCOL_TYPE nProtocol, string strCountry = "")
		{
			GetScaleOfModel(nModel, strVer, nProtocol);

			Session = new AsycSock(nId, strIp, nPort, nTimeout, nRetry, strCountry);

			if(m_arrRecvBuffer == null)    m_arrRecvBuffer = new byte[10240];
			arrTransData = new List<IData>();
		}

		#region Scale 고유 함수 오버라이딩
		/// <summary>
		/// Returns 0 when the delegate or Session is null, otherwise the session's own result.
		/// </summary>
		public new int SetCallBackRecvData(SockReceiveDelegate dgtRecvData)
		{
			int nRet = 0;
			if(dgtRecvData != null && Session != null)
			{
				nRet = Session.SetCallBackRecvData(dgtRecvData);
			}
			return nRet;
		}

		public new int SetCallBackRecvState(DataReceiveDelegate dgtRecvState)
		{
			int nRet = 0;
			if(dgtRecvState != null && Session != null)
			{
				nRet = Session.SetCallBackRecvState(dgtRecvState);
			}
			return nRet;
		}

		public new bool IsOpen()
		{
			bool bRet = false;
			if(Session != null)
			{
				bRet = Session.IsOpen();
			}
			return bRet;
		}

		/// <summary>
		/// Opens only when the session is not already connected; otherwise it returns 0 without
		/// touching the session.
		/// </summary>
		public new int Open()
		{
			int nRet = 0;
			if(Session != null && !Session.IsOpen())	nRet = Session.Open();
			return nRet;
		}

		public new int Open(int nId, string strIp, int nPort)
		{
			int nRet = 0;
			if(Session != null && !Session.IsOpen())    nRet = Session.Open(nId, strIp, nPort);
			return nRet;
		}

		// RS-232C과의 호환성을 맞추기 위한 포트 안맞는 함수
		public new int Open(int nId, string strPort, int nBaudrate, int nParity)
		{
			// Returns 0 and opens nothing.
			return 0;
		}

		public new int Close()
		{
			int nRet = 0;
			// Closes only a connected session, so a socket that is still mid-connect is left
			// alone.
			if(IsOpen()) nRet = Session.Close();
			return nRet;
		}

		public new int	GetKind()
		{
			int nRet = 0;
			// Reports the session's code, 1 for AsycSock, rather than a kind of its own.
			if(Session != null)	nRet = Session.GetCode();
			return nRet;
		}

        public override int SendData(IData iData)
		{
			int nRet = ERROR_CODE.UNDEFINED_ERROR;
			if(Session != null)
			{
                nRet = Session.SendData(iData);
			}
			return nRet;
		}
		#endregion
	}
}
