/*
 * Turns keypad work requests into outgoing byte packets and turns received bytes back into data
 * objects, choosing the handler by the work type stored on the connection. Both entry points read
 * that work type the same way: from a Client when the connection kind is eNET, from a Port when it
 * is eSERIAL. Each then switches on it and hands the language, connection and result reference to
 * the matching handler. A work type that matches no case makes either entry point return null.
 */
using Zaldetor;
using Zaldetor.Serial;
using Zaldetor.Ethernet;
using GaltaVia;
using GaltaVia.Data;


using KeyPad;
using Scale = GaltaVia;

namespace Cl5k
{
    public static class Picture
    {
         /// <summary>
         /// Builds the packet for the connection's current work type. Download, upload, upload-one,
         /// delete and delete-one each have their own builder.
         /// </summary>
         public static byte[] MakePacket(int nLanguage, IConnect scaleConnect, IData sendData, ref int nResult)
        {
            byte[] btResult = null;

            // This stays 0 when the connection is neither network nor serial, so no case matches
            // and the method returns null.
            int nWorkType = 0;

            // The cast relies on GetKind agreeing with the concrete type. A connection reporting
            // eNET that is not a Client throws InvalidCastException here.
            if (scaleConnect.GetKind() == (int)Kind.eNET)
                nWorkType = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == (int)Kind.eSERIAL)
                nWorkType = ((Port)scaleConnect).WorkType;

            switch (nWorkType)
            {
                case (int)Scale.eWORK.eDOWN_KEYPAD:
                    btResult = Make4Download(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.eWORK.eUP_KEYPAD:
                    btResult = Make4Upload(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.eWORK.eUP_KEYPAD_ONE:
                    btResult = Make4UploadOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.eWORK.eDELETE_KEYPAD:
                    btResult = Make4Delete(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
                case (int)Scale.eWORK.eDELETE_KEYPAD_ONE:
                    btResult = Make4DeleteOne(nLanguage, scaleConnect, sendData, ref nResult);
                    break;
            }
            // This is null when the work type matched no case.
            return btResult;
        }

         /// <summary>
         /// Decodes nRecvSize bytes of btRecvBuffer for the connection's current work type, reading
         /// the work type the same way MakePacket does.
         /// </summary>
         public static IData RecvPacket(int nLanguage, IConnect scaleConnect, byte[] btRecvBuffer, int nRecvSize, ref int nResult)
        {
            IData idResult = null;

            int nWorkType = 0;

            if (scaleConnect.GetKind() == (int)Kind.eNET)
                nWorkType = ((Client)scaleConnect).WorkType;
            else if (scaleConnect.GetKind() == (int)Kind.eSERIAL)
                nWorkType = ((Port)scaleConnect).WorkType;

            // Work types share interpreters here. Download and delete-one use Interprete4Download,
            // both upload types use Interprete4Upload, and only eDELETE_KEYPAD uses
            // Interprete4Delete.
            switch (nWorkType)
            {
                case (int)Scale.eWORK.eDOWN_KEYPAD:
                case (int)Scale.eWORK.eDELETE_KEYPAD_ONE:
                    idResult = Interprete4Download(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
                case (int)Scale.eWORK.eUP_KEYPAD:
                case (int)Scale.eWORK.eUP_KEYPAD_ONE:
                    idResult = Interprete4Upload(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
                case (int)Scale.eWORK.eDELETE_KEYPAD:
                    idResult = Interprete4Delete(nLanguage, scaleConnect, btRecvBuffer, nRecvSize, ref nResult);
                    break;
            }
            // This is null when the work type matched no case, so callers must handle a null
            // result as well as a filled nResult.
            return idResult;
        }

#region Make Packet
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
#endregion

#region Interprete Packet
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
#endregion
    }
}
