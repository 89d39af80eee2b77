using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Briritor.Data;

namespace Quabemex
{
    /// <summary>
    /// Expands "[%tag%]" tags through a caller-supplied handler. "[%repeater...%] ...
    /// [/%repeater...%]" blocks are emitted once per repetition.
    /// </summary>
    public class TagPreprocessor
    {
		/// <summary>
		/// For ordinary tags, sTag includes the delimiters and sParam is empty. For repeaters, sTag
		/// is csRepTag and sParam holds the options. iIndex counts repetitions from 0 and is -1
		/// outside a repeater. ptOK substitutes sText, ptUnknown leaves the tag as-is, ptEOF stops.
		/// </summary>
		public delegate eProcessTagResult EventProcessTagHandler(string sTag, string sParam, int iIndex, ref object o, out string sText, string sTargetDirForFiles);
		public enum eProcessTagResult
		{
			ptOK,
			ptUnknown,
			ptEOF
		}

		private const string csEndTagStr = "%]";
		private const string csStartTagStr = "[%";

		public const string csRepTag = "repeater";
		private const string csRepPartStartTag = csStartTagStr + csRepTag;
		private const string csRepPartBeginOfEndTag = "[/%" + csRepTag;

		private EventProcessTagHandler fmProcessTag;


		public TagPreprocessor()
		{
		}

		protected int miScanForStr(string s, int iStartPos, string sPattern)
		{
			return s.IndexOf(sPattern, iStartPos);
		}

		/// <summary>
		/// Returns the index of "[%" and sets sFoundTag through the first following "%]". Example:
		/// "ab[%x%]c" gives 2 and "[%x%]". Without a start, or without a closing after it, returns
		/// -1 with sFoundTag empty.
		/// </summary>
		protected int miScanForTag(string s, int iStartPos, ref string sFoundTag)
		{
			sFoundTag = "";
			int iRet = miScanForStr(s, iStartPos, csStartTagStr);

			if (iRet == -1)
				return iRet;

			// Searches the substring, so iRet2 is relative to the tag start; hence the length
			// iRet2 + "%]".Length.
			int iRet2 = miScanForStr(s.Substring(iRet), 0, csEndTagStr);

			if (iRet2 == -1)
				return iRet2;

			sFoundTag = s.Substring(iRet, iRet2 + csEndTagStr.Length);

			return iRet;
		}


