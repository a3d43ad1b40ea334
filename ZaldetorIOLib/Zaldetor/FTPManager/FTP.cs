/*
 * Moves files between this machine and a scale's FTP server by uploading, downloading or deleting
 * them. SendDataToScale picks the action from a work type and builds the target folder from the
 * data's type. Each transfer opens its own FtpWebRequest or WebClient, so no connection is kept
 * between calls. Results come back through the two stored callbacks, and m_recvFrom identifies the
 * scale in each report. Open fills m_recvFrom and calls the state callback, so
 * SetCallBackRecvState must be called before Open.
 */
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Zaldetor.FTPManager
{
    public class FTP : IConnect
    {
        /// <summary>
        /// The one value returned by both GetKind and GetCode, and written into m_recvFrom.Type by
        /// Open.
        /// </summary>
        public const int Code = 3;
        public const string Name = "FTP";

        public int Model { get; set; }
        public int ID { get; set; }
        public int Port { get; set; }
        public string IP { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string mStrCountry { get; set; }
        
        /// <summary>
        /// Shared by every callback this class raises; Open fills its identity fields and the
        /// download completion handler overwrites RecvSize.
        /// </summary>
        private RecvFrom m_recvFrom = new RecvFrom();
        private SockReceiveDelegate m_dgtCallBackRecvData;
        private DataReceiveDelegate m_dgtCallBackRecvState;
        private static readonly string VIDEO_PATH = "/movie";
        private static readonly string PLU_IMAGE_PATH = "/image";
        private static readonly string CATEGORY_IMAGE_PATH = "/category_image";

        
        public FTP( int nModel, int nId, string strIp, int nPort, string strUser, string strPw, string strCountry = "" )
        {
            this.Model = nModel;
            this.ID = nId;
            this.IP = strIp;
            this.Port = nPort;
            this.UserID = strUser;
            this.Password = strPw;
            this.mStrCountry = strCountry;
        }

        /// <summary>
        /// Stores the delegate and returns 1; a null argument returns 0 and leaves any earlier
        /// delegate in place.
        /// </summary>
        public int SetCallBackRecvData(SockReceiveDelegate dgtRecvData)
        {
            int nResult = 0;
            
            if ( dgtRecvData != null )
            {
                m_dgtCallBackRecvData = dgtRecvData;
                nResult = 1;
            }

            return nResult;
        }

        public int SetCallBackRecvState(DataReceiveDelegate dgtRecvState)
        {
            int nResult = 0;
            if ( dgtRecvState != null )
            {
                m_dgtCallBackRecvState = dgtRecvState;
                nResult = 1;
            }

            return nResult;
        }

        public int GetKind()
        {
            return Code;
        }

        public int GetCode()
        {
            return Code;
        }

        public string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Always false, because no session is held open; each transfer creates its own request.
        /// </summary>
        public bool IsOpen()
        {        
            return false;
        }

        public int Close()
        {
            return 1;
        }

        /// <summary>
        /// Reports state code 4 and stamps the scale's id, IP, port and type into m_recvFrom so
        /// that later transfer callbacks identify this scale. It throws if no state callback was
        /// set.
        /// </summary>
        public int Open()
        {
            RecvSate recvState = new RecvSate();
            recvState.StCode = 4;
            recvState.StText = STATE.StateText[recvState.StCode];

            m_recvFrom.Id = ID;
            m_recvFrom.Name = IP;
            m_recvFrom.Port = Port;
            m_recvFrom.Type = Code;
            // Zeroed here; a finished download later sets it to 1 or -1.
            m_recvFrom.RecvSize = 0;

            this.m_dgtCallBackRecvState(m_recvFrom, recvState);

            return 1;
        }

        public int SendData(IData iData)
        {
            return 0;
        }

        /// <summary>
        /// Work type 1000 (and Scales' FILE_UPLOAD) uploads, 2000 (and Scales' RECEIVE) downloads,
        /// 5000 deletes; any other value returns 0 and does nothing.
        /// </summary>
        public int SendDataToScale(int workType, string strUri, IData iData)
        {
            int nResult = 0;

            IFilePath iFileData = iData as IFilePath;

            string strFileName = iFileData != null ? iFileData.GetFileName() : string.Empty;

            string currentUri = new UriBuilder(strUri) { Port = Port }.Uri.ToString().TrimEnd('/') + GetDestinationFolder(iData);

            switch(workType)
            {
                case 1000://W0_DATA:
                case WORK.FILE_UPLOAD:
                    nResult = PutToScale( currentUri,  strFileName);

                    break;
                case 2000://R0_DATA:
                case WORK.RECEIVE:
                    var iDestinationPath = iData as IFileDestinationPath;

                    // A download needs a local target folder, so data without IFileDestinationPath
                    // returns 0 and nothing is fetched.
                    nResult = iDestinationPath != null ? GetFromScale( currentUri,  strFileName, iDestinationPath.DestinationPath) : 0;
                    break;
                case 5000:
                    nResult = DeleteInScale(currentUri, strFileName);
                    break;
            }
            
            return nResult;
        }

        private static string GetDestinationFolder(IData data)
        {
            var result = string.Empty;

            // CategoryImage is only tested inside the Plu_image branch, so it gets the category
            // folder only when it is also a Plu_image. Any other type gets an empty folder, which
            // is the server root.
            if (data is Plu_image)
            {
                result = (data is CategoryImage) ? CATEGORY_IMAGE_PATH : PLU_IMAGE_PATH;
            }
            else if (data is MovieFile || data is SlideShow)
            {
                result = VIDEO_PATH;
            }

            return result;
        }

        #region MyRegion

        /// <summary>
        /// Returns 0 at once if the local file is missing. Otherwise it starts the upload and
        /// returns without waiting, and EndGetStreamCallback and EndGetResponseCallback report the
        /// result.
        /// </summary>
        private int PutToScale(string strUri, string strFileLocation)
        {
            int nResult = 0;

            FtpState state = new FtpState();

            if ( !File.Exists( strFileLocation ) )
            {
                return nResult;
            }

            // Only the file name is kept, so the local directory never appears on the server.
            string tempUri = strUri + "/" + Path.GetFileName( strFileLocation );

            FtpWebRequest request = (FtpWebRequest)WebRequest.Create( tempUri );

            /* Use binary mode to return non-readable type file. */
            request.UseBinary = true;
            request.Timeout = 3000;

            /* Set put file method. */
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new System.Net.NetworkCredential( UserID, Password );

            /* Store reference of request and file name. */
            state.Request = request;
            state.FileName = strFileLocation;
            /*
             * Start an asynchronous request to get the put stream
             * -- see EndGetStreamCallback for continuing processing.
             */
            request.BeginGetRequestStream( new AsyncCallback( EndGetStreamCallback ), state );

            if( state.OperationException == null )
            {
                nResult = 1;
            }
            return nResult;
        }

        /// <summary>
        /// Returns 0 without a callback if the name is empty, if the size probe cannot connect
        /// (after reporting -1002), or if the delete fails. On success it calls the data callback
        /// and returns 1.
        /// </summary>
        private int DeleteInScale( string strUri, string strFileName )
        {
            int nResult = 0;

            if ( string.IsNullOrEmpty( strFileName ) )
            {
                return nResult;
            }

            FtpState state = new FtpState();

            string strFullUri = strUri + "/" + Path.GetFileName( strFileName );

            FtpWebRequest request = (FtpWebRequest)WebRequest.Create( strFullUri );
            request.Credentials = new System.Net.NetworkCredential( UserID, Password );

            request.Timeout = 1000;

            try
            {
                // The size probe only separates an unreachable server from other errors. Any
                // WebException except ConnectFailure falls through to the delete attempt.
                request.Method = WebRequestMethods.Ftp.GetFileSize;

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.Close();
            }
            catch (WebException ex)
            {
                RecvSate recvState = new RecvSate();

                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    recvState.StCode = -1002;
                    recvState.StText = STATE.StateText[recvState.StCode];
                        
                    this.m_dgtCallBackRecvState(m_recvFrom, recvState);
                    return nResult;
                }
            }

            try
            {
                // A new request is created because an FtpWebRequest cannot be reused once its
                // response has been fetched.
                request = (FtpWebRequest)WebRequest.Create( strFullUri );
                request.Credentials = new System.Net.NetworkCredential( UserID, Password );

                request.Method = WebRequestMethods.Ftp.DeleteFile;
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();
                response.Close();
            }
            catch
            {
                // The file was not removed (missing, or refused): 0, and no callback.
                return nResult;
            }
            m_dgtCallBackRecvData(m_recvFrom, null);
            nResult = 1;
            return nResult;
        }

        /// <summary>
        /// Returns 1 both for an empty name and once the download has been started. Only a
        /// synchronous exception gives 0, and the actual outcome arrives later in
        /// DownloadFileCompleted.
        /// </summary>
        private int GetFromScale(string strUri, string strFileName, string strDestinationPath)
        {
            int nResult = 1;

            if (string.IsNullOrEmpty(strFileName))
            {
                return nResult;
            }

            try
            {
                using (var webClient = new WebClient())
                {
                    webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);

                    var temp = strUri + "/" + Path.GetFileName(strFileName);

                    webClient.Credentials = new System.Net.NetworkCredential( UserID, Password );

                    // The local file has the same name as the remote one and goes into
                    // strDestinationPath, which replaces any existing file there.
                    webClient.DownloadFileAsync(new Uri(temp), Path.Combine( strDestinationPath, Path.GetFileName(strFileName)));
                }
            }
            catch
            {
                nResult = 0;
            }

            return nResult;
        }

        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // RecvSize carries the download outcome to the data callback: -1 if the transfer
            // failed, 1 if it succeeded.
            m_recvFrom.RecvSize = e.Error != null ? -1 : 1;



            m_dgtCallBackRecvData.Invoke(m_recvFrom, null);
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        

        /// <summary>
        /// Runs on the thread that completes the request stream. The whole file is read into memory
        /// so ContentLength can be set before the stream is ended, and then the response is awaited
        /// in EndGetResponseCallback.
        /// </summary>
        private void EndGetStreamCallback( IAsyncResult ar )
        {
            FtpState state = ( FtpState )ar.AsyncState;

            try
            {
                /* Copy file to request stream. */
                byte[] fileData = File.ReadAllBytes( state.FileName );

                state.Request.ContentLength = fileData.Length;
                using( Stream requestStream = state.Request.EndGetRequestStream( ar ) )
                {
                    requestStream.Write( fileData, 0, fileData.Length );
                }

                state.Request.BeginGetResponse( new AsyncCallback( EndGetResponseCallback ), state );

            }
            // A local file that can't be read fails the upload as the server's refusal does.
            catch( Exception e )
            {
                state.OperationException = e;
                state.OperationComplete.Set();

                RecvSate recvState = new RecvSate();

                // Only a connection failure gets a specific code (-1002). Every other error keeps
                // whatever StCode the new RecvSate starts with.
                if(e is WebException && ((WebException)e).Status == WebExceptionStatus.ConnectFailure)
                {
                    recvState.StCode = -1002;
                }

                recvState.StText = STATE.StateText[recvState.StCode];

                this.m_dgtCallBackRecvState(m_recvFrom, recvState);
            }
            
        }

        /// <summary>
        /// On success it closes the response, keeps the server's status text, signals completion
        /// and calls the data callback. A WebException is recorded on the state and reported to the
        /// state callback, with -1002 for a connection failure.
        /// </summary>
        private void EndGetResponseCallback( IAsyncResult ar )
        {
            FtpState state = ( FtpState )ar.AsyncState;
            FtpWebResponse response = null;
            try
            {
                response = ( FtpWebResponse )state.Request.EndGetResponse( ar );
                response.Close();
                state.StatusDescription = response.StatusDescription;

                /*
                 * Signal the main application thread that 
                 * the operation is complete.
                 */
                state.OperationComplete.Set();
                m_dgtCallBackRecvData(m_recvFrom, null);
            }
            catch( WebException e )
            {
                state.OperationException = e;
                state.OperationComplete.Set();

                RecvSate recvState = new RecvSate();

                if(e.Status == WebExceptionStatus.ConnectFailure)
                {
                    recvState.StCode = -1002;
                }

                recvState.StText = STATE.StateText[recvState.StCode];
                this.m_dgtCallBackRecvState(m_recvFrom, recvState);
            }
        }

        #endregion
    }
}
