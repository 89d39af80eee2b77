using System.Net;

namespace Quabemex.SimpleFtp
{
	/// <summary>
	/// FTP client of a server given by its address, user and password.
	/// </summary>
	public class FtpClient
	{
		private string fsUrl;
		private string fsUser;
		private string fsPassword;
		private string fsRemotePath = "";
		private string fsMsg_CantConnect = "Can't connect to the FTP server.";

		public FtpClient(string sUrl, string sUser, string sPassword)
		{
			fsUrl = sUrl.StartsWith("ftp://") ? sUrl : "ftp://" + sUrl;
			fsUser = sUser;
			fsPassword = sPassword;
		}

		/// <summary>
		/// Folder on the server, relative to the user's root.
		/// </summary>
		public string RemotePath
		{
			get { return fsRemotePath; }
			set { fsRemotePath = value; }
		}

		/// <summary>
		/// Text shown when the login fails.
		/// </summary>
		public string psMsg_CantConnect
		{
			get { return fsMsg_CantConnect; }
			set { fsMsg_CantConnect = value; }
		}

		/// <summary>
		/// Logs in and opens RemotePath; throws (WebException) when the server refuses or cannot be
		/// reached.
		/// </summary>
		public void Login()
		{
			FtpWebRequest oRequest = (FtpWebRequest)WebRequest.Create(fsUrl.TrimEnd('/') + "/" + fsRemotePath);
			oRequest.Credentials = new NetworkCredential(fsUser, fsPassword);
			oRequest.Method = WebRequestMethods.Ftp.PrintWorkingDirectory;
			oRequest.GetResponse().Close();
		}
	}
}
