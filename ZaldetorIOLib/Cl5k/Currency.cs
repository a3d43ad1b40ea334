/*
 * Routes each currency request and reply by the work type stored on the connection. MakePacket
 * picks a packet builder and RecvPacket picks a reply interpreter. Both read WorkType from the
 * Client when the connection kind is KIND_ETH and from the Port when it is KIND_COM. The same
 * field drives both sides, so WorkType must stay the same between building a request and handing
 * its reply to RecvPacket.
 */
using Zaldetor;
using GaltaVia;
using GaltaVia.Data;
using GaltaVia.Data.Structure;
using Zaldetor.Serial;
using Zaldetor.Ethernet;

namespace Cl5k
{
    public static class Currency
    {
        /// <summary>
        /// A connection kind other than KIND_ETH or KIND_COM leaves the work type at 0. That
        /// matches no case, so the method returns null and leaves nResult as the caller passed it.
        /// The codes 1000, 2000, 2001, 5001 and 5000 each select exactly one builder; any other
        /// code also returns null.
        /// </summary>
        public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] results = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:
                    results = Currency.Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2000:
                    results = Currency.Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 2001:
                    results = Currency.Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5001:
                    results = Currency.Make4Delete(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case 5000:
                    results = Currency.Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }

            return results;
        }

        /// <summary>
        /// The receive-side grouping differs from MakePacket. Work type 5000, which MakePacket
        /// sends to Make4DeleteOne, is read here by Interprete4Download, while 5001 goes to
        /// Interprete4Delete. 2000 and 2001 share Interprete4Upload. An unknown kind or code
        /// returns null with nResult untouched.
        /// </summary>
        public static IData RecvPacket(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            IData results = null;

            int nWorkType = 0;
            if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_ETH)
            {
                nWorkType = ((Client)scaleConnect).WorkType;
            }
            else if (scaleConnect.GetKind() == LIB_CONSTANT.KIND_COM)
            {
                nWorkType = ((Port)scaleConnect).WorkType;
            }

            switch (nWorkType)
            {
                case 1000:
                case 5000:
                    results = Currency.Interprete4Download(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
                case 2000:
                case 2001:
                    results = Currency.Interprete4Upload(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
                case 5001:
                    results = Currency.Interprete4Delete(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
            }

            return results;
        }

        public static byte[] Make4Download(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        public static byte[] Make4Upload(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        public static byte[] Make4UploadOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        public static byte[] Make4Delete(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        public static byte[] Make4DeleteOne(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            return null;
        }

        public static IData Interprete4Download(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            return new GaltaVia.Data.Structure.Depart();
        }
        public static IData Interprete4Upload(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            return new GaltaVia.Data.Structure.Depart();
        }
        public static IData Interprete4Delete(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            return new GaltaVia.Data.Structure.Depart();
        }
    }
}