		/// <summary>
		/// With bRepeater false the template is processed once. With true, the whole template is
		/// processed again with iIndex 0, 1, 2... until a pass has no ptOK result or the handler
		/// returns ptEOF. The handler must reach one of these, or the loop never ends.
		/// </summary>
		protected string msPreprocess(string sTemplate, bool bRepeater, object oRepeaterParam, string sTargetDirForFiles)
		{
			string s = "";
			string sTag = "";
			int iIndex = -1;

			while (true)
			{
				bool bOKOcurred = false;
				// Each pass restarts at the template start, and output accumulates across passes.
				int iCurPos = 0;

				if (bRepeater)
					iIndex++;

				// let's preprocess
				while (iCurPos < sTemplate.Length)
				{
					int iPos, iEndPos;

					// are we yet in a start tag (initial '[%')?
					iPos = miScanForTag(sTemplate, iCurPos, ref sTag);
					if (iPos == -1)
					{
						// Warning: an imcomplete tag can be found
						s += sTemplate.Substring(iCurPos, sTemplate.Length - iCurPos);
						break;
					}

					// ok, we are in a tag. Is this tag a repeater tag?
					if (sTag.StartsWith(csRepPartStartTag))
					{
						int iStartTagEndPos, iEndTagPos;

						// Ok, we are in a beginning of repeater.
						iStartTagEndPos = iPos + csRepPartStartTag.Length;

						// extracts the repeater options
						string sRepOptions = sTag.Substring(csRepPartStartTag.Length, sTag.Length
							- csRepPartStartTag.Length - csEndTagStr.Length);

						// We may receive different repeater parameter holders
						object o = oRepeaterParam;

						// ok, there are personal options for this repeater tag?
						if (sRepOptions != "")
						{
							eProcessTagResult er;
							string sText2;

							// ok, there are personal options
							// let's call the user for the type of control inside the repeater
							// remove the ':'
							sRepOptions = sRepOptions.Substring(1, sRepOptions.Length - 1);
							er = fmProcessTag(csRepTag, sRepOptions, iIndex, ref o, out sText2, sTargetDirForFiles);

							// if the repeater processor says 'repeat no more', we must finish
							if (er == eProcessTagResult.ptEOF)
								break;

							// unknown repeater: we skip its start
							if (er == eProcessTagResult.ptUnknown)
							{
								s += sTemplate.Substring(iCurPos, iPos - iCurPos);
								iCurPos = iStartTagEndPos;
								continue;
							}

							// This repeater is always OK, even if the repeated elements are not recognized
							bOKOcurred = true;
						}

						// Ok, we are in the beginning of a repeater block. Where does the block ends?
						iEndPos = iPos + sTag.Length;
						// lets search the end of the repeated block
						string sRepEndedPattern = csRepPartBeginOfEndTag;
						// The end tag must carry the same options: "[%repeater:rows%]" closes with
						// "[/%repeater:rows%]". The first match closes the block, so a repeater
						// cannot nest inside one with identical options.
						if (sRepOptions == "") sRepEndedPattern += csEndTagStr;
						else sRepEndedPattern = sRepEndedPattern + ":" + sRepOptions + csEndTagStr;

						iEndTagPos = miScanForStr(sTemplate, iEndPos, sRepEndedPattern);

						// is the end tag there where in the document?
						if (iEndTagPos == -1)
						{
							// Without an end tag, the start tag is written out unchanged and
							// scanning resumes after it.
							s += sTemplate.Substring(iCurPos, iEndPos - iCurPos);
							iCurPos = iEndPos;
						}
						else
						{
							s += sTemplate.Substring(iCurPos, (iPos - iCurPos));
							// The block body is expanded recursively as a repeater with the
							// parameter o. The start and end tags themselves are not emitted.
							s += msPreprocess(sTemplate.Substring(iEndPos, iEndTagPos - iEndPos), true, o, sTargetDirForFiles);
							// we advance the current position to the closing tag of the block
							iCurPos = iEndTagPos + sRepEndedPattern.Length;
						}

						continue;
					}

					// ok, we are in ordinary code. Let's pass the data to the selected handler
					int iEndOfTag = iPos + sTag.Length;

					// Text got so far
					string sOrdinaryText = sTemplate.Substring(iCurPos, (iPos - iCurPos));
					string sProcessedText = "";
					eProcessTagResult er2;

					if (fmProcessTag == null)
						er2 = eProcessTagResult.ptUnknown;
					else
						er2 = fmProcessTag(sTag, "", iIndex, ref oRepeaterParam, out sProcessedText, sTargetDirForFiles);

					switch (er2)
					{
						case eProcessTagResult.ptEOF:
							break;

						case eProcessTagResult.ptOK:
							// Tag procesado con éxito
							bOKOcurred = true;
							s += sOrdinaryText + sProcessedText;

							break;

						case eProcessTagResult.ptUnknown:
							// Tag desconocido. Lo ponemos en bruto sin cambios
							s += sOrdinaryText + sTag;

							break;

						default:
							break;
					}

					// ha concluido el proceso
					if (er2 == eProcessTagResult.ptEOF)
						return s;

					iCurPos = iEndOfTag;
				}

				// if we are not repeating, there is nothing left to do
				if (!bRepeater)
					break;

				// if there was not even a single repetition, we end
				if (!bOKOcurred)
					break;
			}

			return s;
		}


		// metodo de entrada
		// preprocesa el sTemplate dejando los ficheros referenciados en sDestDirName + sSubDirName
		public string gsPreprocessString(string sTemplate, string sSubDirName, string sOriginDirName, string sDestDirName,
			EventProcessTagHandler mProcessTag)
		{
			// Paths are joined by plain concatenation, so sDestDirName and sSubDirName must end
			// with a separator. The handler is kept in a field, so one instance serves one call at
			// a time.
			fmProcessTag = mProcessTag;
			if (!System.IO.Directory.Exists(sDestDirName + sSubDirName))
				System.IO.Directory.CreateDirectory(sDestDirName + sSubDirName);

			// pre-procesamos el template poniendo el path del directorio destino
			string sText = msPreprocess(sTemplate, false, null, sDestDirName + sSubDirName);

			// vemos que documentos se están usando internamente
			sText = msCopyReferencedFiles(sText, sSubDirName, sOriginDirName, sDestDirName);

			// cambiamos los "\" por "/" o no se mostraran correctamente las imágenes
			sText = sText.Replace("\\", "/");

			return sText;
		}


