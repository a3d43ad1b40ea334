using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GaltaVia;
using Zaldetor.Interpreter;
using GaltaVia.Data.Structure;
using Plu = GaltaVia.Data.Structure.Plu;
using GaltaVia.Data;
using Zaldetor.Ethernet;
using Zaldetor.Serial;
using Zaldetor.FTPManager;

namespace Zaldetor.ZaldetorIOLib
{
    public class Scales
    {
        // Life cycle variables
        private LibConfig m_libConfig = LibConfig.Instance;         // It has shared instance.
        private Dictionary<string, IConnect> m_mapClients = null;
        private DataReceiveDelegate m_dgtRecvToApp = null;
        private DataReceiveDelegate m_dgtStateToApp = null;
        private DtNutriDataRecvFromDBDelegate m_dgtDtNutriRecvFromDB = null;
        private int m_nLanguage = 0;
        private Form m_Application = null;//Test용 클라이언트 .Net App.(winform의 경우만 사용)

        public Scales(DataReceiveDelegate dgtRecv, DataReceiveDelegate dgtState)
        {
            // Set variables
            m_nLanguage = 0;

            // Load configuration file
            string strPath = Default.GetConfigPathName();
            m_libConfig.LoadConfigFile(strPath);

            if (m_mapClients == null)
            {
                m_mapClients = new Dictionary<string, IConnect>();
            }

            // Regist eventhandler
            m_dgtRecvToApp = dgtRecv;
            m_dgtStateToApp = dgtState;
        }


        public Scales(int nLanguage, string strConfigPath, DataReceiveDelegate dgtRecv, DataReceiveDelegate dgtState)
        {
            // Set variables
            if (strConfigPath.Length < 1)
            {
                strConfigPath = Default.GetConfigPathName();
            }
            if (nLanguage > 100)
            {
                m_nLanguage = nLanguage;
            }
            else if (nLanguage < 100 && nLanguage > 0)
            {
                m_nLanguage = Language.GetISOCode(nLanguage);
            }
            else
            {
                m_nLanguage = 0;
            }


            // Load configuration file
            m_libConfig.LoadConfigFile(strConfigPath);

            if (m_mapClients == null)
            {
                m_mapClients = new Dictionary<string, IConnect>();
            }

            // Regist eventhandler
            m_dgtRecvToApp = dgtRecv;
            m_dgtStateToApp = dgtState;
        }

        public Scales(int nLanguage, string strConfigPath, DataReceiveDelegate dgtRecv, DataReceiveDelegate dgtState, object obApp)
        {
            // Set variables
            if (strConfigPath.Length < 1)
            {
                strConfigPath = Default.GetConfigPathName();
            }
            if (nLanguage > 100)
            {
                m_nLanguage = nLanguage;
            }
            else if (nLanguage < 100 && nLanguage > 0)
            {
                m_nLanguage = Language.GetISOCode(nLanguage);
            }
            else
            {
                m_nLanguage = 0;
            }


            // Load configuration file
            m_libConfig.LoadConfigFile(strConfigPath);

            if (m_mapClients == null)
            {
                m_mapClients = new Dictionary<string, IConnect>();
            }

            // Regist eventhandler
            m_dgtRecvToApp = dgtRecv;
            m_dgtStateToApp = dgtState;
            m_Application = (Form)obApp;
        }
        public Scales(int nLanguage, string strConfigPath, DataReceiveDelegate dgtRecv, DataReceiveDelegate dgtState, DtNutriDataRecvFromDBDelegate dgtDtNutriRecvFromDB)
        {
            // Set variables
            if (strConfigPath.Length < 1)
            {
                strConfigPath = Default.GetConfigPathName();
            }
            if (nLanguage > 100)
            {
                m_nLanguage = nLanguage;
            }
            else if (nLanguage < 100 && nLanguage > 0)
            {
                m_nLanguage = Language.GetISOCode(nLanguage);
            }
            else
            {
                m_nLanguage = 0;
            }


            // Load configuration file
            m_libConfig.LoadConfigFile(strConfigPath);

            if (m_mapClients == null)
            {
                m_mapClients = new Dictionary<string, IConnect>();
            }

            // Regist eventhandler
            m_dgtRecvToApp = dgtRecv;
            m_dgtStateToApp = dgtState;
            m_dgtDtNutriRecvFromDB = dgtDtNutriRecvFromDB;
        }
        //-------------------------------------------------------------
        // Ethernet Scale를 추가하고 서버와의 Socket Connection생성
        //-------------------------------------------------------------
        public int Open(int nModel, string strVer, string strIP, int nPort, int nTimeout, int nRetry, PROTOCOL_TYPE nProtocol = PROTOCOL_TYPE.NONE, string strCountry = "")
        {
            int nResult = 0;
            if(strIP != null) strIP = strIP.Trim();
            if ((nModel < 1) || (strIP.Length < 1) || (nPort < 1) || (nTimeout < 1000))
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }
            
            strVer = strVer.Trim();
            if (string.IsNullOrEmpty(strVer) || false == VERSION.IsCorrectVersion(strVer, nModel))
            { 
                // The version field is wrong
                // Give addition chances
                strVer = GetDefaultVersion(nModel);
            }

            nResult = AddScale(nModel, strVer, strIP, nPort, nTimeout, nRetry, nProtocol, strCountry);
            if(nResult > 0) nResult = Open(strIP, nPort);

            return nResult;
        }

        //-------------------------------------------------------------
        // Serial Scale를 추가하고 COM Port를 Open함
        //-------------------------------------------------------------
        public int Open(int nModel, string strVer, string strPort, int nBaudrate, int nDataBits, int nParity, int nStopBits, int nTimeout, int nRetry, PROTOCOL_TYPE nProtocol = PROTOCOL_TYPE.NONE, string strCountry = "")
        {
            int nResult = 0;
            if(strPort != null) strPort = strPort.Trim();
            if ((nModel < 1) || (nBaudrate < 100) || (strPort.Length < 1) || (nTimeout < 100))
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            strVer = strVer.Trim();
            if (string.IsNullOrEmpty(strVer) || false == VERSION.IsCorrectVersion(strVer, nModel))
            { 
                // The version field is wrong
                // Give addition chances
                strVer = GetDefaultVersion(nModel);
            }

            nResult = AddScale(nModel, strVer, strPort, nBaudrate, nDataBits, nParity, nStopBits, nTimeout, nRetry, nProtocol, strCountry);
            if (nResult > 0) nResult = Open(strPort);

            return nResult;
        }

