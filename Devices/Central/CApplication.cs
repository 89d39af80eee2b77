/*
 * Declares data shapes for central-unit file transfers: an enum of file kinds, a record holding
 * one file's local and remote names, its length and its binary/unpack flags, and a brand and
 * language pair.
 */
using System.Windows.Forms;
using Quabemex;
using ICSharpCode.SharpZipLib.Zip;
using System.Management;

namespace Devices.Central
{
    public enum EnumFtpFile { ffiConfig, ffiLng, ffiIcon, ffiBackup, ffiHistory, ffiBoot, ffiApp, ffiConfigSys, ffiCbf, ffiClf, ffiFileSystem, ffiScript }
    public struct TypeFtpFileInfo 
    { 
        public string psLocalName; 
        public string psRemoteName; 
        public long piLength;
        public bool pbBinaryMode;
        public bool pbUnpack;
    }
    public struct TypeConfigSys 
    { 
        public string psBrand; 
        public string psLanguage;
    }
}
