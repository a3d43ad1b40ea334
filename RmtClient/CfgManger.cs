/*
 * Keeps the client's settings and saves or loads them as a plain text file with one value per
 * line. The file holds two common display values, then a scale count, then a block for each scale:
 * its IP, port, model, type and name, followed by a 9 by 14 grid of key bytes. LoadConfigFile
 * fills m_clCommon and m_lstScales, and SaveConfigFile writes them out in the same order.
 * GetScaleIndex looks a scale up in the loaded list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RmtClient
{
    /// <summary>
    /// 规定设备类型
    /// </summary>
    public enum ScaleModel
    {
        /// <summary>
        /// Later members count up from zero, so CL5200P is 1, CL5200B is 2 and CN1P is 3.
        /// </summary>
        NOTHING = 0,
        CL5200P,
        CL5200B,
        CN1P,
    }
}
namespace RmtClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// 配置管理
    /// </summary>
    public class CfgManger
    {
        /// <summary>
        /// Sets ConfigPath to the folder of the entry executable by cutting the path at its last
        /// directory separator; ConfigFile defaults to RmtClient.cfg in that folder.
        /// </summary>
        public CfgManger()
        {
            //配置文件默认路径为当前exe目录
            string theFilePath = Assembly.GetEntryAssembly().Location;
            int posction = theFilePath.LastIndexOf(Path.DirectorySeparatorChar);
            // For example, /app/bin/RmtClient.exe gives /app/bin with no trailing separator, so
            // later Path.Combine calls add one.
            ConfigPath = theFilePath.Substring(0, posction);
            ConfigFile = "RmtClient.cfg";
        }

        #region Propetys

        public string ConfigFile
        {
            get;
            set;
        }

        public string ConfigPath
        {
            get;
            set;
        }

        #endregion
            //共通配置
        public CfgCommon m_clCommon = new CfgCommon();
        //电子称配置
        public List<CfgScale> m_lstScales = new List<CfgScale>();

        #region Methods

        /// <summary>
        /// 获取指定电子称配置表的Index
        /// </summary>
        /// <param name="strIP">电子称IP</param>
        /// <param name="nPort">电子称端口</param>
        /// <returns>索引值,-1:未找到</returns>
        public int GetScaleIndex(string strIP, int nPort)
        {
            // Stays -1 when nothing matches. When IP and port are duplicated, the first matching
            // entry wins. The IP match is an exact string comparison.
            int nReturn = -1;

            for (int i = 0; i < m_lstScales.Count; i++)
            {
                CfgScale cfg = m_lstScales[i];
                if (cfg.ScaleIP == strIP && cfg.ScalePort == nPort)
                {
                    nReturn = i;
                    break;
                }
            }

            return nReturn;
        }

        /// <summary>
        /// 读取RmtClient配置文件
        /// </summary>
        /// <param name="strPath">配置文件路径，如果不存在，则采用默认值</param>
        /// <returns>读取的电子称数量</returns>
        public int LoadConfigFile(string strPath = "")
        {
            int nReturn = 0;
            string theLine = "";
            string theFilePath = "";

            // The default empty argument, or any path that does not name an existing file, falls
            // back to ConfigPath plus ConfigFile.
            if (!File.Exists(strPath))
            {
                theFilePath = Path.Combine(ConfigPath, ConfigFile);
            }
            else
            {
                theFilePath = strPath;
            }

            // When no file is found, 0 is returned and the current settings and scale list stay as
            // they were.
            if (!File.Exists(theFilePath))
            {
                return nReturn;
            }

            //配置文件/变更时
            using (StreamReader sr = new StreamReader(theFilePath))
            {
                // Reading must follow the write order in SaveConfigFile exactly. At end of file,
                // ReadLine gives null, which Convert turns into 0. Text that is not a number
                // throws FormatException.
                theLine = sr.ReadLine();
                this.m_clCommon.DispFrameCount = Convert.ToInt32(theLine);

                theLine = sr.ReadLine();
                this.m_clCommon.DispScale = Convert.ToInt32(theLine);

                theLine = sr.ReadLine();
                nReturn = Convert.ToInt32(theLine);

                // The list is cleared only after the header parses, so a bad header leaves the old
                // scales in place.
                m_lstScales.Clear();
                for (int i = 0; i < nReturn; i++)
                {
                    CfgScale cfg = new CfgScale();
                    //存储数据
                    theLine = sr.ReadLine();
                    cfg.ScaleIP = theLine;

                    theLine = sr.ReadLine();
                    cfg.ScalePort = Convert.ToInt32(theLine);

                    theLine = sr.ReadLine();
                    cfg.ScaleModel = theLine;

                    theLine = sr.ReadLine();
                    cfg.ScaleType = theLine;

                    theLine = sr.ReadLine();
                    cfg.ScaleName = theLine;

                    // Each scale uses 5 text lines plus 9 × 14 = 126 key lines, 131 in all. For
                    // example, two scales make a file of 3 + 262 = 265 lines.
                    for (int pageindex = 0; pageindex < 9; pageindex++)
                    {
                        for (int keyindex = 0; keyindex < 14; keyindex++)
                        {
                            theLine = sr.ReadLine();
                            cfg.SetKeyset(pageindex, keyindex, Convert.ToByte(theLine));
                        }
                    }
                    m_lstScales.Add(cfg);
                }

                sr.Close();
            }

            return nReturn;
        }

        public int SaveConfigFile(string strPath = "")
        {
            int nReturn = 0;
            string theFilePath = "";

            // As in LoadConfigFile, a path that does not exist yet is not created; the default
            // file is written instead.
            if (!File.Exists(strPath))
            {
                theFilePath = Path.Combine(ConfigPath, ConfigFile);
            }
            else
            {
                theFilePath = strPath;
            }

            // StreamWriter replaces any existing content of the file.
            using (StreamWriter sr = new StreamWriter(theFilePath))
            {
                //配置文件/变更时 共通区
                sr.WriteLine(Convert.ToString(this.m_clCommon.DispFrameCount));
                sr.WriteLine(Convert.ToString(this.m_clCommon.DispScale));
                sr.WriteLine(Convert.ToString(this.m_lstScales.Count));
                for (int i = 0; i < m_lstScales.Count; i++)
                {
                    CfgScale cfg = m_lstScales[i];
                    sr.WriteLine(cfg.ScaleIP);
                    sr.WriteLine(Convert.ToString(cfg.ScalePort));
                    sr.WriteLine(cfg.ScaleModel);
                    sr.WriteLine(cfg.ScaleType);
                    sr.WriteLine(cfg.ScaleName);

                    for (int pageindex = 0; pageindex < 9; pageindex++)
                    {
                        for (int keyindex = 0; keyindex < 14; keyindex++)
                        {
                            sr.WriteLine(Convert.ToString(cfg.GetKeyset(pageindex, keyindex)));
                        }
                    }
                }
                sr.Close();
            }

            // 1 is returned only after every line has been written. IO errors propagate as
            // exceptions instead.
            nReturn = 1;

            return nReturn;
        }

        #endregion
    }
}
