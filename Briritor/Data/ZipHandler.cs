/*
 * Reads and writes archives through SharpZipLib, with one password computed in the static
 * constructor and set on every input and output stream. Readers sniff the first two bytes for the
 * zip signature via gbIsZipFile and rewind. They then decompress the first entry or a named entry,
 * or, in some methods, read the raw file instead. Both writers produce single-entry archives,
 * which the first-entry readers can open again. gsLoad adds an XML step that strips comments
 * before returning the root element's markup.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Quabemex;
using ICSharpCode.SharpZipLib.Zip;

namespace Briritor.Data
{
	public class ZipHandler
	{
		/// <summary>
		/// Set once before any member runs, so archives from gSave or gSaveBytes decrypt only with
		/// this same value.
		/// </summary>
		static string	fsZipPassword;

		static ZipHandler()
		{
			fsZipPassword = Lib.StringToMD5Hash("ZIP_PASSWORD_PLACEHOLDER");
		}


		/// <summary>
		/// Returns only the first entry's text, or the whole file as text when the signature is
		/// absent. An empty archive gives null, and the finally block still closes the file.
		/// </summary>
		public static string gsLoadZipFile(string sFileName)
		{
			string sFileContent;

			FileStream sStream = new FileStream(sFileName, System.IO.FileMode.Open, FileAccess.Read);

			try
			{
				Byte[] abBuffer = new Byte[2];

				sStream.Read(abBuffer, 0, 2);

				// Rewinds so both the zip reader and the plain reader start at the sniffed bytes.
				sStream.Position = 0;

				if ( abBuffer[0] == 0x50 &&  abBuffer[1] ==  0x4B)
				{
					ZipInputStream sZipStream = new ZipInputStream(sStream);
					sZipStream.Password = fsZipPassword;
					ZipEntry sEntry = sZipStream.GetNextEntry();
					if ( sEntry == null )
						return null;
					TextReader sTextReader = new StreamReader(sZipStream);
					sFileContent = sTextReader.ReadToEnd();
				}
				else
				{
					TextReader sTextReader = new StreamReader(sStream);
					sFileContent = sTextReader.ReadToEnd();
				}
			}
			finally
			{
				sStream.Close();
			}
			return sFileContent;
		}

		/// <summary>
		/// Consumes two bytes and seeks back to 0, so the stream must be seekable. With fewer than
		/// two bytes the buffer keeps zeros and the result is false.
		/// </summary>
		public static bool gbIsZipFile(Stream oStream)
		{
			Byte[] abBuffer = new Byte[2];
			oStream.Read(abBuffer, 0, 2);
			oStream.Position = 0;
			return abBuffer[0] == 0x50 && abBuffer[1] ==  0x4B;
		}

		/// <summary>
		/// For an archive, reports the first entry's name and uncompressed size; otherwise the
		/// file's own name and length. An empty archive gives -1, and sInternalName keeps the file
		/// name.
		/// </summary>
		public static long giGetFileInfo(string sFileName, out string sInternalName)
		{
			sInternalName = sFileName;

			FileStream sStream = new FileStream(sFileName, System.IO.FileMode.Open, FileAccess.Read);

			try
			{
				if ( gbIsZipFile(sStream) )
				{
					ZipInputStream sZipStream = new ZipInputStream(sStream);
					sZipStream.Password = fsZipPassword;
					ZipEntry sEntry = sZipStream.GetNextEntry();
					if ( sEntry == null )
					{
						return -1;
					}
					sInternalName = sEntry.Name;
					return sEntry.Size;
				}
				return sStream.Length;
			}
			finally
			{
				sStream.Close();
			}
		}


		/// <summary>
		/// Leaves the caller's stream open and returns null, not plain text, when the signature is
		/// missing. A byte order mark overrides the default encoding.
		/// </summary>
		public static string gsLoadZipFileStream(Stream oStream)
		{
			if ( !gbIsZipFile(oStream) )
				return null;

			ZipInputStream sZipStream = new ZipInputStream(oStream);
			sZipStream.Password = fsZipPassword;
			ZipEntry sEntry = sZipStream.GetNextEntry();
			if ( sEntry == null )
				return null;
			TextReader sTextReader = new StreamReader(sZipStream,  System.Text.Encoding.Default ,true);
			return sTextReader.ReadToEnd();
		}


		/// <summary>
		/// Same flow as gsLoadZipFile, but text without a byte order mark decodes with
		/// Encoding.Default instead of the reader's UTF-8 default.
		/// </summary>
		public static string gsLoadZipFileAnsi(string sFileName)
		{
			string sFileContent;

			FileStream sStream = new FileStream(sFileName, System.IO.FileMode.Open, FileAccess.Read);

			try
			{
				if ( gbIsZipFile(sStream) )
				{
					ZipInputStream sZipStream = new ZipInputStream(sStream);
					sZipStream.Password = fsZipPassword;
					ZipEntry sEntry = sZipStream.GetNextEntry();
					if ( sEntry == null )
						return null;
					TextReader sTextReader = new StreamReader(sZipStream,  System.Text.Encoding.Default ,true);
					sFileContent = sTextReader.ReadToEnd();
				}
				else
				{
					TextReader sTextReader = new StreamReader(sStream,  System.Text.Encoding.Default ,true);
					sFileContent = sTextReader.ReadToEnd();
				}
			}
			finally
			{
				sStream.Close();
			}
			return sFileContent;
		}

		
		public static string gsLoadSingleFileFromZip(string sZipFile, string sFileName)
		{
			FileStream sStream = new FileStream(sZipFile, System.IO.FileMode.Open, FileAccess.Read);

			try
			{
				if ( !gbIsZipFile(sStream) )
				{
					return null;
				}

				ZipInputStream sZipStream = new ZipInputStream(sStream);
				sZipStream.Password = fsZipPassword;
				ZipEntry sEntry;
				// Entries are scanned in archive order and names must match exactly, including
				// case and any folder prefix. No match or a non-zip file gives null.
				while ( (sEntry = sZipStream.GetNextEntry() ) != null )
				{
					if ( sEntry.Name != sFileName )
						continue;

					TextReader sReader = new StreamReader(sZipStream);
					return sReader.ReadToEnd();
				}
			}
			finally
			{
				sStream.Close();
			}
			return null;
		}


		/// <summary>
		/// True only when a matching entry is found; oMemStream then holds its decompressed bytes
		/// rewound to 0, otherwise it is null.
		/// </summary>
		public static bool gbLoadSingleFileFromZip(string sZipFile, string sFileName, out MemoryStream oMemStream)
		{
			FileStream sStream = new FileStream(sZipFile, System.IO.FileMode.Open, FileAccess.Read);

			oMemStream = null;

			try
			{
				if ( !gbIsZipFile(sStream) )
				{
					return false;
				}

				ZipInputStream sZipStream = new ZipInputStream(sStream);
				sZipStream.Password = fsZipPassword;
				ZipEntry sEntry;
				while ( (sEntry = sZipStream.GetNextEntry() ) != null )
				{
					if ( sEntry.Name != sFileName )
						continue;

					// Copies until the entry ends, since a single Read may return fewer bytes than
					// asked.
					oMemStream = new MemoryStream();
					sZipStream.CopyTo(oMemStream);
					break;
				}
			}
			finally
			{
				sStream.Close();
			}

			if ( oMemStream != null )
			{
				oMemStream.Position = 0;
			}

			return oMemStream != null;
		}


		/// <summary>
		/// Loads the first entry, or the whole file when it is not an archive, into a rewound
		/// MemoryStream. It returns false only for an archive with no entries.
		/// </summary>
		public static bool gbLoadZipAsMemoryStream(string sFileName, out MemoryStream oMemStream)
		{
			FileStream sStream = new FileStream(sFileName, System.IO.FileMode.Open, FileAccess.Read);

			oMemStream = null;

			try
			{
				if ( gbIsZipFile(sStream) )
				{
					ZipInputStream sZipStream = new ZipInputStream(sStream);
					sZipStream.Password = fsZipPassword;
					ZipEntry sEntry = sZipStream.GetNextEntry();
					if ( sEntry == null )
					{
						return false;
					}
					oMemStream = new MemoryStream();
					sZipStream.CopyTo(oMemStream);
				}
				else
				{
					Byte[] abBytes = new Byte[sStream.Length];
					sStream.Read(abBytes, 0, (int)sStream.Length);
					oMemStream = new MemoryStream(abBytes);
				}
			}
			finally
			{
				sStream.Close();
			}

			if ( oMemStream != null )
			{
				oMemStream.Position = 0;
			}

			return oMemStream != null;
		}


		/// <summary>
		/// Only the root element's outer XML is returned, so the XML declaration and any nodes
		/// outside the root are dropped.
		/// </summary>
		protected static string msLoad(string sFileName)
		{
			string sFileContent = gsLoadZipFile(sFileName);

			XmlDocument sDocument = new XmlDocument();

			sDocument.LoadXml(sFileContent);
			mDeleteComments(sDocument.DocumentElement);
			return sDocument.DocumentElement.OuterXml;
		}


		public static string gsLoad(string sFileName)
		{
			return msLoad(sFileName);
		}


		public static string psZipPassword
		{
			get
			{
				return fsZipPassword;
			}
		}


        private static void mDeleteComments(XmlNode oParent)
        {
            // Walks backwards so removing a comment does not shift the indexes still to visit. For
            // children [A, comment, B] it recurses into B, removes index 1, then recurses into A.
            for (int i = oParent.ChildNodes.Count - 1; i >= 0; i--)
            {
                XmlNode sNode = oParent.ChildNodes[i];
                if (sNode.NodeType == XmlNodeType.Comment)
                    oParent.RemoveChild(sNode);
                else
                    mDeleteComments(sNode);
            }
        }


		/// <summary>
		/// Only the file-name part names the entry, so "dir/data.xml" is stored as "data.xml".
		/// File.Create overwrites any existing file.
		/// </summary>
		public static void gSaveBytes(Byte[] abBytes, string sFileName, string sInternalName)
		{
			ZipOutputStream sStream = new ZipOutputStream(File.Create(sFileName));
			try
			{
				sStream.Password = fsZipPassword;
				ZipEntry sEntry = new ZipEntry(Path.GetFileName(sInternalName));
				sStream.PutNextEntry(sEntry);
				sStream.Write(abBytes, 0, abBytes.Length);
				sStream.Finish();
			}
			finally
			{
				sStream.Close();
			}
		}


		public static void gSave(string sData, string sFileName)
		{
			ZipOutputStream sStream = new ZipOutputStream(File.Create(sFileName));
			try
			{
				sStream.Password = fsZipPassword;
				// The entry takes the output file's own name, which giGetFileInfo later reports.
				ZipEntry sEntry = new ZipEntry(Path.GetFileName(sFileName));
				sStream.PutNextEntry(sEntry);
				StreamWriter sWriter = new StreamWriter(sStream);
				sWriter.Write(sData);

				sWriter.Close();
				sStream.Finish();
			}
			finally
			{
				sStream.Close();
			}
		}


		/// <summary>
		/// Returns false with oItems null when the file is missing or any exception arises while
		/// reading.
		/// </summary>
		public static  bool  gbGetZipFileList(string sZipFileName,  out ZipItemList  oItems, bool bCheckFile )
		{
			oItems = null;
			if (!File.Exists(sZipFileName))
				return false;

			oItems = new ZipItemList();
			ZipInputStream sStream = new ZipInputStream(File.OpenRead(sZipFileName));

			try
			{
				sStream.Password = fsZipPassword;
				ZipEntry sEntry  = null;

				while ((sEntry = sStream.GetNextEntry()) != null)
				{
					// CHeck if File is OK
					if (bCheckFile)
					{
						// Reads each entry's data to its end and discards it, so a failure to
						// decompress surfaces here and fails the whole call.
						byte [] debuffer = new byte[512];
						while ( sStream.Read(debuffer, 0, debuffer.Length) > 0 ) 
						{
							;
						}
					}

					ZipItem sItem = new ZipItem();
					sItem.sFileName = sEntry.Name;
					sItem.bIsDirectory = sEntry.IsDirectory;
					sItem.bEncypted = sEntry.IsCrypted;
				 	sItem.iUnpackedSize = sEntry.Size;
					oItems.giAdd(sItem);
				}
				sStream.Close();
			}
			catch
			{
			    sStream.Close();
				oItems = null;
				return false;
			}
			return true;
		}
	}

	public class ZipItem
	{
		public string	sFileName;
		public bool		bEncypted;
		public long		iUnpackedSize;
		public bool		bIsDirectory;
	}

	public class ZipItemList : ArrayList 
	{
		public ZipItemList()
		{
		}
		
		public int giAdd(ZipItem oItem)
		{
			return Add(oItem);
		}

		/// <summary>
		/// Linear search that returns the first item with an exactly equal name, or null.
		/// </summary>
		public ZipItem  goGetZipItem(string sFileName)
		{
			foreach ( ZipItem sItem in this)
			{
                if (sItem.sFileName == sFileName)
				     return sItem;
			}
			return null;
		}
	}
}