        //-------------------------------------------------------------
        // FTP Scale을 추가하고 FTP Server에 Connection을 생성함
        //-------------------------------------------------------------
        public int Open(int nModel, string strVer, string strIP, int nPort, string strUser, string strPw, string strCountry = "")
        {
            int nResult = 0;

            if (string.IsNullOrEmpty(strIP) || nPort < 1 || nModel < 1 || strVer == null)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            if (nModel != 7200)
            {
                nResult = (int)RESULT.ERR_NOT_INITIALIZED;
                return nResult;
            }

            if (string.IsNullOrEmpty(strVer) || false == VERSION.IsCorrectVersion(strVer.Trim(), nModel))
            {
                // The version field is wrong
                // Give addition chances
                strVer = GetDefaultVersion(nModel);
            }

            strIP = strIP.Trim();
            nResult = AddScale(nModel, strVer, strIP, nPort, strUser, strPw, strCountry);
            if(nResult > 0)
            {
                nResult = Open(strIP, nPort, strUser, strPw);
            }

            return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 IP Address에 해당하는 Ethernet scale을 Scale List에 추가함
        //-------------------------------------------------------------
        private int AddScale(int nModel, string strVer, string strIP, int nPort, int nTimeout, int nRetry, PROTOCOL_TYPE nProtocol = PROTOCOL_TYPE.NONE, string strCountry = "")
        {
            if(strIP != null) strIP = strIP.Trim();
            if ((nModel < 1) || (strVer.Length < 1) || (strIP.Length < 1) || (nPort < 1) || (nTimeout < 1000))
            {
                return (int)RESULT.ERR_NO_PARAMETER;
            }

            int nScaleId = m_mapClients.Count;
            if (nProtocol == PROTOCOL_TYPE.NONE)
            {
                nProtocol = (PROTOCOL_TYPE)nModel;
            }

            Client clClient = new Client(nModel, strVer, nScaleId, strIP, nPort, nTimeout, nRetry, nProtocol, strCountry);
            string strKey = string.Format("{0}_{1}", strIP, nPort);

            if (false == m_mapClients.ContainsKey(strKey))
            {
                clClient.SetCallBackRecvData(new SockReceiveDelegate(OnRecvFromSocket));
                clClient.SetCallBackRecvState(new DataReceiveDelegate(OnStateFromSocket));
                m_mapClients.Add(strKey, clClient);
            }

            return 1;
        }

        //-------------------------------------------------------------
        // 주어진 COM port에 해당하는 Serial scale을 Scale List에 추가함
        //-------------------------------------------------------------
        private int AddScale(int nModel, string strVer, string strPort, int nBaudrate, int DataBits, int nParity, int nStopBits, int nTimeout, int nRetry, PROTOCOL_TYPE nProtocol = PROTOCOL_TYPE.NONE, string strCountry = "")
        {
            if(strPort != null) strPort = strPort.Trim();
            if ((nModel < 1) || (strVer.Length < 1) || (strPort.Length < 1) || (nTimeout < 100))
            {
                return (int)RESULT.ERR_NO_PARAMETER;
            }

            int nScaleId = m_mapClients.Count;
            if (nProtocol == PROTOCOL_TYPE.NONE)
            {
                nProtocol = (PROTOCOL_TYPE)nModel;
            }

            Port clDevice = new Port(nModel, strVer, nScaleId, strPort, nBaudrate, DataBits, nParity, nStopBits, nTimeout, nRetry, nProtocol, strCountry);
            string strKey = string.Format("{0}_{1}", strPort, -1);

            if (false == m_mapClients.ContainsKey(strKey))
            {
                clDevice.SetCallBackRecvData(new SockReceiveDelegate(OnRecvFromSocket));
                clDevice.SetCallBackRecvState(new DataReceiveDelegate(OnStateFromSocket));
                m_mapClients.Add(strKey, clDevice);
            }

            return 1;
        }

        //-------------------------------------------------------------
        // 주어진 IP Address와 Connect Account indent에 해당하는 FTP Server를 FTP리스트에 추가함
        //-------------------------------------------------------------
        private int AddScale(int nModel, string strVer, string strIP, int nPort, string strUser, string strPw, string strCountry = "")
        {
            if(strIP != null) strIP = strIP.Trim();
            if ((nModel < 1) || (strVer.Length < 1) || (strIP.Length < 1) || (nPort < 1))
            {
                return (int)RESULT.ERR_NO_PARAMETER;
            }

            int nScaleId = m_mapClients.Count;

            FTPClient FtpScale = new FTPClient(nModel, nScaleId, strIP, nPort, strUser, strPw, strCountry);
            string strKey = string.Format("{0}_{1}", strIP, nPort);

            if (false == m_mapClients.ContainsKey(strKey))
            {
                FtpScale.SetCallBackRecvData(new SockReceiveDelegate(OnRecvFromSocket));
                FtpScale.SetCallBackRecvState(new DataReceiveDelegate(OnStateFromSocket));
                m_mapClients.Add(strKey, FtpScale);
            }

            return 1;
        }

        //-------------------------------------------------------------
        // 주어진 COM Port에 해당하는 Serial Scale을 List에서 삭제함
        //-------------------------------------------------------------
        private int DeleteScale(string strPort)
        {
            int nResult = 0;
			
			if(strPort != null) strPort = strPort.Trim();
            if (strPort.Length < 1)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strPort, -1);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                if (false == m_mapClients[strKey].IsOpen())
                {
                    m_mapClients.Remove(strKey);
                }
                else
                {
                    nResult = (int)RESULT.ERR_DEVICE_IS_ALREADY_OPENNED;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }
			
            return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 IP Address에 해당하는 Ethernet Scale를 List에서 삭제함
        //-------------------------------------------------------------
        private int DeleteScale(string strIP, int nPort)
        {
            int nResult = 0;
			
			if(strIP != null) strIP = strIP.Trim();
            if (strIP.Length < 1 || nPort < 1)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strIP, nPort);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                if (false == m_mapClients[strKey].IsOpen())
                {
                    m_mapClients.Remove(strKey);
                }
                else
                {
                    nResult = (int)RESULT.ERR_DEVICE_IS_ALREADY_OPENNED;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }
			
            return nResult;
        }
        //-------------------------------------------------------------
        // TestSuite사용시의 경우로 만들어진 모든 List를 삭제함
        //-------------------------------------------------------------
        private int DeleteAllOfScale()
        {
            int nResult = 0;

            string[] arrKeys = new string[m_mapClients.Count];

            m_mapClients.Keys.CopyTo(arrKeys, 0);

            foreach (string strKey in arrKeys)
            {
                if (true == m_mapClients.ContainsKey(strKey))
                {
                    m_mapClients[strKey].Close();
                    if (false == m_mapClients[strKey].IsOpen())
                    {
                        m_mapClients.Remove(strKey);
                    }
                }
            }

            if(m_mapClients.Count == 0)
            {
                nResult = (int)RESULT.SUCCESS;
            }
			
            return nResult;
        }
        //-------------------------------------------------------------
        // 주어진 Port에 해당하는 Serial Scale의 Serial Port를 Open함
        //-------------------------------------------------------------
        private int Open(string strPort)
        {
            int nResult = 0;

            if (string.IsNullOrEmpty(strPort))
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strPort, -1);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];

                if (false == clConnect.IsOpen())
                {
                    nResult = clConnect.Open();
                }
                else
                {
                    nResult = (int)RESULT.ERR_DEVICE_IS_ALREADY_OPENNED;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }

            return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 IPAddress에 해당하는 Ethernet Scale의 Server Socket와 Connection을 생성함
        //-------------------------------------------------------------
        private int Open(string strIP, int nPort)
        {
            int nResult = 0;
			
			if(strIP != null) strIP = strIP.Trim();
            if (strIP.Length < 1 || nPort < 1)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strIP, nPort);
            
            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];

                if (false == clConnect.IsOpen())
                {
                    nResult = clConnect.Open();
                }
                else
                {
                    nResult = (int)RESULT.ERR_DEVICE_IS_ALREADY_OPENNED;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }
			
            return nResult;
        }
        //-------------------------------------------------------------
        // 주어진 IIP address에 해당하는 FTP Server와 Connection을 생성함
        //-------------------------------------------------------------
        private int Open(string strIP, int nPort, string userID, string pw)
        {
            int nResult = 0;
			
			if(strIP != null) strIP = strIP.Trim();
            if (strIP.Length < 1 || nPort < 1)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strIP, nPort);
            
            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];

                if (false == clConnect.IsOpen())
                {
                    nResult = clConnect.Open();
                }
                else
                {
                    nResult = (int)RESULT.ERR_DEVICE_IS_ALREADY_OPENNED;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }
			
            return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 Port에 해당하는 Serial Port를 Close함
        //-------------------------------------------------------------
        public int Close(string strPort)
        {
            int nResult = 0;

            if (string.IsNullOrEmpty(strPort))
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strPort, -1);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];
                if (true == clConnect.IsOpen())
                {
                    if ((int)RESULT.SUCCESS == clConnect.Close())
                    {
                        m_mapClients.Remove(strKey);
                        nResult = (int)RESULT.SUCCESS;
                    }
                    else
                    {
                        nResult = (int)RESULT.ERR_FAIL_TO_CLOSE_DEVICE;
                    }
                }
                else
                {
                    m_mapClients.Remove(strKey);
                    nResult = (int)RESULT.SUCCESS;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }

            return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 IP Address에 해당하는 Ethernet Scale의 Connection Socket을 Close함
        //-------------------------------------------------------------
        public int Close(string strIP, int nPort)
        {
            int nResult = 0;
			
			if(strIP != null) strIP = strIP.Trim();
            if (strIP.Length < 1 || nPort < 1)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strIP, nPort);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];
                if (true == clConnect.IsOpen())
                {
                    if ((int)RESULT.SUCCESS == clConnect.Close())
                    {
                        m_mapClients.Remove(strKey);
                        nResult = (int)RESULT.SUCCESS;
                    }
                    else
                    {
                        nResult = (int)RESULT.ERR_FAIL_TO_CLOSE_DEVICE;
                    }
                }
                else
                {
                    m_mapClients.Remove(strKey);
                    nResult = (int)RESULT.SUCCESS;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }
			
			return nResult;
        }

        //-------------------------------------------------------------
        // Test suite에서 사용하는 경우로 리스트에 저장되어 있는 모든 IConnect와의 연결을 해제함
        //-------------------------------------------------------------
        public int CloseAllOfScale()
        {
            int nResult = 0;
            string[] arrKeys = new string[m_mapClients.Count];

            m_mapClients.Keys.CopyTo(arrKeys, 0);

            foreach (string strKey in arrKeys)
            {
                if (true == m_mapClients.ContainsKey(strKey))
                {
                    m_mapClients[strKey].Close();
                    if (false == m_mapClients[strKey].IsOpen())
                    {
                        m_mapClients.Remove(strKey);
                    }
                }
            }

            if (m_mapClients.Count == 0)
            {
                nResult = (int)RESULT.SUCCESS;
            }
			
			return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 Port에 해당하는 Serial Port의 상태를 검사함
        //-------------------------------------------------------------
        public int IsOpen(string strPort)
        {
            int nResult = 0;

            if (string.IsNullOrEmpty(strPort))
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strPort, -1);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                if (true == m_mapClients[strKey].IsOpen())
                {
                    nResult = 1;
                }
                else
                {
                    nResult = 0;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }
			
			return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 IP Address에 해당하는 Socket 특성을 검사함
        //-------------------------------------------------------------
        public int IsOpen(string strIP, int nPort)
        {
            int nResult = 0;
			
			if(strIP != null) strIP = strIP.Trim();
            if (strIP.Length < 1 || nPort < 1)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strIP, nPort);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                if (true == m_mapClients[strKey].IsOpen())
                {
                    nResult = 1;
                }
                else
                {
                    nResult = 0;
                }
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }
			
			return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 COM Port에 해당하는 Serial Scale에게 PC Command String을 전송함
        //-------------------------------------------------------------
        public int SendData(string strPort, SendData clData)
        {
            int nResult = 0;
            if (string.IsNullOrEmpty(strPort))
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strPort, -1);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                nResult = SendDataToScale(strKey, clData);
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST_IN_LIST;
            }

            return nResult;
        }

        //-------------------------------------------------------------
        // 주어진 IP Address에 해당하는 Ethernet Scale에게 PC Command String을 전송함
        //-------------------------------------------------------------
        public int SendData(string strIP, int nPort, SendData clData)
        {
            int nResult = 0;
			
			if(strIP != null) strIP = strIP.Trim();
            string strKey = string.Format("{0}_{1}", strIP, nPort);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                if (m_mapClients[strKey] is ScaleDevice)
                {
                    ((ScaleDevice)m_mapClients[strKey]).SendCountInOneStep = 0;
                }
                nResult = SendDataToScale(strKey, clData);
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST_IN_LIST;
            }
			
			return nResult;
        }

        //-------------------------------------------------------------
        // 리스트에 저장되어져 있는 IConnect에게 PC Command String을 전송함
        //-------------------------------------------------------------
        private int SendDataToScale(string strKey, SendData clData)
        {
            int nResult = 0;

            if (clData.arrData.Count == 0)
            {
                return nResult;
            }

            if (clData.CurLanguage == 0)
            {
                clData.CurLanguage = m_nLanguage;
            }

            IConnect clConnect = m_mapClients[strKey];
            int nDataCount = 0;

            if (clConnect != null)
            {
                int nLength = 0;

                switch (clConnect.GetKind())
                {
                    case (int)MODULE.NET:
                    case (int)MODULE.SERIAL:
                        ScaleDevice scale = (ScaleDevice)clConnect;
                        if ((0 == scale.CountOnMultiSend) || ((int)WORK.STEP_WORK == clData.WorkType))
                        {
                            scale.WorkType = clData.WorkType;
                            scale.WorkData = clData.arrData[scale.CountOnMultiSend].GetCode();
                            scale.WorkDataSub = clData.GetSubData();
                            scale.BackupSendData = clData;
                            SendData clTemp = new SendData();
                            CopyDataToTemp(scale.WorkData, ref clTemp, ref clData);
                            scale.TempData = clTemp;

                            if ((int)WORK.RECEIVE == clData.WorkType || (int)WORK.RECEIVE_EX == clData.WorkType || (int)WORK.UPLOAD == scale.WorkType || (int)WORK.UPLOAD_ALL == scale.WorkType)
                            {
                                scale.BackupUploadData = clData;
                            }
                        }

                        scale.TotalSendCount = 0;
                        scale.SendStep = 0;
                        scale.SendCountInOneData = 0;
                        scale.RecvCountInOneData = 0;
                        scale.RecvDataSize = 0;
                        scale.IsSendRemain = false;
                        scale.IsRecvRemain = false;
                        scale.LabelInfo = null;

                        if (
                            ((clData.WorkType == (int)WORK.STEP_WORK) ||
                             (clData.WorkType == (int)WORK.RECEIVE) ||
                             (clData.WorkType == (int)WORK.RECEIVE_EX) ||
                             (clData.WorkType == (int)WORK.UPLOAD))
                             && (clData.arrData.Count > 1)
                           )
                        {
                            nDataCount = scale.CountOnMultiSend;
                        }

                        Array.Clear(scale.m_arrRecvBuffer, 0, scale.m_arrRecvBuffer.Length);
                        scale.m_nRecvCurSize = 0;
                        scale.m_nRecvExpectSize = 0;

                        if (clData.ProtocolType != PROTOCOL_TYPE.NONE)
                        {
                            scale.ProtocolType = clData.ProtocolType;
                        }

                        switch (scale.ProtocolType)
                        {
                            case PROTOCOL_TYPE.P3000:
                            case PROTOCOL_TYPE.P5000:
                            case PROTOCOL_TYPE.P5200:
                            case PROTOCOL_TYPE.P5210:
                            case PROTOCOL_TYPE.P5500:
                            case PROTOCOL_TYPE.P6000:
                            case PROTOCOL_TYPE.P7000:
                            case PROTOCOL_TYPE.P7200:
                                LibCl5k libCl5k = new LibCl5k(m_libConfig);
                                clData.btBuffer = libCl5k.GenerateSendData(m_nLanguage, scale, (clData.arrData[nDataCount]), ref nLength);
                                break;
                            case PROTOCOL_TYPE.P5010:
                                LibCl5kJr libCl5kJr = new LibCl5kJr(m_libConfig);
                                clData.btBuffer = libCl5kJr.GenerateSendData(m_nLanguage, scale, (clData.arrData[nDataCount]), ref nLength);
                                break;
                        }

                        if (nLength > 0)
                        {
                            nResult = scale.SendData(clData);
                            scale.SendCountInOneData++;
                            if ((nLength) == (int)PACKET_SIZE.Send_GroupIntegrity)
                            {
                                scale.IsSendRemain = true;
                            }
                        }
                        else
                        {
                            // An interpreter that builds nothing for the data and work type, and
                            // says nothing, has no support for it in this model.
                            nResult = (clData.btBuffer == null && nLength == 0) ? STATE.LIB_ERR_NOTSUPPORT_IN_THISMODEL : nLength;
                        }
                        break;

                    case (int)MODULE.FTP:
                        FTPClient FtpScale = (FTPClient)clConnect;
                        if ((FtpScale.CountOnMultiSend == 0) || ((int)WORK.STEP_WORK == clData.WorkType) || ((int)WORK.FILE_UPLOAD == clData.WorkType))
                        {
                            FtpScale.WorkType = clData.WorkType;
                            FtpScale.BackupSendData = clData;
                            FtpScale.WorkData = clData.arrData[FtpScale.CountOnMultiSend].GetCode();
                            FtpScale.WorkDataSub = clData.GetSubData();
                        }

                        FtpScale.SendCountInOneData = 0;
                        FtpScale.RecvCountInOneData = 0;
                        FtpScale.RecvDataSize = 0;
                        FtpScale.IsSendRemain = false;
                        FtpScale.IsRecvRemain = false;
                        FtpScale.LabelInfo = null;

                        if (
                           ((clData.WorkType == (int)WORK.STEP_WORK) ||
                            (clData.WorkType == (int)WORK.FILE_UPLOAD) ||
                            (clData.WorkType == (int)WORK.RECEIVE))
                            && (clData.arrData.Count > 1)
                          )
                        {
                            nDataCount = FtpScale.CountOnMultiSend;
                        }

                        Array.Clear(FtpScale.m_arrRecvBuffer, 0, FtpScale.m_arrRecvBuffer.Length);
                        FtpScale.m_nRecvCurSize = 0;
                        FtpScale.m_nRecvExpectSize = 0;

                        string strUri = GetFtpUri(FtpScale);
                        if(strUri.Length > 0)
                        {
                            IData clDataScale = null;
                            if ((clData.arrData != null) && (clData.arrData.Count == 1) && (clData.arrData[0] is KeyV2RecvData))
                            {
                                Plu_image clPlu = ((clData.arrData[0] as KeyV2RecvData).GetData(KeyV2RecvData.ReceiveType.PLU_IMAGE_V2) as ISeq).GetSeqData(FtpScale.CountOnMultiSend) as Plu_image;

                                if (clPlu != null)
                                {
                                    clDataScale = clPlu;
                                }
                            }
                            else
                            {
                                clDataScale = clData.arrData[nDataCount];
                            }

                            nResult = FtpScale.SendData(clData.WorkType, strUri, clDataScale);
                            FtpScale.SendCountInOneData++;
                        }

                        break;
                }
            }

            return nResult;
        }

        //-------------------------------------------------------------
        // Multi Step Upload시에 이전에 Upload한 Count까지 새로운 SendData구조체에 연장시켜줌
        //-------------------------------------------------------------
        private int CopyDataToTemp(int nDataType, ref SendData TempData, ref SendData OriginData)
        {
            int nCount = 0, i = 0;
            TempData = new SendData();

            nCount = OriginData.arrData.Count;
            TempData.WorkType = OriginData.WorkType;
            IData[] clDataList = new SendData[nCount];
            clDataList = OriginData.arrData.ToArray();
            
            for (i = 0; i < nCount; i++)
            {
                TempData.arrData.Add(clDataList[i]);
            }

            return 1;
        }

        //-------------------------------------------------------------
        // 다른 Scale에게 SendData와 RbtData를 전송하여 재부팅을 하도록 함
        //-------------------------------------------------------------
        private int RebootScale(RecvFrom clRecvFrom)
        {
            int nResult = 0;
            string strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];

                SendData clData = new SendData();
                clData.WorkType = (int)WORK.STEP_WORK;

                Reboot_scale rbt = new Reboot_scale();
                clData.arrData.Add(rbt);

                nResult = SendDataToScale(strKey, clData);
            }

            return nResult;
        }

        //-------------------------------------------------------------
        // 다른 Scale과 Ethernet소켓 또는 Serial Port의 연결을 해제함
        //-------------------------------------------------------------
        private int CloseScale(RecvFrom clRecvFrom)
        {
            int nResult = 0;
            string strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];
                switch (clConnect.GetKind())
                {
                    case (int)MODULE.NET:
                        Close(clRecvFrom.Name, clRecvFrom.Port);
                        break;

                    case (int)MODULE.FTP:
                        Close(clRecvFrom.Name, clRecvFrom.Port);
                        break;

                    case (int)MODULE.SERIAL:
                        Close(clRecvFrom.Name);
                        break;
                }
            }

            return nResult;
        }

        private int SetConnectFlag(string strIP, int nPort, bool blState)
        {
            int nResult = 0;
			
			if(strIP != null) strIP = strIP.Trim();
            if (strIP.Length < 1 || nPort < 1)
            {
                nResult = (int)RESULT.ERR_NO_PARAMETER;
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", strIP, nPort);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                IConnect clConnect = m_mapClients[strKey];
            }
            else
            {
                nResult = (int)RESULT.ERR_DEVICE_IS_NOT_EXIST;
            }

            return nResult;
        }

        //-------------------------------------------------------------
        // 해당 FTP Client 서버 Scale의 IP Address를 이용하여 INI file에 지정된 Uri를 만듦
        //-------------------------------------------------------------
        private string GetFtpUri(FTPClient FtpScale)
        {
            /*
             * IF THE IP Address is "192.168.1.100"
             * SP-700-D:    "ftp://192.168.1.100"
             */
            string strIP = string.Empty;
            CommonFunction.GetNoneZeroIP(FtpScale.Session.IP, ref strIP);
            return string.Format("ftp://{0}", strIP);
        }

        //-------------------------------------------------------------
        // Ethernet Client TCP time out이 발생하여 PC의 command를 중도에서 끊었을 때에, 이전에 전송하다가 지연된 command를 더 전송할 때에 call됨
        //-------------------------------------------------------------
        private int SendRemainData(string strKey, SendData clData)
        {
            int nResult = 0;
            if (clData.CurLanguage == 0)
            {
                clData.CurLanguage = m_nLanguage;
            }

            IConnect clConnect = m_mapClients[strKey];

            if (clConnect != null)
            {
                int nLength = 0, nDataPos = 0;

                switch (clConnect.GetKind())
                {
                    case (int)MODULE.NET:
                    case (int)MODULE.SERIAL:
                        ScaleDevice scale = (ScaleDevice)clConnect;
                        if (clData.WorkType == (int)WORK.STEP_WORK)
                        {
                            if (clData.arrData.Count > 1)
                            {
                                nDataPos = scale.CountOnMultiSend;
                            }
                        }
                        int nDataType = clData.arrData[nDataPos].GetCode();

                        Array.Clear(scale.m_arrRecvBuffer, 0, scale.m_arrRecvBuffer.Length);
                        scale.m_nRecvCurSize = 0;
                        scale.m_nRecvExpectSize = 0;

                        if (clData.ProtocolType != PROTOCOL_TYPE.NONE)
                        {
                            scale.ProtocolType = clData.ProtocolType;
                        }

                        switch (scale.ProtocolType)
                        {
                            case PROTOCOL_TYPE.P3000:
                            case PROTOCOL_TYPE.P5000:
                            case PROTOCOL_TYPE.P5200:
                            case PROTOCOL_TYPE.P5210:
                            case PROTOCOL_TYPE.P5500:
                            case PROTOCOL_TYPE.P6000:
                            case PROTOCOL_TYPE.P7000:
                            case PROTOCOL_TYPE.P7200:
                                LibCl5k libCl5k = new LibCl5k(m_libConfig);
                                clData.btBuffer = libCl5k.GenerateSendData(m_nLanguage, scale, clData.arrData[nDataPos], ref nLength);
                                break;
                            case PROTOCOL_TYPE.P5010:
                                LibCl5kJr libCl5kJr = new LibCl5kJr(m_libConfig);
                                clData.btBuffer = libCl5kJr.GenerateSendData(m_nLanguage, scale, clData.arrData[nDataPos], ref nLength);
                                break;
                        }

                        if (nLength > 0)
                        {
                            nResult = scale.SendData(clData);
                            scale.SendCountInOneData++;
                            if (scale.WorkData == 3)
                            {
                                scale.SendCountInOneStep++;
                            }
                            if ((nLength) != (int)PACKET_SIZE.Send_GroupIntegrity)
                            {
                                scale.IsSendRemain = false;
                            }
                        }
                        break;
                }
            }

            return nResult;
        }

        private IData GenerateDataStructure(int nDataType)
        {
            IData obj = null;
            switch (nDataType)
            {
                case (int)DATA_TYPE.PLU:
                    obj = new Plu();
                    break;
                case (int)DATA_TYPE.IMG:
                    obj = new Plu_ImageName();
                    break;
                case (int)DATA_TYPE.DEPARTMENT:
                    obj = new Depart();
                    break;
                case (int)DATA_TYPE.BARCODE:
                    obj = new Barcode();
                    break;
                case (int)DATA_TYPE.SYMBOL:
                    obj = new Symbol();
                    break;
                case (int)DATA_TYPE.MATRIX_GROUP:
                    obj = new Group();
                    break;
                case (int)DATA_TYPE.TARE:
                    obj = new Tare();
                    break;
                case (int)DATA_TYPE.TAX:
                    obj = new Tax();
                    break;
                case (int)DATA_TYPE.DISCOUNT:
                    obj = new Discount();
                    break;
                case (int)DATA_TYPE.NUTRIFACT:
                    obj = new Nutrition();
                    break;
                case (int)DATA_TYPE.INGREDIENT:
                    obj = new Ingredient();
                    break;
                case (int)DATA_TYPE.DT_INGREDIENT:
                    obj = new Dt_ingredient();
                    break;
                case (int)DATA_TYPE.CURRENCY:
                    obj = new Currency();
                    break;
                case (int)DATA_TYPE.PICTURE:
                    obj = new Picture();
                    break;
                case (int)DATA_TYPE.SLAUGHT:
                    obj = new Slaught();
                    break;
                case (int)DATA_TYPE.CUTTING:
                    obj = new Cutting();
                    break;
                case (int)DATA_TYPE.TRACEABILITY:
                    obj = new Traceability();
                    break;
                case (int)DATA_TYPE.ORIGIN:
                    obj = new Origin();
                    break;
                case (int)DATA_TYPE.CLERK:
                    obj = new Clerk();
                    break;
                case (int)DATA_TYPE.KTRACE:
                    obj = new KTraceability();
                    break;
                case (int)DATA_TYPE.KTRACE_SLAUGHT:
                    obj = new Ktrace_slaught();
                    break;
                case (int)DATA_TYPE.KTRACE_USE:
                    obj = new Ktrace_Use();
                    break;
                case (int)DATA_TYPE.KTRACE_PART:
                    obj = new Ktrace_Part();
                    break;
                case (int)DATA_TYPE.KTRACE_HARMFUL:
                    obj = new Ktrace_Harmful();
                    break;
                case (int)DATA_TYPE.KTRACE_GRADE: //공사원장
                    obj = new Ktrace_Grade();
                    break;
                case (int)DATA_TYPE.STORE:
                    obj = new Store();
                    break;
                case (int)DATA_TYPE.CUSTOMER:
                    obj = new Customer();
                    break;
                case (int)DATA_TYPE.SALE_MESSAGE:
                    obj = new SaleMsg();
                    break;
                case (int)DATA_TYPE.SCROLL_MESSAGE:
                    obj = new ScrollMsg();
                    break;
                case (int)DATA_TYPE.KEY:
                    obj = new Key();
                    break;
                case (int)DATA_TYPE.LABELINFO:
                    obj = new Label_info();
                    break;
                case (int)DATA_TYPE.VERSION_INFO:
                    obj = new VersionInfo();
                    break;
                case (int)DATA_TYPE.REPORT_PLU:
                    obj = new Report_plu();
                    break;
                case (int)DATA_TYPE.REPORT_SCALE:
                    obj = new Report_scale();
                    break;
                case (int)DATA_TYPE.REPORT_DEPARTMENT:
                    obj = new Report_depart();
                    break;
                case (int)DATA_TYPE.REPORT_GROUP:
                    obj = new Report_group();
                    break;
                case (int)DATA_TYPE.REPORT_HOURLY:
                    obj = new Report_hourly();
                    break;
                case (int)DATA_TYPE.REPORT_TAX:
                    obj = new Report_tax();
                    break;
                case (int)DATA_TYPE.REPORT_CLERK:
                    obj = new Report_clerk();
                    break;
                case (int)DATA_TYPE.CATEGORY_NAME:
                    obj = new CategoryName();
                    break;
                case (int)DATA_TYPE.CUSTOM_PARAMETER_OR_MENU_KEY:
                    obj = new Parameter_and_menu();
                    break;
            }

            return obj;
        }

        //-------------------------------------------------------------
        // Ethernet Client로부터 Command를 받는 Event Handler
        //-------------------------------------------------------------
        public int OnRecvFromSocket(RecvFrom clRecvFrom, byte[] arrBuffer)
        {
            int nResult = 0;

            if (null == clRecvFrom)
            {
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                ScaleDevice scale = null;
                FTPClient FtpScale = null;
                IConnect clConnect = m_mapClients[strKey];
                IData clData = null;
                PROTOCOL_TYPE nProtocolType = PROTOCOL_TYPE.NONE;
                int protocolRecvSyncState = 0;
                int nCommState = 0, nWorkData = 0;

                switch (clConnect.GetKind())
                {
                    case (int)MODULE.NET:
                    case (int)MODULE.SERIAL:
                        if (0 == arrBuffer.Length)
                        {
                            return nResult;
                        }
                        scale = (ScaleDevice)clConnect;
                        clRecvFrom.WorkType = scale.WorkType;
                        nWorkData = scale.WorkData;
                        nProtocolType = scale.ProtocolType;
                        break;
                    case (int)MODULE.FTP:
                        FtpScale = (FTPClient)clConnect;
                        clRecvFrom.WorkType = FtpScale.WorkType;
                        nWorkData = FtpScale.WorkData;
                        protocolRecvSyncState = (int)(clRecvFrom.RecvSize < 0 ? ProtocolState.PROTOCOL_SYNC_STATE_FAIL : ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS);
                        break;
                }


                switch (nProtocolType)
                {
                    case PROTOCOL_TYPE.P3000:
                    case PROTOCOL_TYPE.P5000:
                    case PROTOCOL_TYPE.P5200:
                    case PROTOCOL_TYPE.P5210:
                    case PROTOCOL_TYPE.P5500:
                    case PROTOCOL_TYPE.P6000:
                    case PROTOCOL_TYPE.P7000:
                    case PROTOCOL_TYPE.P7200:
                        LibCl5k libCl5k = new LibCl5k(m_libConfig);
                        libCl5k.SetDtNutriRecvFromDB(new DtNutriDataRecvFromDBDelegate(OnDtNutriDataFromCommManager));
                        clData = libCl5k.InterpreteRecvData(m_nLanguage, arrBuffer, clRecvFrom.RecvSize, ref clConnect, ref protocolRecvSyncState, ref nCommState);
                        break;
                    case PROTOCOL_TYPE.P5010:
                        LibCl5kJr libCl5kJr = new LibCl5kJr(m_libConfig);
                        clData = libCl5kJr.InterpreteRecvData(m_nLanguage, arrBuffer, clRecvFrom.RecvSize, ref clConnect, ref protocolRecvSyncState, ref nCommState);
                        break;
                }



                switch (protocolRecvSyncState)
                {
                    case (int)ProtocolState.PROTOCOL_SYNC_STATE_FAIL:
                    case (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS:
                        {
                            switch (clConnect.GetKind())
                            {
                                case (int)MODULE.FTP:
                                    nResult = HandleSuccessFTP(strKey, FtpScale, clRecvFrom, clData, protocolRecvSyncState);
                                    break;
                                case (int)MODULE.NET:
                                case (int)MODULE.SERIAL:
                                    nResult = HandleSucess(strKey, scale, clRecvFrom, clData, protocolRecvSyncState, nCommState, nWorkData);
                                    break;
                            }
                            break;
                        }
                    case 6:
                    case 7:
                        {
                            SendData clsend = new SendData();
                            SendData TempData = null;
                            int Workdata = 0;
                            switch (clConnect.GetKind())
                            {
                                case (int)MODULE.NET:
                                case (int)MODULE.SERIAL:
                                    scale.IsSendRemain = true;
                                    TempData = scale.TempData;
                                    Workdata = scale.BackupSendData.WorkType;
                                    break;
                            }
                            nResult = SendRemainData(strKey, TempData);

                            clsend.CommState = nCommState;
                            clsend.WorkType = Workdata;
                            clsend.arrData.Add(clData);

                            if ((int)DATA_TYPE.LABELINFO == nWorkData)
                            {
                                if (m_Application != null && m_Application.InvokeRequired == true)
                                {
                                    //DO NOT EDIT
                                    if (m_Application.InvokeRequired == true)
                                    {
                                        m_Application.Invoke(m_dgtRecvToApp, clRecvFrom, clsend);
                                    }
                                }
                                else
                                {
                                    m_dgtRecvToApp(clRecvFrom, clsend);
                                }
                            }

                            break;
                        }
                    case 8:
                        {
                            nResult = protocolRecvSyncState;
                            break;
                        }
                }
            }

            return nResult;

        }

        private int HandleSucess(string strKey, ScaleDevice scale, RecvFrom clRecvFrom, IData InterpretedData, int nResultOfParse, int nCommState, int nDataType)
        {
            int nResult = 0;
            SendData clData = new SendData();

            if (false == scale.IsSendRemain)
            {
                if (scale.BackupSendData.arrData.Count == 1 && scale.BackupSendData.arrData[0] is ISeq)
                {
                    ISeq seq = scale.BackupSendData.arrData[0] as ISeq;
                    switch (scale.WorkType)
                    {
                        case (int)WORK.STEP_WORK:
                            if (nResultOfParse == 1 && seq.IsAvailable(scale.SendCountInOneStep + 1))
                            {
                                scale.SendCountInOneStep++;
                                nResult = SendDataToScale(strKey, scale.BackupSendData);
                                clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE;
                                clData.WorkType = scale.BackupSendData.WorkType;
                                clData.arrData.Add(InterpretedData);
                            }
                            else
                            {
                                scale.SendCountInOneStep = 0;
                                clData.CommState = (int)nCommState;
                                clData.WorkType = scale.BackupSendData.WorkType;
                                clData.arrData.Add(InterpretedData);
                            }
                            break;

                        case (int)WORK.FILE_UPLOAD:
                            if (nResultOfParse == 1 && seq.IsAvailable(scale.SendCountInOneStep + 1))
                            {
                                scale.SendCountInOneStep++;
                                nResult = SendDataToScale(strKey, scale.BackupSendData);
                                clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE;
                                clData.WorkType = scale.BackupSendData.WorkType;
                                clData.arrData.Add(InterpretedData);
                            }
                            else
                            {
                                scale.SendCountInOneStep = 0;
                                clData.CommState = (int)nCommState;
                                clData.WorkType = scale.BackupSendData.WorkType;
                                clData.arrData.Add(InterpretedData);
                            }
                            break;
                        case 5001:
                            scale.SendCountInOneStep = 0;
                            clData.CommState = (int)nCommState;
                            clData.WorkType = scale.BackupSendData.WorkType;
                            clData.arrData.Add(InterpretedData);
                            break;
                        default:
                            break;
                    }
                }
                else if (scale.WorkType == (int)WORK.UPLOAD || scale.WorkType == (int)WORK.UPLOAD_ALL || ((scale.WorkType == (int)WORK.RECEIVE || scale.WorkType == (int)WORK.RECEIVE_EX) && scale.BackupUploadData.arrData.Count > 1))
                {
                    if (nCommState == -101 || nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE_MANUAL_LABELS)
                    {
                        if (nCommState != (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE_MANUAL_LABELS)
                        {
                            scale.arrTransData.Add(InterpretedData);
                        }

                        scale.CountOnMultiSend++;
                        if (IsUse4DtNutrifactData(InterpretedData))
                        {
                            Plu pluToAddNutriFact = (Plu)InterpretedData;
                            Plu pluSend = (Plu)scale.BackupUploadData.arrData[0];
                            pluSend.deptNo4DirectNutri = pluToAddNutriFact.nDepart;
                            pluSend.pluNo4DirectNutri = pluToAddNutriFact.nPLU;
                            scale.BackupUploadData.arrData[0] = pluSend;
                        }
                        nResult = SendDataToScale(strKey, scale.BackupUploadData);
                        clData.arrData.Add(InterpretedData);
                        clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE;     //지연 처리를 위해 Wait bit을 줌
                    }
                    else if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS || nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_LAST_RESPONSE)
                    {
                        clData.CommState = (int)nCommState;
                        if (scale.arrTransData.Count > 0)
                        {
                            foreach (IData idata in scale.arrTransData)
                            {
                                clData.arrData.Add(idata);
                            }
                            if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_LAST_RESPONSE)
                            {
                                clData.arrData.Add(InterpretedData);
                                clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                            }
                        }
                        else
                        {
                            clData.arrData.Add(InterpretedData);
                            if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_LAST_RESPONSE)
                            {
                                clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                            }
                            // An upload-all whose first answer is its end read an empty table: the
                            // record carries no data (it keeps only the reply's kind).
                            else if (scale.WorkType == (int)WORK.UPLOAD_ALL)
                            {
                                clData.CommState = STATE.SCALE_ERR_EMPTY;
                            }
                        }
                        clData.WorkType = scale.WorkType;

                        // 저장 List 초기화
                        scale.arrTransData.Clear();
                        scale.CountOnMultiSend = 0;
                        scale.LastUploadNo = 0;
                    }
                    else
                    {
                        clData.CommState = (int)nCommState;
                        foreach (IData idata in scale.arrTransData)
                        {
                            clData.arrData.Add(idata);
                        }
                        clData.WorkType = scale.WorkType;

                        // 저장 List 초기화
                        scale.arrTransData.Clear();
                        scale.CountOnMultiSend = 0;
                        scale.LastUploadNo = 0;
                    }
                }
                else if (scale.WorkType == (int)WORK.RECEIVE || scale.WorkType == (int)WORK.RECEIVE_EX)
                {
                    if (scale.BackupSendData.arrData.Count == 1 && scale.BackupSendData.arrData[0] is KeyV2RecvData)
                    {
                        KeyV2RecvData proc = scale.BackupSendData.arrData[0] as KeyV2RecvData;

                        switch (scale.WorkType)
                        {
                            case (int)WORK.RECEIVE:
                                if (nResultOfParse == 1)
                                {
                                    if (nCommState == -101)
                                    {
                                        switch (proc.CurrentDataType)
                                        {
                                            case KeyV2RecvData.ReceiveType.PLU:
                                            case KeyV2RecvData.ReceiveType.DEPT:
                                            case KeyV2RecvData.ReceiveType.GROUP:
                                            case KeyV2RecvData.ReceiveType.ORIGIN:
                                                scale.SendCountInOneStep++;
                                                clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE;
                                                clData.WorkType = scale.BackupSendData.WorkType;
                                                clData.arrData.Add(InterpretedData);
                                                nResult = SendDataToScale(strKey, scale.BackupSendData);
                                                break;
                                            case KeyV2RecvData.ReceiveType.PLU_IMAGE_V2:
                                                break;
                                        }
                                    }
                                    else if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONE_EMPTY)
                                    {
                                        switch (proc.CurrentDataType)
                                        {
                                            case KeyV2RecvData.ReceiveType.PLU:
                                            case KeyV2RecvData.ReceiveType.DEPT:
                                            case KeyV2RecvData.ReceiveType.GROUP:
                                            case KeyV2RecvData.ReceiveType.ORIGIN:
                                                proc.CurrentCategorySequence = 0;
                                                scale.SendCountInOneStep = 0;
                                                clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONE_EMPTY;
                                                clData.WorkType = scale.BackupSendData.WorkType;
                                                clData.arrData.Add(InterpretedData);
                                                break;
                                            case KeyV2RecvData.ReceiveType.PLU_IMAGE_V2:
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Error
                                        clData.CommState = (int)nCommState;
                                        clData.WorkType = scale.BackupSendData.WorkType;
                                        clData.arrData.Add(InterpretedData);
                                    }
                                }
                                else
                                {
                                    proc.CurrentCategorySequence = 0;
                                    scale.SendCountInOneStep = 0;
                                    clData.CommState = 0;
                                    clData.WorkType = scale.BackupSendData.WorkType;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // 저장 List 초기화
                        if ((nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS) || (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_LAST_RESPONSE))
                        {
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                        }
                        else
                        {
                            clData.CommState = (int)nCommState;
                        }
                        clData.arrData.Add(InterpretedData);
                        clData.WorkType = scale.WorkType;

                        scale.arrTransData.Clear();
                        scale.CountOnMultiSend = 0;
                        scale.LastUploadNo = 0;
                    }
                }
                else if (scale.WorkType == (int)WORK.STEP_WORK && scale.BackupSendData.arrData.Count > 1)
                {
                    scale.CountOnMultiSend++;
                    if (scale.BackupSendData.arrData.Count > scale.CountOnMultiSend && nResultOfParse == 1)
                    {
                        nResult = SendDataToScale(strKey, scale.BackupSendData);
                        if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS)
                        {
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE;
                        }
                        else
                        {
                            clData.CommState = (int)nCommState;
                        }
                        clData.arrData.Add(InterpretedData);
                    }
                    else
                    {
                        // 저장 List 초기화
                        clData.CommState = (int)nCommState;
                        clData.arrData.Add(InterpretedData);
                        scale.CountOnMultiSend = 0;
                        if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_REBOOT)
                        {
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                            nResult = RebootScale(clRecvFrom);
                        }
                        else if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_DISCONNECT)
                        {
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                            nResult = CloseScale(clRecvFrom);
                        }
                    }
                    clData.WorkType = scale.BackupSendData.WorkType;
                }
                else
                {
                    clData.CommState = (int)nCommState;
                    if (scale.BackupSendData != null)
                        clData.WorkType = scale.BackupSendData.WorkType;
                    clData.arrData.Add(InterpretedData);

                    // 저장 List 초기화
                    scale.CountOnMultiSend = 0;
                    scale.LastUploadNo = 0;
                    if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_REBOOT)
                    {
                        clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                        nResult = RebootScale(clRecvFrom);
                    }
                    else if (nCommState == (int)ProtocolState.PROTOCOL_SYNC_STATE_DISCONNECT)
                    {
                        clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                        nResult = CloseScale(clRecvFrom);
                    }
                }

                // Client app에게 callback발생시킴
                if (null != m_dgtRecvToApp)
                {
                    if (m_Application != null && m_Application.InvokeRequired == true)
                    {
                        //DO NOT EDIT
                        if (m_Application.InvokeRequired == true)
                        {
                            m_Application.Invoke(m_dgtRecvToApp, clRecvFrom, clData);
                        }
                    }
                    else
                    {
                        m_dgtRecvToApp(clRecvFrom, clData);
                        nResult = nResultOfParse;
                    }
                }
            }
            else
            {
                clData = scale.BackupSendData;
                nResult = SendRemainData(strKey, clData);
            }

            scale.IsRecvRemain = false;

            return nResult;
        }

        private bool IsUse4DtNutrifactData(IData InterpretedData)
        {
            bool bRet = false;
            int DT_NUTRI_display_setting = 400;
            int DT_NUTRI_display_lvl = getFieldLevel(DT_NUTRI_display_setting);

            if (InterpretedData is Plu && DT_NUTRI_display_lvl != (int)LEVEL.LEVEL_3)      // DT_NUTRI_display_lvl 3은 scale 지정불가
            {
                bRet = true;
            }

            return bRet;
        }

        private int getFieldLevel(int fieldId)
        {
            int levelid = (int)LEVEL.LEVEL_3;
            if (LibConfig.Instance.GetTableSchema((int)Schema_id.PLU).ContainsKey(fieldId))
            {
                levelid = LibConfig.Instance.GetFieldInfo(fieldId).nLevel;
            }
            return levelid;
        }

        private int HandleSuccessFTP(string strKey, FTPClient ftpScale, RecvFrom clRecvFrom, IData InterpretedData, int nResultOfParse)
        {
            int nResult = 0;
            SendData clData = new SendData();

            if (false == ftpScale.IsSendRemain)
            {
                bool bCallbackReady = false;

                if (ftpScale.WorkType == (int)WORK.STEP_WORK || ftpScale.WorkType == (int)WORK.FILE_UPLOAD)          // Serial protocol 5010, 5200, 5210과 동일하게 변경됨. IData 배열 중 첫 자리 데이터를 기준으로 Protocol Class 내 Retry여부를 결정함
                {
                    if (ftpScale.BackupSendData.arrData.Count > 1)
                    {
                        ftpScale.CountOnMultiSend++;
                        if (ftpScale.BackupSendData.arrData.Count > ftpScale.CountOnMultiSend && nResultOfParse == 1)
                        {
                            nResult = SendDataToScale(strKey, ftpScale.BackupSendData);
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE;
                        }
                        else
                        {
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                            ftpScale.CountOnMultiSend = 0;
                        }

                        InterpretedData = ftpScale.BackupSendData.arrData[ftpScale.CountOnMultiSend];
                        clData.arrData.Add(InterpretedData);
                        clData.WorkType = ftpScale.BackupSendData.WorkType;
                        bCallbackReady = true;
                    }
                }
                else if (ftpScale.WorkType == (int)WORK.RECEIVE || ftpScale.WorkType == (int)WORK.RECEIVE_EX)
                {
                    if (ftpScale.BackupSendData.arrData.Count == 1 && ftpScale.BackupSendData.arrData[0] is KeyV2RecvData)
                    {
                        if (nResultOfParse == 1)
                        {
                            KeyV2RecvData proc = ftpScale.BackupSendData.arrData[0] as KeyV2RecvData;

                            if (proc != null)
                            {
                                ISeq imgsc = proc.GetData(KeyV2RecvData.ReceiveType.PLU_IMAGE_V2) as ISeq;
                                if (imgsc != null && imgsc.IsAvailable(ftpScale.CountOnMultiSend + 1))
                                {
                                    ftpScale.CountOnMultiSend++;
                                    clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                                    nResult = SendDataToScale(strKey, ftpScale.BackupSendData);
                                }
                                else
                                {
                                    clData.CommState = 3;
                                    nResult = (int)RESULT.SUCCESS;
                                }
                            }
                        }
                        else
                        {
                            clData.CommState = 0;
                        }
                        InterpretedData = ftpScale.BackupSendData.arrData[0];
                        clData.arrData.Add(InterpretedData);
                        bCallbackReady = true;
                    }
                }

                if (false == bCallbackReady && (ftpScale.WorkType == (int)WORK.RECEIVE || ftpScale.WorkType == (int)WORK.RECEIVE_EX))
                {
                    if (ftpScale.BackupSendData.arrData.Count > 1)
                    {
                        ftpScale.CountOnMultiSend++;

                        clData.WorkType = ftpScale.BackupSendData.WorkType;
                        if (ftpScale.BackupSendData.arrData.Count > ftpScale.CountOnMultiSend && nResultOfParse == 1)
                        {
                            nResult = SendDataToScale(strKey, ftpScale.BackupSendData);
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_WAIT_RESPONSE;
                        }
                        else
                        {
                            clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                            ftpScale.CountOnMultiSend = 0;
                            ftpScale.LastUploadNo = 0;
                        }
                        InterpretedData = ftpScale.BackupSendData.arrData[ftpScale.CountOnMultiSend];
                        clData.arrData.Add(InterpretedData);
                        bCallbackReady = true;
                    }
                }

                if (false == bCallbackReady)
                {
                    // 일반적인 경우로 Callback
                    clData.CommState = (int)ProtocolState.PROTOCOL_SYNC_STATE_SUCCESS;
                    if (ftpScale.BackupSendData != null)
                    {
                        clData.WorkType = ftpScale.BackupSendData.WorkType;
                    }
                    InterpretedData = ftpScale.BackupSendData.arrData[0];
                    clData.arrData.Add(InterpretedData);

                    ftpScale.CountOnMultiSend = 0;
                    ftpScale.LastUploadNo = 0;
                }

                // Client app에게 callback 발생시킴
                if (null != m_dgtRecvToApp)
                {
                    if (m_Application != null && m_Application.InvokeRequired == true)
                    {
                        //DO NOT EDIT
                        if (m_Application.InvokeRequired == true)
                        {
                            m_Application.Invoke(m_dgtRecvToApp, clRecvFrom, clData);
                        }
                    }
                    else
                    {
                        nResult = (int)m_dgtRecvToApp(clRecvFrom, clData);
                    }
                }
            }
            else
            {
                clData = ftpScale.BackupSendData;
                nResult = SendRemainData(strKey, clData);
            }

            ftpScale.IsRecvRemain = false;

            return nResult;
        }


        //-------------------------------------------------------------
        // Dmu State code receive file event handler
        //-------------------------------------------------------------

        public int OnStateFromSocket(RecvFrom clRecvFrom, IData iRecvData)
        {
            int nResult = 0;

            if ((null == clRecvFrom) || (null == iRecvData))
            {
                return nResult;
            }

            string strKey = string.Format("{0}_{1}", clRecvFrom.Name, clRecvFrom.Port);

            if (true == m_mapClients.ContainsKey(strKey))
            {
                int nWorkData = 0;
                IConnect clConnect = m_mapClients[strKey];

                switch (clConnect.GetKind())
                {
                    case (int)MODULE.NET:
                    case (int)MODULE.SERIAL:
                        nWorkData = ((ScaleDevice)clConnect).WorkType;
                        break;
                    case (int)MODULE.FTP:
                        nWorkData = ((FTPClient)clConnect).WorkType;
                        break;
                }

                clRecvFrom.WorkType = nWorkData;

                // Client app에게 callback발생시킴
                if (null != m_dgtStateToApp)
                {
                    nResult = (int)m_dgtStateToApp(clRecvFrom, iRecvData);
                }

            }

            return nResult;

        }

        #region NON-CALLBACK METHODS


        public int LoadConfig(string strConfigPath)
        {
            int nResult = 0;

            m_libConfig.LoadConfigFile(strConfigPath);

            return nResult;
        }

        public int SetPluFieldUseable(List<int> arrField)
        {
            return m_libConfig.SetPluFieldUse(arrField);
        }
        public int GetPluFieldUseable(out List<int> arrField)
        {
            return m_libConfig.GetPluFieldUse(out arrField);
        }
        #endregion

        private string GetDefaultVersion(int nModel)
        {
            string strVer = "";

            switch (nModel)
            {
                case 3000:
                    strVer = "1.00.0,1.7,1";
                    break;
                case 5000:
                    strVer = "1.00.0,1.7,1";
                    break;
                case 5200:
                    strVer = "1.00.0,1.7,1";
                    break;
                case 5210:
                    strVer = "1.00.0,1.7,1";
                    break;
                case 5500:
                    strVer = "2.00.0,1.7,1";
                    break;
                case 5010:
                    strVer = String.Empty;
                    break;
                case 7000:
                    strVer = String.Empty;
                    break;
                case 7200:
                    strVer = "2.95.0,1.7,1";
                    break;
                case 15:
                    strVer = String.Empty;
                    break;
                case 16:
                    strVer = String.Empty;
                    break;
                case 17:
                    strVer = String.Empty;
                    break;
                case 200:
                    strVer = String.Empty;
                    break;
                case 210:
                    strVer = String.Empty;
                    break;
                case 100:
                    strVer = String.Empty;
                    break;
                case 6000:
                    strVer = String.Empty;
                    break;

                default:
                    strVer = String.Empty;
                    break;
            }

            return strVer;
        }

        private Dictionary<string, string> OnDtNutriDataFromCommManager(int deptNo, int pluNo)
        {
            if (m_dgtDtNutriRecvFromDB == null)
            {
                return new Dictionary<string, string>();
            }
            return m_dgtDtNutriRecvFromDB(deptNo, pluNo);
        }

    }
}