		/// <summary>
		/// Each quoted value after "src" (in any case) that starts with "#" is treated as a file
		/// path and rewritten to sSubDirName plus the file name.
		/// </summary>
		private static string msCopyReferencedFiles(string sHtmlText, string sSubDirName, string sOriginDirName, string sDestDirName)
		{
			// vemos los ficheros a los que hace referencia el htm lo ponemos para ellos en la carpeta correspondiente
			// buscamos todos los img src
			string sImageDir = (CInstallationDir.psExePath + CInstallationDir.csImagesDir).ToLower();

			int iIndex = 0;
			string sRet = "";
			
			while (iIndex < sHtmlText.Length)
			{
				// Buscamos la siguiente etiqueta con los dob sacs
				int iSearchIndex = sHtmlText.IndexOf("src",iIndex, StringComparison.OrdinalIgnoreCase);
				
				if(iSearchIndex<0)
				{
					sRet = sRet + sHtmlText.Substring(iIndex,(sHtmlText.Length-iIndex));
					iIndex = sHtmlText.Length;
				}
				else
				{
					// coje el inicio de las comillas
					iSearchIndex = iSearchIndex + "src".Length;

					int iDobSacStart = sHtmlText.IndexOf("\"",iSearchIndex);

					// busca el final
					if(iDobSacStart<0)
					{
						sRet = sRet + sHtmlText.Substring(iIndex,(iSearchIndex-iIndex));
						iIndex = iSearchIndex;
					}
					else
					{
						iSearchIndex = sHtmlText.IndexOf("\"",iDobSacStart+1);

						sRet = sRet + sHtmlText.Substring(iIndex,(iDobSacStart-iIndex+1));

						// no se ha cerrado, no hacemos nada
						if(iSearchIndex<0)
						{
							iIndex = iDobSacStart;
						}
						else
						{
							string sLine  = sHtmlText.Substring(iDobSacStart+1,(iSearchIndex-iDobSacStart-1));
							// si no empieza por # no lo copiamos
							if(!sLine.StartsWith("#"))
							{
								// The length includes the closing quote, so the value is copied
								// unchanged along with its quote.
								sRet = sRet + sHtmlText.Substring(iDobSacStart+1,(iSearchIndex-iDobSacStart));
								iIndex = iSearchIndex+1;
							}
							else
							{
								sLine = sLine.Substring(1);
								
								// obtenemos el nombre del fichero
								string sFileNameWithoutPath = Path.GetFileName(sLine);

								// no ponemos directorio no lo tenemos en cuenta
								if(sFileNameWithoutPath!="")
								{
									// para las imágenes que están en el directorio total creamos el directorio de la carpeta
									// donde se depositaran las imagenes
									// Create the subdirectory if it does not exist
									if (!Directory.Exists(sDestDirName + sSubDirName))
										Directory.CreateDirectory(sDestDirName+sSubDirName);


									string sSubdirnameFileName = sFileNameWithoutPath;

									// Las imágenes que están en el directorio total, no creamos el subdirectorio
									if(sLine.StartsWith(sImageDir, StringComparison.OrdinalIgnoreCase))
										sSubdirnameFileName = sLine.Substring(sImageDir.Length);

									// Nombre del archivo en el directorio destino
									string sFileDestName = sDestDirName + sSubDirName + sSubdirnameFileName;

									if(File.Exists(sLine))
									{
										// Cereamos el path de la destino y si no existe lo creamos
										string sDestPath = Path.GetDirectoryName(sFileDestName);
										
										if(!Directory.Exists(sDestPath))
											Directory.CreateDirectory(sDestPath);


										// Icons are written as PNG from the icon's bitmap, only if
										// that PNG does not already exist, and the reference is
										// changed to ".png".
										if(Path.GetExtension(sLine).ToLower()==".ico")
										{
											// Los iconos lo ponemos como png para que se vean bien
											sFileDestName = Path.ChangeExtension(sFileDestName,".png");
											sSubdirnameFileName =sSubdirnameFileName.Replace(".ico",".png");
											if(!File.Exists(sFileDestName))
											{
												Icon oIco = new Icon(sLine);
												Bitmap oBitMap =	oIco.ToBitmap();

												try
												{
													oBitMap.Save(sFileDestName, System.Drawing.Imaging.ImageFormat.Png);
												}
												finally
												{
													oBitMap.Dispose();
												}
											}
										}
										else if(!File.Exists(sFileDestName))
											File.Copy(sLine, sFileDestName);

									}

									// If the path has no file name, nothing is appended and the
									// value ends up empty.
									sRet = sRet + sSubDirName + sSubdirnameFileName;
								}

								// iIndex stays on the closing quote, so the quote is copied with
								// the next chunk.
								iIndex = iSearchIndex;
							}
						}
					}

				}
			}

			return sRet;
		}

		public string gsPreprocessFromFile(string sFileName, string sSubDirName, string sOriginDirName, string sDestDirName,
			EventProcessTagHandler mProcessTag)
		{
			TextReader oText = new StreamReader(sFileName);
			string sText = oText.ReadToEnd();
			oText.Close();

			return gsPreprocessString(sText, sSubDirName, sOriginDirName, sDestDirName, mProcessTag);
		}

