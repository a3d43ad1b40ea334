using System;

namespace Cl5k
{
    class RecvHandler
    {
        /// <summary>
        /// 5000A 응답 수신 데이터 중에서 유효한 데이터를 읽기 시작할 위치를 반환한다.
        /// </summary>
        /// <param name="btRecvData">5000A가 전송한 응답 데이터</param>
        /// <param name="nLength">수신 데이터의 길이</param>
        /// <returns>유효데이터를 읽기 시작할 위치</returns>
        public static int GetStartPosition(byte[] btRecvData, int nLength)
        {
            int nStartPosition = 0;

            if(btRecvData == null || nLength == 0)
            {
                return nStartPosition;
            }

            // Searches only the first nLength bytes. 0 means no '?' or no '.'
            // after it. For "?x.ab:c" the '.' is at 2, so the result is 3.
            int nFindPosition = Array.IndexOf(btRecvData, (byte)'?', 0, nLength);

            if(nFindPosition > -1)
            {
                // Searching from the '?' itself is harmless because '?' never matches '.'.
                nFindPosition = Array.IndexOf(btRecvData, (byte)'.', nFindPosition, nLength - nFindPosition);

                if (nFindPosition > -1)
                {
                    nStartPosition = nFindPosition + 1;
                }
            }          

            return nStartPosition;
        }

        public static int GetDataPosition(byte[] btRecvData, int nLength)
        {
            int nDataPosition = 0;

            if (btRecvData == null || nLength == 0)
            {
                return nDataPosition;
            }

            // Stays 0 when no '?'/'.' marker exists, so the ':' search then starts at the array's
            // beginning.
            int nTempPosition = 0;
            int nFindPosition = Array.IndexOf(btRecvData, (byte)'?', 0, nLength);

            if (nFindPosition > -1)
            {
                nFindPosition = Array.IndexOf(btRecvData, (byte)'.', nFindPosition, nLength - nFindPosition);

                if (nFindPosition > -1)
                {
                    nTempPosition = nFindPosition + 1;
                }
            }

            // A start equal to the array length is allowed: IndexOf then returns -1 without
            // throwing.
            if (nTempPosition > nLength)
            {
                return nDataPosition;
            }

            // For "?x.ab:c" the ':' is at 5, giving data position 6.
            nFindPosition = Array.IndexOf(btRecvData, (byte)':', nTempPosition, nLength - nTempPosition);

            if (nFindPosition > -1)
            {
                nDataPosition = nFindPosition + 1;
            }

            return nDataPosition;
        }
    }
}
