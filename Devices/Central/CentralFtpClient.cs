/*
 * Logs in to a central FTP server with the inherited FtpClient, reporting a failed login either as
 * a warning dialog or silently as a false result.
 */
using System;
using Briritor.Data;

using Quabemex.SimpleFtp;

namespace Devices.Central
    {
    /// <summary>
    /// Represents a central FTP client.
    /// </summary>
    public class CentralFtpClient : FtpClient
        {
        /// <summary>
        /// Copied into the inherited connect-failure message by the constructor, so it must be set
        /// before a client is created to affect that client.
        /// </summary>
        public static string psMsgCannotConnectCentral;

        public CentralFtpClient(string sUrl, string sUser, string sPassword)
            : base(sUrl, sUser, sPassword)
            {
            psMsg_CantConnect = psMsgCannotConnectCentral;
            }


        public bool gbLogin()
            {
            return  gbLogin(false);
            }
        public bool gbLogin(bool bQuiet)
            {
            // default path without dir 
            RemotePath = "";

            // Any exception from Login is caught and turned into a false return; RemotePath is
            // cleared first so the login starts without a directory.
            try
                {
                Login();
                }
            catch (Exception)
                {
                if(!bQuiet)
                    Messages.MsgWarning(CApplication.poApp.poDialogOwner, psMsg_CantConnect);
                return false;
                }

            return true;
            }
        }
    }
