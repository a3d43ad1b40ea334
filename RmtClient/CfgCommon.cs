namespace RmtClient
{
    /// <summary>
    /// 共通配置: the settings in the head of RmtClient.cfg.
    /// </summary>
    public class CfgCommon
    {
        public int DispFrameCount
        {
            get;
            set;
        }

        /// <summary>
        /// Index in the scale list of the scale the main window shows and sends keys to.
        /// </summary>
        public int DispScale
        {
            get;
            set;
        }
    }
}
