using System;
using System.Net;
using System.Threading;




namespace Zaldetor.FTPManager
{
    /// <summary>
    /// Carries one FTP upload between PutToScale and its callbacks; each upload gets its own
    /// instance, so callbacks never share state.
    /// </summary>
    public class FtpState
    {
        private ManualResetEvent wait;
        private FtpWebRequest request;
        private string fileName;
        private Exception operationException;
        private string status;
 
        public FtpState()
        {
            // Starts unsignalled; only the upload callbacks set it, on success or on a
            // failure.
            wait = new ManualResetEvent(false);
        }
 
        public ManualResetEvent OperationComplete
        {
            get { return wait; }
        }
        
        public FtpWebRequest Request
        {
            get { return request; }
            set { request = value; }
        }
 
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Stays null until a callback records a failure, so a null value can also mean the
        /// transfer is still running.
        /// </summary>
        public Exception OperationException
        {
            get { return operationException; }
            set { operationException = value; }
        }
 
        public string StatusDescription
        {
            get { return status; }
            set { status = value; }
        }
    }
}