		/// <summary>
		/// Creates in sDstDir the directories of all files in sSrcDir, also those contained in subdirectories of sSrcDir.
		/// The function adds the relative file names to oList including who where in subdirectories
		/// </summary>
		/// <param name="sSrcDir">Source Directory</param>
		/// <param name="sDstDir">Destination Directory</param>
		/// <param name="sRelative">Source Releative Path</param>
		/// <param name="oList">List of relative file names</param>
		protected void mCopyFiles(string sSrcDir, string sDstDir, string sRelative, System.Collections.ArrayList oList)
		{
			// Copies nothing itself: it creates the destination directories and collects the
			// relative names with "/" and without duplicates. sSrcDir must end with a separator.
			// Example: "c:\t\" with "c:\t\img\a.png" gives "img/a.png".
			string[] sAFiles = System.IO.Directory.GetFiles(sSrcDir + sRelative);

			foreach (string sFileName in sAFiles)
			{

				string sRelativeName = System.IO.Path.Combine(sRelative, System.IO.Path.GetFileName(sFileName));
				string sDstPath = System.IO.Path.GetDirectoryName(sDstDir + sRelativeName);

				if (!System.IO.Directory.Exists(sDstPath))
					System.IO.Directory.CreateDirectory(sDstPath);

				string sFinal = sRelativeName.Replace("\\", "/");

				if (!oList.Contains(sFinal))
					oList.Add(sFinal);
			}


			sAFiles = System.IO.Directory.GetDirectories(sSrcDir + sRelative);

			foreach (string sDirectory in sAFiles)
				mCopyFiles(sSrcDir, sDstDir, sDirectory.Substring(sSrcDir.Length), oList);
		}


		/// <summary>
		/// Copy all the contained in sSrcDir to sDstDir (if they do not exist) and subdirectories.
		/// This function also changes all file references inside the html by the proper references to the copied files (in sDstDir)
		/// </summary>
		/// <param name="sProcessedString">Html Text</param>
		/// <param name="sSrcDir">Source directory</param>
		/// <param name="sSubDir">Relative directory where to copy files (this directory must exist in sDstDir)</param>
		/// <param name="sDstDir">Destination Directory</param>
		/// <param name="sTemplateFile">Name of the template file</param>
		protected void mCopyReportFiles(ref string sProcessedString, string sSrcDir, string sSubDir, string sDstDir, string sTemplateFile)
		{
			System.Collections.ArrayList oList = new System.Collections.ArrayList();

			mCopyFiles(sSrcDir, sDstDir, "", oList);

			sSubDir = sSubDir.Replace("\\", "/");
			foreach (string sName in oList)
			{
				// sTemplateFile must be lower case; the template file itself is never copied.
				if (sName.ToLower() == sTemplateFile)
					continue;

				// Existing destination files are never overwritten.
				if (!System.IO.File.Exists(sDstDir + sName))
					System.IO.File.Copy(sSrcDir + sName, sDstDir + sName);

				// Plain text replace: every occurrence of the name in the page gets the
				// subdirectory prefix.
				sProcessedString = sProcessedString.Replace(sName, sSubDir + sName);
			}
		}
		/// <summary>
		/// Reads the file sFileName and preprocess it into the file in the destination name. It also transforms
		/// the contents of the template to a file in the destination directory and copies the rest of the files
		/// in the origin directory to their respective references
		/// </summary>
		/// <param name="sFileName">Template file where the preprocessing tags are.</param>
		/// <param name="sOutputFileName">Final file where the preprocessed text will aperar.</param>
		/// <param name="sSubDirName">Subdirectory of the destination for the referenced files</param>
		/// <param name="sOriginDirName">Origin path for file references For example: e:\Dictados\Templates</param>
		/// <param name="sDestDirName">Destination directory where the preprocessed page should be copied For example: e:\Dictados\Testing</param>
		/// <param name="mProcessTag">Function that will process the tags</param>
		public void gPreprocess(string sFileName, string sOutputFileName, string sSubDirName, string sOriginDirName, string sDestDirName,
			EventProcessTagHandler mProcessTag)
		{
			string sProcessed = gsPreprocessFromFile(sFileName, sSubDirName, sOriginDirName, sDestDirName, mProcessTag);
			if (!Directory.Exists(sDestDirName))
				Directory.CreateDirectory(sDestDirName);

			mCopyReportFiles(ref sProcessed, sOriginDirName, sSubDirName, sDestDirName + sSubDirName, Path.GetFileName(sFileName).ToLower());

			// Overwrites any existing output file.
			TextWriter oText = new StreamWriter(sDestDirName + sOutputFileName);
			oText.Write(sProcessed);
			oText.Close();
		}

    }
}
