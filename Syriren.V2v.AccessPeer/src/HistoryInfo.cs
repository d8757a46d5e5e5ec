using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Syriren.Domain.V2v2;


namespace Syriren.V2v.AccessPeer
{
	/// <summary>
	/// One row of transfer history, built from a session index and its completed-file record. Only
	/// IsMouseOver raises change notification; the other properties are set once in the
	/// constructor.
	/// </summary>
	public class HistoryInfo : System.ComponentModel.INotifyPropertyChanged
	{
		public TransferType Type { get; set; }
		public string Name { get; set; }
		public string SelfIp { get; set; }
		public string PeerIp { get; set; }
		public string State { get; set; }
		public Syriren.StringWrapper.SizeString Size { get; set; }
		public DateTimeString StartTime { get; set; }
		public DateTimeString StopTime { get; set; }
		public Syriren.StringWrapper.SizeString CompletedSize { get; set; }
		public string Path { get; set; }
		TRANS_SESSION_INDEX _index;
		COMPLETED_FILE_CONTENT _content;
		bool _isMouseOver;
		public bool IsMouseOver
		{
			get
			{
				return _isMouseOver;
			}
			set
			{
				if (_isMouseOver == value)
					return;
				_isMouseOver = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsMouseOver"));
			}
		}
		public HistoryInfo(TRANS_SESSION_INDEX index, COMPLETED_FILE_CONTENT content)
		{
			_index = index;
			_content = content;
			Path = index.filePath;
			// The name is the text after the last backslash, e.g. "a\b\c.txt" gives "c.txt"; with
			// no backslash LastIndexOf gives -1 and the whole path is kept.
			Name = Path.Substring(Path.LastIndexOf('\\') + 1);
			Member member;
			// Any failure to find or name the member falls back to the address text.
			try
			{
				member = User.Current.Members[Syriren.Net.IPAddress.toString(index.selfIp)];
				SelfIp = Tools.GetMemberName(member);
			}
			catch {
				SelfIp = Syriren.Net.IPAddress.toString(index.selfIp);
			}
			// Same fallback for the peer address.
			try
			{
				member = User.Current.Members[Syriren.Net.IPAddress.toString(index.peerIp)];
				PeerIp = Tools.GetMemberName(member);
			}
			catch
			{
				PeerIp = Syriren.Net.IPAddress.toString(index.peerIp);
			}
			// isSend true means this side sent the file, shown as Upload.
			Type = content.isSend ? TransferType.Upload : TransferType.Download;
			StartTime = new DateTimeString(Tools.v2vTimeToSysTime(content.startTime));
			StopTime = new DateTimeString(Tools.v2vTimeToSysTime(content.stopTime));
			State = StateToText(content.errCode);
			Size = new Syriren.StringWrapper.SizeString(Tools.ByteSizeToString(content.totFileSize));
			CompletedSize = new Syriren.StringWrapper.SizeString(Tools.ByteSizeToString(content.completeFileSize));
		}
		/// <summary>
		/// Turns a transfer error code into display text. The small codes match Windows system
		/// error codes (2 file not found, 3 path not found, 5 access denied); the 0xFE codes come
		/// from the transfer engine.
		/// </summary>
		static public string StateToText(uint code)
		{
			string rev;
			switch (code)
			{
				case 0://success
					rev = Syriren.V2v.Resources.Strings.v2vErrorSucc;
					break;
				case 183://dir exists
					rev = Syriren.V2v.Resources.Strings.winEFileAlreadyExist;	//Cannot create a file when that file already exists.
					break;
				case 0x3://dir not exist
					rev = Syriren.V2v.Resources.Strings.winEPathNotFound;	//The system cannot find the path specified.
					break;
				case 0x2://file not exist
					rev = Syriren.V2v.Resources.Strings.winEFileNotFound;	//The system cannot find the file specified.
					break;
				case 0x4://too many opened files
					rev = Syriren.V2v.Resources.Strings.winETooManyOpenFiles;	//Too many open files
					break;
				case 0x5://access deny
					rev = Syriren.V2v.Resources.Strings.winEAccessDenied;	//Access is denied.
					break;
				// 0x20 and 0x21 are hex, i.e. 32 and 33, unlike the decimal cases around them.
				case 0x20://busy
					rev = Syriren.V2v.Resources.Strings.winESharingViolation;	//The process cannot access the file because it is being used by another process.
					break;
				case 0x21://locked
					rev = Syriren.V2v.Resources.Strings.winELockViolation;	//The process cannot access the file because another process has locked a portion of the file.
					break;
				// 39 and 112 both mean a full disk but map to different resource texts.
				case 39://disk space not enough
					rev = Syriren.V2v.Resources.Strings.winEHandleDiskFull;
					break;
				case 80://file exists
					rev = Syriren.V2v.Resources.Strings.winEFileExists;	//The file exists.
					break;
				case 108://device disabled
					rev = Syriren.V2v.Resources.Strings.winEDriveLocked;	//Drive locked by another process.
					break;
				case 112://disk space not enough
					rev = Syriren.V2v.Resources.Strings.winEDiskFull;
					break;
				case 161://could not create directory
					rev = Syriren.V2v.Resources.Strings.winEBadPathname;
					break;
				case 302:
					rev = Syriren.V2v.Resources.Strings.winEDiskTooFragmented;
					break;
				case Self.TIMEOUT:
					rev = Syriren.V2v.Resources.Strings.timeout;	//time out
					break;
				case 0xFE000001://v2v cannot be binded
					rev = Syriren.V2v.Resources.Strings.v2vErrorCB;
					break;
				case 0xFE000003://peer refuse the transfer request
					rev = Syriren.V2v.Resources.Strings.v2vErrorPeerRefuse;
					break;
				case 0xFE000004://IP is invalid
					rev = Syriren.V2v.Resources.Strings.v2vErrorIP;
					break;
				// V2vPeerProvider treats this same code as a rejected access password and retries
				// with the default.
				case 0xFE000006://private path without access password
					rev = Syriren.V2v.Resources.Strings.v2vErrorPM;
					break;
				case 0xFE000007://version inconformity
					rev = Syriren.V2v.Resources.Strings.v2vErrorSE;
					break;
				case 0xFE00000A://create file error
					rev = Syriren.V2v.Resources.Strings.v2vErrorInitSend;
					break;
				case 0xFE00000B://some error with DB
					rev = Syriren.V2v.Resources.Strings.v2vErrorDB;
					break;
				case 0xFE00000C://some error in trans
					rev = Syriren.V2v.Resources.Strings.v2vErrorFT;
					break;
				case 0xFE00000D://some error in fs
					rev = Syriren.V2v.Resources.Strings.v2vErrorEF;
					break;
				case 0xFE00000E://Cancel
					rev = Syriren.V2v.Resources.Strings.v2vErrorUserCancel;
					break;
				case 0xFE000010://file not exist
					rev = Syriren.V2v.Resources.Strings.v2vErrorFNE;
					break;
				case 0xFE000011://request path is private
					rev = Syriren.V2v.Resources.Strings.v2vErrorUP;
					break;
				case 0xFE000013://request file is a folder
					rev = Syriren.V2v.Resources.Strings.v2vErrorIF;
					break;
				case 0xFE000015://file exist
					rev = Syriren.V2v.Resources.Strings.v2vErrorFO;
					break;
				case 0xFE000016://do not have write access
					rev = Syriren.V2v.Resources.Strings.v2vErrorINE;
					break;
				case 0xFE000017://no susch file or directory
					rev = Syriren.V2v.Resources.Strings.v2vErrorNS;
					break;
				case 0xFE000018://have no space left
					rev = Syriren.V2v.Resources.Strings.v2vErrorSP;
					break;
				case 0xFE000019:
					rev = Syriren.V2v.Resources.Strings.v2vErrorFTL;
					break;
				case 0xFE00001A:
					rev = Syriren.V2v.Resources.Strings.v2vErrorUINE;
					break;
				case 0xFE00001B:
					rev = Syriren.V2v.Resources.Strings.v2vErrorFTD;
					break;
				case 0xFE00001C:
					rev = Syriren.V2v.Resources.Strings.v2vErrorVNE;
					break;
				case 0xFE00001E:
					rev = Syriren.V2v.Resources.Strings.v2vErrorTQF;
					break;
				case 0xFE00001F:
					rev = Syriren.V2v.Resources.Strings.v2vErrorPTQF;
					break;
				// Unknown codes show as unpadded lowercase hex after the errorCode text, e.g.
				// 0xFE000020 becomes "0xfe000020".
				default:
					rev = Syriren.V2v.Resources.Strings.errorCode + "0x" + code.ToString("x");
					break;
			}
			return rev;
		}

		/// <summary>
		/// The raw engine records are kept for callers that need more than the display strings.
		/// </summary>
		public TRANS_SESSION_INDEX GetInternalIndex()
		{
			return _index;
		}

		public COMPLETED_FILE_CONTENT GetInternalContent()
		{
			return _content;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	}
}
