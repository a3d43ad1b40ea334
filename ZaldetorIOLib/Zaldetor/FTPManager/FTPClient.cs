using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using System.Collections.Generic;

namespace Zaldetor.FTPManager
{
    /// <summary>
    /// FTP 연결을 통해 Scale 과 파일을 주고받는 클라이언트 클래스
    /// </summary>
    public class FTPClient : IConnect
    {
        /// <summary>
        /// Same code as FTP.Code, so GetKind (from the session) and GetCode agree whenever a
        /// session exists.
        /// </summary>
        public const int Code = 3;
        public const string Name = "FTP";

        #region 멤버변수

        /// <summary>
        /// 작업 타입(Ex : 읽기/쓰기/삭제 등)
        /// </summary>
        public int WorkType { get; set; }
        /// <summary>
        /// 수행할 행위에 대한 데이터 ( Ex : Plu Number 등 )
        /// </summary>
        public int WorkData { get; set; }

        /// <summary>
        /// 수행할 행위와 연관된 데이터 ( Ex : Status주소, Bool True , Text 주소 등)
        /// </summary>
        public int WorkDataSub { get; set; }

        /// <summary>
        /// Most members below are only stored here, for callers that track multi-step work.
        /// </summary>
        public PROTOCOL_TYPE ProtocolType { get; set; }
        /// <summary>
        /// 통신 대상 정보 객체  ex)Plu, Text, Graphic, Macro, Set, Key
        /// </summary>
        public IScale ScaleInfo { get; set; }


        /// <summary>
        /// FTP 연결 정보 객체 
        /// </summary>
        public FTP Session { get; set; }

        public int RecvCountInOneData { get; set; }

        public int SendCountInOneData { get; set; }

        public Label_info LabelInfo { get; set; }

        public byte[] m_arrBackBuffer = null;
        public byte[] m_arrRecvBuffer;			// Scale 로부터 받는 데이터 버퍼
        public int RecvDataSize { get; set; }			// Scale 로부터 받는 버퍼 사이즈
        public int m_nRecvExpectSize;
        public int m_nRecvCurSize;

        /// <summary>
        /// Scale 로부터 더 받을 데이터가 남아있는지 판단
        /// true : 더 존재
        /// false: 더 이상 없음.
        /// </summary>
        public bool IsRecvRemain { get; set; }

        /// <summary>
        /// Scale 로 보낼 더이상 보낼 데이터가 없는지 판단.
        /// false : 더 없음.
        /// true : 더 존재.
        /// </summary>
        public bool IsSendRemain { get; set; }
        /// <summary>
        /// Macro, Key, Set Data_Write 및 PLU Image 다운로드 작업시 Step.
        /// </summary>
        public int CountOnMultiSend;

        public SendData BackupSendData { get; set; }
        #endregion

        #region
        public int LastUploadNo;

        public List<IData> arrTransData = new List<IData>();
        #endregion

        #region 생성자
        /// <summary>
        /// Scale 통신의 모듈 객체 생성자.
        /// </summary>
        public FTPClient()
        {
            // A new object always has a null buffer, so this block always allocates 10240 bytes.
            if (this.m_arrRecvBuffer == null)
            {
                this.m_arrRecvBuffer = new byte[10240];
                this.m_nRecvExpectSize = 0;
                this.m_nRecvCurSize = 0;
            }
        }

        /// <summary>
        /// Scale 통신을 하기 위한 초기 파라메타 설정용 생성자
        /// </summary>
        /// <param name="objScale">LBxx, Dpbxx 등의 객체</param>
        /// <param name="objConnect">FTP 연결 객체</param>
        public FTPClient( IScale objScale, IConnect objConnect )
        {
            if( objScale != null )
                ScaleInfo = objScale;
            if( objConnect != null )
                Session = ( FTP )objConnect;
            if( this.m_arrRecvBuffer == null )
            {
                this.m_arrRecvBuffer = new byte[10240];
                this.m_nRecvExpectSize = 0;
                this.m_nRecvCurSize = 0;
            }
        }

        /// <summary>
        /// Builds its own FTP session; SetCallBackRecvState and Open must follow before transfers,
        /// because FTP.Open and the error paths call the state callback.
        /// </summary>
        public FTPClient(int nModel, int nId, string strIP, int nPort, string strUser, string strPw, string strCountry = "")
        {
            this.Session = new FTP(nModel, nId, strIP, nPort, strUser, strPw, strCountry);
            
            if( this.m_arrRecvBuffer == null )
            {
                this.m_arrRecvBuffer = new byte[10240];
            }
        }

        #endregion

        #region IConCtect 구현 멤버함수

        /// <summary>
        /// Returns 0 when there is no session or the delegate is null, so nothing is registered.
        /// </summary>
        public int SetCallBackRecvData( SockReceiveDelegate dgtRecvData )
        {
            int nResult = 0;

            if ( dgtRecvData != null && Session != null )
                nResult = Session.SetCallBackRecvData( dgtRecvData );

            return nResult;
        }

        public int SetCallBackRecvState(DataReceiveDelegate dgtRecvState)
        {
            int nResult = 0;

            if(dgtRecvState != null && Session != null)
                nResult = Session.SetCallBackRecvState(dgtRecvState);

            return nResult;
        }

        public bool IsOpen()
        {
            bool bResult = false;

            if (Session != null)
                bResult = Session.IsOpen();

            return bResult;
        }

        /// <summary>
        /// Because FTP.IsOpen is always false, every call to Open calls Session.Open again and
        /// sends a fresh state-4 notice.
        /// </summary>
        public int Open()
        {
            int nResult = 0;

            if ( Session != null )
            {
                if ( !Session.IsOpen() )
                    nResult = Session.Open();
            }

            return nResult;
        }

        /// <summary>
        /// Always returns 0, because IsOpen is never true.
        /// </summary>
        public int Close()
        {
            int nResult = 0;

            if( IsOpen() )
            {
                nResult = Session.Close();
            }
            return nResult;
        }

        public int GetKind()
        {
            int nResult = 0;

            if( Session != null )
                nResult = Session.GetCode();

            return nResult;
        }

        public string GetName()
        {
            return Name;
        }

        public int GetCode()
        {
            return Code;
        }
        #endregion
       
        #region 메시지 전송

        /// <summary>
        /// The only overload that does anything; strUri is the scale base URI, and the data type
        /// picks the folder.
        /// </summary>
        public int SendData(int workType, string strUri, IData iData)
        {
            int nResult = 0;

            if( Session != null)
            {
                nResult = Session.SendDataToScale( workType, strUri, iData);
            }

            return nResult;
        }
        /// <summary>
        /// Always returns 0, since every transfer needs a work type and URI.
        /// </summary>
        public int SendData( IData iData )
        {
            return 0;
        }

        #endregion
    }
}
