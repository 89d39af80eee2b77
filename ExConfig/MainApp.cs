/*
 * Program entry point. It initialises localisation and global settings, applies the saved or
 * system language, and then uses a named mutex so that only one instance runs. The first instance
 * shows the login form, a short splash screen and the main form. A second instance shows a warning
 * and brings the other instance's window to the front.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using Quabemex;
using Briritor.Data;

namespace ExConfig
{
	public class MainApp
	{
		public static frmMain oMain = null;
		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();

			Application.DoEvents();

			if (!Localizer.gbInit())
			{
				return;
			}

			if (!Globals.gbInit())
			{
				return;
			}

			string sUserLang = Globals.goDesktops.poGlobal.gsReadString("language", "userselected", "");
			if (Quabemex.Lib.gbNullOrEmpty(sUserLang))
			{
				sUserLang = Localizer.gsGetSystemLanguage();
			}
			Localizer.gPrepareLanguage(sUserLang);

			bool instanceCountOne = false;
			
			// instanceCountOne is true only when this call created the mutex named by
			// Globals.psLock.
			Mutex mtx = new Mutex(true, Globals.psLock, out instanceCountOne);
			if ( instanceCountOne )
			{
				ThreadExceptionHandler.gRegister();
				//// Anmeldung
				string[] pasLogin;
				Login.gGetLoginList(out pasLogin);
				if (pasLogin == null)
					return;
				using (frmLogin loForm = new frmLogin(pasLogin))
				{
					Application.Run(loForm);
					if (loForm.DialogResult != DialogResult.OK)
						return;
				}

				//Splash-Screen-Code
				frmSplash loFormSplash = new frmSplash();
				loFormSplash.gShowSplash();
				Application.DoEvents();
				// Twenty steps of 10 ms keep the splash screen visible for about 200 ms before the
				// main form is built.
				for (int i = 0; i < 20; i++)
				{
					Thread.Sleep(10);
					loFormSplash.gUpdateSplash();
					Application.DoEvents();
				}
				
				try
				{
					try
					{
						oMain = new frmMain();
						ThreadExceptionHandler.gSetMainForm(oMain);
						oMain.gInit(loFormSplash);
					}
					finally
					{
						loFormSplash.Close();
						loFormSplash.Dispose();
						loFormSplash = null;
					}
					Application.Run(oMain);
					// Keeps the mutex object reachable until the main form closes, so it is not
					// collected while the application runs.
					GC.KeepAlive(mtx);
					//// the garbage collector can't touch this
				}
				catch (Exception ex)
				{
					ThreadExceptionHandler.gbShowDialog(ex);
				}
			}
			else
			{
				Messages.MsgWarning(Localizer.gsText(1000, 223));
				Process oProc = Process.GetCurrentProcess();
				Process[] oProcs = Process.GetProcessesByName(oProc.ProcessName);
				// Only the first other process with the same name is activated; the loop returns
				// after it.
				foreach (Process oProcActual in oProcs)
				{
					if (oProcActual.Id == oProc.Id)
						continue;
					Quabemex.Lib.ShowWindow(oProcActual.MainWindowHandle, 1);
					Quabemex.Lib.SetForegroundWindow(oProcActual.MainWindowHandle);
					return;
				}
			}
		}
	}
}
