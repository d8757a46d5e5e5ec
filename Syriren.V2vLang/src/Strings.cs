#pragma warning disable 1591

namespace Syriren.V2v.Resources
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Threading;

    [GeneratedCode("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0"), DebuggerNonUserCode()]
    public class Strings
    {
        private static global::System.Resources.ResourceManager _resourceManager;
        private static object _internalSyncObject;
        private static global::System.Globalization.CultureInfo _resourceCulture;

        public Strings()
        {
        }

        public static object InternalSyncObject
        {
            get
            {
                if (object.ReferenceEquals(_internalSyncObject, null))
                {
                    Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }

                return _internalSyncObject;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(_resourceManager, null))
                {
                    lock (InternalSyncObject)
                    {
                        if (object.ReferenceEquals(_resourceManager, null))
                        {
                            Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("Syriren.V2v.Resources.Strings", typeof(Strings).Assembly));
                        }
                    }
                }

                return _resourceManager;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
           get
           {
              return _resourceCulture;
           }
           set
           {
              _resourceCulture = value;
           }
        }
        public static string accessControl
        {
            get
            {
                return ResourceManager.GetString("accessControl", _resourceCulture);
            }
        }
        public static string accessType
        {
            get
            {
                return ResourceManager.GetString("accessType", _resourceCulture);
            }
        }
        public static string add
        {
            get
            {
                return ResourceManager.GetString("add", _resourceCulture);
            }
        }
        public static string addFile
        {
            get
            {
                return ResourceManager.GetString("addFile", _resourceCulture);
            }
        }
        public static string addMember
        {
            get
            {
                return ResourceManager.GetString("addMember", _resourceCulture);
            }
        }
        public static string addNewShareFolder
        {
            get
            {
                return ResourceManager.GetString("addNewShareFolder", _resourceCulture);
            }
        }
        public static string addNewTask
        {
            get
            {
                return ResourceManager.GetString("addNewTask", _resourceCulture);
            }
        }
        public static string addShare
        {
            get
            {
                return ResourceManager.GetString("addShare", _resourceCulture);
            }
        }
        public static string addShareFolder
        {
            get
            {
                return ResourceManager.GetString("addShareFolder", _resourceCulture);
            }
        }
        public static string addShareItem
        {
            get
            {
                return ResourceManager.GetString("addShareItem", _resourceCulture);
            }
        }
        public static string addShareWinTip1
        {
            get
            {
                return ResourceManager.GetString("addShareWinTip1", _resourceCulture);
            }
        }
        public static string addTaskTip1
        {
            get
            {
                return ResourceManager.GetString("addTaskTip1", _resourceCulture);
            }
        }
        public static string addTaskTip2
        {
            get
            {
                return ResourceManager.GetString("addTaskTip2", _resourceCulture);
            }
        }
        public static string addTaskTip3
        {
            get
            {
                return ResourceManager.GetString("addTaskTip3", _resourceCulture);
            }
        }
        public static string addTaskTip4
        {
            get
            {
                return ResourceManager.GetString("addTaskTip4", _resourceCulture);
            }
        }
        public static string addTaskTip5
        {
            get
            {
                return ResourceManager.GetString("addTaskTip5", _resourceCulture);
            }
        }
        public static string addTaskTip6
        {
            get
            {
                return ResourceManager.GetString("addTaskTip6", _resourceCulture);
            }
        }
        public static string addTaskTip7
        {
            get
            {
                return ResourceManager.GetString("addTaskTip7", _resourceCulture);
            }
        }
        public static string addTaskTip8
        {
            get
            {
                return ResourceManager.GetString("addTaskTip8", _resourceCulture);
            }
        }
        public static string addTaskTip9
        {
            get
            {
                return ResourceManager.GetString("addTaskTip9", _resourceCulture);
            }
        }
        public static string addTAV
        {
            get
            {
                return ResourceManager.GetString("addTAV", _resourceCulture);
            }
        }
        public static string addTDisable
        {
            get
            {
                return ResourceManager.GetString("addTDisable", _resourceCulture);
            }
        }
        public static string addTEnable
        {
            get
            {
                return ResourceManager.GetString("addTEnable", _resourceCulture);
            }
        }
        public static string addTEWeek
        {
            get
            {
                return ResourceManager.GetString("addTEWeek", _resourceCulture);
            }
        }
        public static string addTFList
        {
            get
            {
                return ResourceManager.GetString("addTFList", _resourceCulture);
            }
        }
        public static string addTInstantS
        {
            get
            {
                return ResourceManager.GetString("addTInstantS", _resourceCulture);
            }
        }
        public static string addToShareFolder
        {
            get
            {
                return ResourceManager.GetString("addToShareFolder", _resourceCulture);
            }
        }
        public static string addToShareFolder2
        {
            get
            {
                return ResourceManager.GetString("addToShareFolder2", _resourceCulture);
            }
        }
        public static string addTRunMode
        {
            get
            {
                return ResourceManager.GetString("addTRunMode", _resourceCulture);
            }
        }
        public static string addTRunTimeT
        {
            get
            {
                return ResourceManager.GetString("addTRunTimeT", _resourceCulture);
            }
        }
        public static string addTSTime
        {
            get
            {
                return ResourceManager.GetString("addTSTime", _resourceCulture);
            }
        }
        public static string addTToPeers
        {
            get
            {
                return ResourceManager.GetString("addTToPeers", _resourceCulture);
            }
        }
        public static string advanceSetting
        {
            get
            {
                return ResourceManager.GetString("advanceSetting", _resourceCulture);
            }
        }
        public static string allowAD
        {
            get
            {
                return ResourceManager.GetString("allowAD", _resourceCulture);
            }
        }
        public static string allowD
        {
            get
            {
                return ResourceManager.GetString("allowD", _resourceCulture);
            }
        }
        public static string allowUD
        {
            get
            {
                return ResourceManager.GetString("allowUD", _resourceCulture);
            }
        }
        public static string applySToAll
        {
            get
            {
                return ResourceManager.GetString("applySToAll", _resourceCulture);
            }
        }
        public static string authPasswdT1
        {
            get
            {
                return ResourceManager.GetString("authPasswdT1", _resourceCulture);
            }
        }
        public static string autoSend
        {
            get
            {
                return ResourceManager.GetString("autoSend", _resourceCulture);
            }
        }
        public static string autoSendPeersTip
        {
            get
            {
                return ResourceManager.GetString("autoSendPeersTip", _resourceCulture);
            }
        }
        public static string autoSendSummarize
        {
            get
            {
                return ResourceManager.GetString("autoSendSummarize", _resourceCulture);
            }
        }
        public static string autoSendTask
        {
            get
            {
                return ResourceManager.GetString("autoSendTask", _resourceCulture);
            }
        }
        public static string averageSpeed
        {
            get
            {
                return ResourceManager.GetString("averageSpeed", _resourceCulture);
            }
        }
        public static string backButton
        {
            get
            {
                return ResourceManager.GetString("backButton", _resourceCulture);
            }
        }
        public static string badServiceUser
        {
            get
            {
                return ResourceManager.GetString("badServiceUser", _resourceCulture);
            }
        }
        public static string basicView
        {
            get
            {
                return ResourceManager.GetString("basicView", _resourceCulture);
            }
        }
        public static string browse
        {
            get
            {
                return ResourceManager.GetString("browse", _resourceCulture);
            }
        }
        public static string browseFail
        {
            get
            {
                return ResourceManager.GetString("browseFail", _resourceCulture);
            }
        }
        public static string browseFTip1
        {
            get
            {
                return ResourceManager.GetString("browseFTip1", _resourceCulture);
            }
        }
        public static string browseImage
        {
            get
            {
                return ResourceManager.GetString("browseImage", _resourceCulture);
            }
        }
        public static string browsePosFTip1
        {
            get
            {
                return ResourceManager.GetString("browsePosFTip1", _resourceCulture);
            }
        }
        public static string browsePosFTip2
        {
            get
            {
                return ResourceManager.GetString("browsePosFTip2", _resourceCulture);
            }
        }
        public static string browser
        {
            get
            {
                return ResourceManager.GetString("browser", _resourceCulture);
            }
        }
        public static string browserFS
        {
            get
            {
                return ResourceManager.GetString("browserFS", _resourceCulture);
            }
        }
        public static string browserTip
        {
            get
            {
                return ResourceManager.GetString("browserTip", _resourceCulture);
            }
        }
        public static string browseThumbnailF
        {
            get
            {
                return ResourceManager.GetString("browseThumbnailF", _resourceCulture);
            }
        }
        public static string browseVerF
        {
            get
            {
                return ResourceManager.GetString("browseVerF", _resourceCulture);
            }
        }
        public static string busySoCancel
        {
            get
            {
                return ResourceManager.GetString("busySoCancel", _resourceCulture);
            }
        }
        public static string cancel
        {
            get
            {
                return ResourceManager.GetString("cancel", _resourceCulture);
            }
        }
        public static string cancelButton
        {
            get
            {
                return ResourceManager.GetString("cancelButton", _resourceCulture);
            }
        }
        public static string cancelShare
        {
            get
            {
                return ResourceManager.GetString("cancelShare", _resourceCulture);
            }
        }
        public static string cdROM
        {
            get
            {
                return ResourceManager.GetString("cdROM", _resourceCulture);
            }
        }
        public static string changeAutoSP
        {
            get
            {
                return ResourceManager.GetString("changeAutoSP", _resourceCulture);
            }
        }
        public static string changeCoreUser
        {
            get
            {
                return ResourceManager.GetString("changeCoreUser", _resourceCulture);
            }
        }
        public static string checkingFile
        {
            get
            {
                return ResourceManager.GetString("checkingFile", _resourceCulture);
            }
        }
        public static string checkingFreeSpace
        {
            get
            {
                return ResourceManager.GetString("checkingFreeSpace", _resourceCulture);
            }
        }
        public static string checkPassF
        {
            get
            {
                return ResourceManager.GetString("checkPassF", _resourceCulture);
            }
        }
        public static string checkSizeF
        {
            get
            {
                return ResourceManager.GetString("checkSizeF", _resourceCulture);
            }
        }
        public static string checkSizeVerF
        {
            get
            {
                return ResourceManager.GetString("checkSizeVerF", _resourceCulture);
            }
        }
        public static string checkSpaceF
        {
            get
            {
                return ResourceManager.GetString("checkSpaceF", _resourceCulture);
            }
        }
        public static string chgShareFoderN
        {
            get
            {
                return ResourceManager.GetString("chgShareFoderN", _resourceCulture);
            }
        }
        public static string classification
        {
            get
            {
                return ResourceManager.GetString("classification", _resourceCulture);
            }
        }
        public static string clear
        {
            get
            {
                return ResourceManager.GetString("clear", _resourceCulture);
            }
        }
        public static string clearHistory
        {
            get
            {
                return ResourceManager.GetString("clearHistory", _resourceCulture);
            }
        }
        public static string clearHistoryF
        {
            get
            {
                return ResourceManager.GetString("clearHistoryF", _resourceCulture);
            }
        }
        public static string clearTransferFail
        {
            get
            {
                return ResourceManager.GetString("clearTransferFail", _resourceCulture);
            }
        }
        public static string clearTransferSucc
        {
            get
            {
                return ResourceManager.GetString("clearTransferSucc", _resourceCulture);
            }
        }
        public static string clearTransferTimeOut
        {
            get
            {
                return ResourceManager.GetString("clearTransferTimeOut", _resourceCulture);
            }
        }
        public static string complete
        {
            get
            {
                return ResourceManager.GetString("complete", _resourceCulture);
            }
        }
        public static string completed
        {
            get
            {
                return ResourceManager.GetString("completed", _resourceCulture);
            }
        }
        public static string completedS
        {
            get
            {
                return ResourceManager.GetString("completedS", _resourceCulture);
            }
        }
        public static string completedSize
        {
            get
            {
                return ResourceManager.GetString("completedSize", _resourceCulture);
            }
        }
        public static string completeTask
        {
            get
            {
                return ResourceManager.GetString("completeTask", _resourceCulture);
            }
        }
        public static string configCenter
        {
            get
            {
                return ResourceManager.GetString("configCenter", _resourceCulture);
            }
        }
        public static string configTask
        {
            get
            {
                return ResourceManager.GetString("configTask", _resourceCulture);
            }
        }
        public static string configTip1
        {
            get
            {
                return ResourceManager.GetString("configTip1", _resourceCulture);
            }
        }
        public static string configTip2
        {
            get
            {
                return ResourceManager.GetString("configTip2", _resourceCulture);
            }
        }
        public static string configTip3
        {
            get
            {
                return ResourceManager.GetString("configTip3", _resourceCulture);
            }
        }
        public static string configTip4
        {
            get
            {
                return ResourceManager.GetString("configTip4", _resourceCulture);
            }
        }
        public static string configTip5
        {
            get
            {
                return ResourceManager.GetString("configTip5", _resourceCulture);
            }
        }
        public static string configTip6
        {
            get
            {
                return ResourceManager.GetString("configTip6", _resourceCulture);
            }
        }
        public static string configTip7
        {
            get
            {
                return ResourceManager.GetString("configTip7", _resourceCulture);
            }
        }
        public static string confirmLogOut
        {
            get
            {
                return ResourceManager.GetString("confirmLogOut", _resourceCulture);
            }
        }
        public static string connect
        {
            get
            {
                return ResourceManager.GetString("connect", _resourceCulture);
            }
        }
        public static string connectAndMap
        {
            get
            {
                return ResourceManager.GetString("connectAndMap", _resourceCulture);
            }
        }
        public static string connectionLost
        {
            get
            {
                return ResourceManager.GetString("connectionLost", _resourceCulture);
            }
        }
        public static string connectNewNR
        {
            get
            {
                return ResourceManager.GetString("connectNewNR", _resourceCulture);
            }
        }
        public static string connectResource
        {
            get
            {
                return ResourceManager.GetString("connectResource", _resourceCulture);
            }
        }
        public static string connectResourceFail
        {
            get
            {
                return ResourceManager.GetString("connectResourceFail", _resourceCulture);
            }
        }
        public static string connectResourceSucc
        {
            get
            {
                return ResourceManager.GetString("connectResourceSucc", _resourceCulture);
            }
        }
        public static string connectToResource
        {
            get
            {
                return ResourceManager.GetString("connectToResource", _resourceCulture);
            }
        }
        public static string curDriveSize
        {
            get
            {
                return ResourceManager.GetString("curDriveSize", _resourceCulture);
            }
        }
        public static string currentState
        {
            get
            {
                return ResourceManager.GetString("currentState", _resourceCulture);
            }
        }
        public static string day0
        {
            get
            {
                return ResourceManager.GetString("day0", _resourceCulture);
            }
        }
        public static string day1
        {
            get
            {
                return ResourceManager.GetString("day1", _resourceCulture);
            }
        }
        public static string day2
        {
            get
            {
                return ResourceManager.GetString("day2", _resourceCulture);
            }
        }
        public static string day3
        {
            get
            {
                return ResourceManager.GetString("day3", _resourceCulture);
            }
        }
        public static string day4
        {
            get
            {
                return ResourceManager.GetString("day4", _resourceCulture);
            }
        }
        public static string day5
        {
            get
            {
                return ResourceManager.GetString("day5", _resourceCulture);
            }
        }
        public static string day6
        {
            get
            {
                return ResourceManager.GetString("day6", _resourceCulture);
            }
        }
        public static string defaultMusic
        {
            get
            {
                return ResourceManager.GetString("defaultMusic", _resourceCulture);
            }
        }
        public static string defaultPhoto
        {
            get
            {
                return ResourceManager.GetString("defaultPhoto", _resourceCulture);
            }
        }
        public static string defaultROShare
        {
            get
            {
                return ResourceManager.GetString("defaultROShare", _resourceCulture);
            }
        }
        public static string defaultSavePath
        {
            get
            {
                return ResourceManager.GetString("defaultSavePath", _resourceCulture);
            }
        }
        public static string defaultSavePathPrefix
        {
            get
            {
                return ResourceManager.GetString("defaultSavePathPrefix", _resourceCulture);
            }
        }
        public static string defaultUC
        {
            get
            {
                return ResourceManager.GetString("defaultUC", _resourceCulture);
            }
        }
        public static string defaultVideo
        {
            get
            {
                return ResourceManager.GetString("defaultVideo", _resourceCulture);
            }
        }
        public static string delete
        {
            get
            {
                return ResourceManager.GetString("delete", _resourceCulture);
            }
        }
        public static string delHisotyItemF
        {
            get
            {
                return ResourceManager.GetString("delHisotyItemF", _resourceCulture);
            }
        }
        public static string delHistoryItemF
        {
            get
            {
                return ResourceManager.GetString("delHistoryItemF", _resourceCulture);
            }
        }
        public static string delRecordFail
        {
            get
            {
                return ResourceManager.GetString("delRecordFail", _resourceCulture);
            }
        }
        public static string delRecordSucc
        {
            get
            {
                return ResourceManager.GetString("delRecordSucc", _resourceCulture);
            }
        }
        public static string delShareFolder
        {
            get
            {
                return ResourceManager.GetString("delShareFolder", _resourceCulture);
            }
        }
        public static string delTaskF1
        {
            get
            {
                return ResourceManager.GetString("delTaskF1", _resourceCulture);
            }
        }
        public static string delTaskF2
        {
            get
            {
                return ResourceManager.GetString("delTaskF2", _resourceCulture);
            }
        }
        public static string delTaskTip
        {
            get
            {
                return ResourceManager.GetString("delTaskTip", _resourceCulture);
            }
        }
        public static string description
        {
            get
            {
                return ResourceManager.GetString("description", _resourceCulture);
            }
        }
        public static string detail
        {
            get
            {
                return ResourceManager.GetString("detail", _resourceCulture);
            }
        }
        public static string detailButton
        {
            get
            {
                return ResourceManager.GetString("detailButton", _resourceCulture);
            }
        }
        public static string detectBlockTip
        {
            get
            {
                return ResourceManager.GetString("detectBlockTip", _resourceCulture);
            }
        }
        public static string detectNameExist
        {
            get
            {
                return ResourceManager.GetString("detectNameExist", _resourceCulture);
            }
        }
        public static string disable
        {
            get
            {
                return ResourceManager.GetString("disable", _resourceCulture);
            }
        }
        public static string disableTask
        {
            get
            {
                return ResourceManager.GetString("disableTask", _resourceCulture);
            }
        }
        public static string disconnect
        {
            get
            {
                return ResourceManager.GetString("disconnect", _resourceCulture);
            }
        }
        public static string disconnectResourceFail
        {
            get
            {
                return ResourceManager.GetString("disconnectResourceFail", _resourceCulture);
            }
        }
        public static string disconnectResourceSucc
        {
            get
            {
                return ResourceManager.GetString("disconnectResourceSucc", _resourceCulture);
            }
        }
        public static string diskOfName
        {
            get
            {
                return ResourceManager.GetString("diskOfName", _resourceCulture);
            }
        }
        public static string domainT
        {
            get
            {
                return ResourceManager.GetString("domainT", _resourceCulture);
            }
        }
        public static string doNotTipNextTime
        {
            get
            {
                return ResourceManager.GetString("doNotTipNextTime", _resourceCulture);
            }
        }
        public static string download
        {
            get
            {
                return ResourceManager.GetString("download", _resourceCulture);
            }
        }
        public static string downLoadBt
        {
            get
            {
                return ResourceManager.GetString("downLoadBt", _resourceCulture);
            }
        }
        public static string downLoadBTip
        {
            get
            {
                return ResourceManager.GetString("downLoadBTip", _resourceCulture);
            }
        }
        public static string downloadEmptyF
        {
            get
            {
                return ResourceManager.GetString("downloadEmptyF", _resourceCulture);
            }
        }
        public static string downloadF1
        {
            get
            {
                return ResourceManager.GetString("downloadF1", _resourceCulture);
            }
        }
        public static string downloadFail
        {
            get
            {
                return ResourceManager.GetString("downloadFail", _resourceCulture);
            }
        }
        public static string downloadFile
        {
            get
            {
                return ResourceManager.GetString("downloadFile", _resourceCulture);
            }
        }
        public static string downloadFileFailTip
        {
            get
            {
                return ResourceManager.GetString("downloadFileFailTip", _resourceCulture);
            }
        }
        public static string downloadPosF1
        {
            get
            {
                return ResourceManager.GetString("downloadPosF1", _resourceCulture);
            }
        }
        public static string downloadPosF2
        {
            get
            {
                return ResourceManager.GetString("downloadPosF2", _resourceCulture);
            }
        }
        public static string downloadSaveF
        {
            get
            {
                return ResourceManager.GetString("downloadSaveF", _resourceCulture);
            }
        }
        public static string downloadSpeed
        {
            get
            {
                return ResourceManager.GetString("downloadSpeed", _resourceCulture);
            }
        }
        public static string downloadSpeedS
        {
            get
            {
                return ResourceManager.GetString("downloadSpeedS", _resourceCulture);
            }
        }
        public static string downloadVerF
        {
            get
            {
                return ResourceManager.GetString("downloadVerF", _resourceCulture);
            }
        }
        public static string DriverMayNotReady
        {
            get
            {
                return ResourceManager.GetString("DriverMayNotReady", _resourceCulture);
            }
        }
        public static string editShareFolderF
        {
            get
            {
                return ResourceManager.GetString("editShareFolderF", _resourceCulture);
            }
        }
        public static string editTask
        {
            get
            {
                return ResourceManager.GetString("editTask", _resourceCulture);
            }
        }
        public static string editTaskF1
        {
            get
            {
                return ResourceManager.GetString("editTaskF1", _resourceCulture);
            }
        }
        public static string editTaskTip
        {
            get
            {
                return ResourceManager.GetString("editTaskTip", _resourceCulture);
            }
        }
        public static string enable
        {
            get
            {
                return ResourceManager.GetString("enable", _resourceCulture);
            }
        }
        public static string enableStatus
        {
            get
            {
                return ResourceManager.GetString("enableStatus", _resourceCulture);
            }
        }
        public static string enableTask
        {
            get
            {
                return ResourceManager.GetString("enableTask", _resourceCulture);
            }
        }
        public static string endTime
        {
            get
            {
                return ResourceManager.GetString("endTime", _resourceCulture);
            }
        }
        public static string ensureHasLogin
        {
            get
            {
                return ResourceManager.GetString("ensureHasLogin", _resourceCulture);
            }
        }
        public static string enterName
        {
            get
            {
                return ResourceManager.GetString("enterName", _resourceCulture);
            }
        }
        public static string enterPass
        {
            get
            {
                return ResourceManager.GetString("enterPass", _resourceCulture);
            }
        }
        public static string errorAccessDenied
        {
            get
            {
                return ResourceManager.GetString("errorAccessDenied", _resourceCulture);
            }
        }
        public static string errorAlreadyAssigned
        {
            get
            {
                return ResourceManager.GetString("errorAlreadyAssigned", _resourceCulture);
            }
        }
        public static string errorBadUsername
        {
            get
            {
                return ResourceManager.GetString("errorBadUsername", _resourceCulture);
            }
        }
        public static string errorCaption
        {
            get
            {
                return ResourceManager.GetString("errorCaption", _resourceCulture);
            }
        }
        public static string errorCode
        {
            get
            {
                return ResourceManager.GetString("errorCode", _resourceCulture);
            }
        }
        public static string errorInvalidParameter
        {
            get
            {
                return ResourceManager.GetString("errorInvalidParameter", _resourceCulture);
            }
        }
        public static string errorInvalidPassword
        {
            get
            {
                return ResourceManager.GetString("errorInvalidPassword", _resourceCulture);
            }
        }
        public static string errorLogonFailure
        {
            get
            {
                return ResourceManager.GetString("errorLogonFailure", _resourceCulture);
            }
        }
        public static string errorOccur
        {
            get
            {
                return ResourceManager.GetString("errorOccur", _resourceCulture);
            }
        }
        public static string errorOpenFiles
        {
            get
            {
                return ResourceManager.GetString("errorOpenFiles", _resourceCulture);
            }
        }
        public static string errorPrefix
        {
            get
            {
                return ResourceManager.GetString("errorPrefix", _resourceCulture);
            }
        }
        public static string eventStr
        {
            get
            {
                return ResourceManager.GetString("eventStr", _resourceCulture);
            }
        }
        public static string fileAlreadyShared
        {
            get
            {
                return ResourceManager.GetString("fileAlreadyShared", _resourceCulture);
            }
        }
        public static string fileName
        {
            get
            {
                return ResourceManager.GetString("fileName", _resourceCulture);
            }
        }
        public static string filePath
        {
            get
            {
                return ResourceManager.GetString("filePath", _resourceCulture);
            }
        }
        public static string fileSizeTip
        {
            get
            {
                return ResourceManager.GetString("fileSizeTip", _resourceCulture);
            }
        }
        public static string fileSystem
        {
            get
            {
                return ResourceManager.GetString("fileSystem", _resourceCulture);
            }
        }
        public static string fileTimeSenderTip
        {
            get
            {
                return ResourceManager.GetString("fileTimeSenderTip", _resourceCulture);
            }
        }
        public static string fileTip
        {
            get
            {
                return ResourceManager.GetString("fileTip", _resourceCulture);
            }
        }
        public static string fileTransferInfo
        {
            get
            {
                return ResourceManager.GetString("fileTransferInfo", _resourceCulture);
            }
        }
        public static string fileTransLog
        {
            get
            {
                return ResourceManager.GetString("fileTransLog", _resourceCulture);
            }
        }
        public static string fixDrive
        {
            get
            {
                return ResourceManager.GetString("fixDrive", _resourceCulture);
            }
        }
        public static string forceOrNot
        {
            get
            {
                return ResourceManager.GetString("forceOrNot", _resourceCulture);
            }
        }
        public static string freeSpace
        {
            get
            {
                return ResourceManager.GetString("freeSpace", _resourceCulture);
            }
        }
        public static string freeSpaceNE
        {
            get
            {
                return ResourceManager.GetString("freeSpaceNE", _resourceCulture);
            }
        }
        public static string freeSpaceOf
        {
            get
            {
                return ResourceManager.GetString("freeSpaceOf", _resourceCulture);
            }
        }
        public static string friendShare
        {
            get
            {
                return ResourceManager.GetString("friendShare", _resourceCulture);
            }
        }
        public static string getFileSizeFail
        {
            get
            {
                return ResourceManager.GetString("getFileSizeFail", _resourceCulture);
            }
        }
        public static string getOsFail
        {
            get
            {
                return ResourceManager.GetString("getOsFail", _resourceCulture);
            }
        }
        public static string getOsTypeError
        {
            get
            {
                return ResourceManager.GetString("getOsTypeError", _resourceCulture);
            }
        }
        public static string getPeerFileSizeF
        {
            get
            {
                return ResourceManager.GetString("getPeerFileSizeF", _resourceCulture);
            }
        }
        public static string getPeersFail
        {
            get
            {
                return ResourceManager.GetString("getPeersFail", _resourceCulture);
            }
        }
        public static string getPeersSucc
        {
            get
            {
                return ResourceManager.GetString("getPeersSucc", _resourceCulture);
            }
        }
        public static string getUseHTTPFail
        {
            get
            {
                return ResourceManager.GetString("getUseHTTPFail", _resourceCulture);
            }
        }
        public static string getUserFail
        {
            get
            {
                return ResourceManager.GetString("getUserFail", _resourceCulture);
            }
        }
        public static string getV2vPortFail
        {
            get
            {
                return ResourceManager.GetString("getV2vPortFail", _resourceCulture);
            }
        }
        public static string getSyrirenIPFail
        {
            get
            {
                return ResourceManager.GetString("getSyrirenIPFail", _resourceCulture);
            }
        }
        public static string globalPassSet
        {
            get
            {
                return ResourceManager.GetString("globalPassSet", _resourceCulture);
            }
        }
        public static string goHome
        {
            get
            {
                return ResourceManager.GetString("goHome", _resourceCulture);
            }
        }
        public static string goParentShare
        {
            get
            {
                return ResourceManager.GetString("goParentShare", _resourceCulture);
            }
        }
        public static string history
        {
            get
            {
                return ResourceManager.GetString("history", _resourceCulture);
            }
        }
        public static string historyTip1
        {
            get
            {
                return ResourceManager.GetString("historyTip1", _resourceCulture);
            }
        }
        public static string historyTip2
        {
            get
            {
                return ResourceManager.GetString("historyTip2", _resourceCulture);
            }
        }
        public static string historyTip3
        {
            get
            {
                return ResourceManager.GetString("historyTip3", _resourceCulture);
            }
        }
        public static string homeTip1
        {
            get
            {
                return ResourceManager.GetString("homeTip1", _resourceCulture);
            }
        }
        public static string homeTip10
        {
            get
            {
                return ResourceManager.GetString("homeTip10", _resourceCulture);
            }
        }
        public static string homeTip11
        {
            get
            {
                return ResourceManager.GetString("homeTip11", _resourceCulture);
            }
        }
        public static string homeTip12
        {
            get
            {
                return ResourceManager.GetString("homeTip12", _resourceCulture);
            }
        }
        public static string homeTip13
        {
            get
            {
                return ResourceManager.GetString("homeTip13", _resourceCulture);
            }
        }
        public static string homeTip14
        {
            get
            {
                return ResourceManager.GetString("homeTip14", _resourceCulture);
            }
        }
        public static string homeTip15
        {
            get
            {
                return ResourceManager.GetString("homeTip15", _resourceCulture);
            }
        }
        public static string homeTip16
        {
            get
            {
                return ResourceManager.GetString("homeTip16", _resourceCulture);
            }
        }
        public static string homeTip2
        {
            get
            {
                return ResourceManager.GetString("homeTip2", _resourceCulture);
            }
        }
        public static string homeTip3
        {
            get
            {
                return ResourceManager.GetString("homeTip3", _resourceCulture);
            }
        }
        public static string homeTip4
        {
            get
            {
                return ResourceManager.GetString("homeTip4", _resourceCulture);
            }
        }
        public static string homeTip5
        {
            get
            {
                return ResourceManager.GetString("homeTip5", _resourceCulture);
            }
        }
        public static string homeTip6
        {
            get
            {
                return ResourceManager.GetString("homeTip6", _resourceCulture);
            }
        }
        public static string homeTip7
        {
            get
            {
                return ResourceManager.GetString("homeTip7", _resourceCulture);
            }
        }
        public static string homeTip8
        {
            get
            {
                return ResourceManager.GetString("homeTip8", _resourceCulture);
            }
        }
        public static string homeTip9
        {
            get
            {
                return ResourceManager.GetString("homeTip9", _resourceCulture);
            }
        }
        public static string hour1
        {
            get
            {
                return ResourceManager.GetString("hour1", _resourceCulture);
            }
        }
        public static string init
        {
            get
            {
                return ResourceManager.GetString("init", _resourceCulture);
            }
        }
        public static string initFail
        {
            get
            {
                return ResourceManager.GetString("initFail", _resourceCulture);
            }
        }
        public static string initializing
        {
            get
            {
                return ResourceManager.GetString("initializing", _resourceCulture);
            }
        }
        public static string initInfo
        {
            get
            {
                return ResourceManager.GetString("initInfo", _resourceCulture);
            }
        }
        public static string initRetry
        {
            get
            {
                return ResourceManager.GetString("initRetry", _resourceCulture);
            }
        }
        public static string initSucc
        {
            get
            {
                return ResourceManager.GetString("initSucc", _resourceCulture);
            }
        }
        public static string initTimeOut
        {
            get
            {
                return ResourceManager.GetString("initTimeOut", _resourceCulture);
            }
        }
        public static string initTip
        {
            get
            {
                return ResourceManager.GetString("initTip", _resourceCulture);
            }
        }
        public static string inputText
        {
            get
            {
                return ResourceManager.GetString("inputText", _resourceCulture);
            }
        }
        public static string insideSYRIREN
        {
            get
            {
                return ResourceManager.GetString("insideSYRIREN", _resourceCulture);
            }
        }
        public static string instant
        {
            get
            {
                return ResourceManager.GetString("instant", _resourceCulture);
            }
        }
        public static string instantHistoryTip1
        {
            get
            {
                return ResourceManager.GetString("instantHistoryTip1", _resourceCulture);
            }
        }
        public static string instantHistoryTip2
        {
            get
            {
                return ResourceManager.GetString("instantHistoryTip2", _resourceCulture);
            }
        }
        public static string instantSummarize
        {
            get
            {
                return ResourceManager.GetString("instantSummarize", _resourceCulture);
            }
        }
        public static string instantTip1
        {
            get
            {
                return ResourceManager.GetString("instantTip1", _resourceCulture);
            }
        }
        public static string instantTip2
        {
            get
            {
                return ResourceManager.GetString("instantTip2", _resourceCulture);
            }
        }
        public static string ipAddr
        {
            get
            {
                return ResourceManager.GetString("ipAddr", _resourceCulture);
            }
        }
        public static string loadDllError
        {
            get
            {
                return ResourceManager.GetString("loadDllError", _resourceCulture);
            }
        }
        public static string loadPassSetF
        {
            get
            {
                return ResourceManager.GetString("loadPassSetF", _resourceCulture);
            }
        }
        public static string localBrowseBt
        {
            get
            {
                return ResourceManager.GetString("localBrowseBt", _resourceCulture);
            }
        }
        public static string localBrowseBTip
        {
            get
            {
                return ResourceManager.GetString("localBrowseBTip", _resourceCulture);
            }
        }
        public static string localFileSystem
        {
            get
            {
                return ResourceManager.GetString("localFileSystem", _resourceCulture);
            }
        }
        public static string localMapDriveT
        {
            get
            {
                return ResourceManager.GetString("localMapDriveT", _resourceCulture);
            }
        }
        public static string logButton
        {
            get
            {
                return ResourceManager.GetString("logButton", _resourceCulture);
            }
        }
        public static string logHomeTip1
        {
            get
            {
                return ResourceManager.GetString("logHomeTip1", _resourceCulture);
            }
        }
        public static string logHomeTip2
        {
            get
            {
                return ResourceManager.GetString("logHomeTip2", _resourceCulture);
            }
        }
        public static string logHomeTip3
        {
            get
            {
                return ResourceManager.GetString("logHomeTip3", _resourceCulture);
            }
        }
        public static string loginButton1
        {
            get
            {
                return ResourceManager.GetString("loginButton1", _resourceCulture);
            }
        }
        public static string loginTip
        {
            get
            {
                return ResourceManager.GetString("loginTip", _resourceCulture);
            }
        }
        public static string loginTip1
        {
            get
            {
                return ResourceManager.GetString("loginTip1", _resourceCulture);
            }
        }
        public static string loginTip2
        {
            get
            {
                return ResourceManager.GetString("loginTip2", _resourceCulture);
            }
        }
        public static string logOutButton
        {
            get
            {
                return ResourceManager.GetString("logOutButton", _resourceCulture);
            }
        }
        public static string logOutTip
        {
            get
            {
                return ResourceManager.GetString("logOutTip", _resourceCulture);
            }
        }
        public static string logTip
        {
            get
            {
                return ResourceManager.GetString("logTip", _resourceCulture);
            }
        }
        public static string logTip1
        {
            get
            {
                return ResourceManager.GetString("logTip1", _resourceCulture);
            }
        }
        public static string manageGroup
        {
            get
            {
                return ResourceManager.GetString("manageGroup", _resourceCulture);
            }
        }
        public static string manageGroupT
        {
            get
            {
                return ResourceManager.GetString("manageGroupT", _resourceCulture);
            }
        }
        public static string manageMyShare
        {
            get
            {
                return ResourceManager.GetString("manageMyShare", _resourceCulture);
            }
        }
        public static string manageMyShareTip1
        {
            get
            {
                return ResourceManager.GetString("manageMyShareTip1", _resourceCulture);
            }
        }
        public static string manageSendTask
        {
            get
            {
                return ResourceManager.GetString("manageSendTask", _resourceCulture);
            }
        }
        public static string manageShare
        {
            get
            {
                return ResourceManager.GetString("manageShare", _resourceCulture);
            }
        }
        public static string manageShareTip1
        {
            get
            {
                return ResourceManager.GetString("manageShareTip1", _resourceCulture);
            }
        }
        public static string manageShareTip2
        {
            get
            {
                return ResourceManager.GetString("manageShareTip2", _resourceCulture);
            }
        }
        public static string manageShareTip3
        {
            get
            {
                return ResourceManager.GetString("manageShareTip3", _resourceCulture);
            }
        }
        public static string map
        {
            get
            {
                return ResourceManager.GetString("map", _resourceCulture);
            }
        }
        public static string mapDrive
        {
            get
            {
                return ResourceManager.GetString("mapDrive", _resourceCulture);
            }
        }
        public static string mapDriveF1
        {
            get
            {
                return ResourceManager.GetString("mapDriveF1", _resourceCulture);
            }
        }
        public static string mapDriveF2
        {
            get
            {
                return ResourceManager.GetString("mapDriveF2", _resourceCulture);
            }
        }
        public static string mapDriveF3
        {
            get
            {
                return ResourceManager.GetString("mapDriveF3", _resourceCulture);
            }
        }
        public static string mapDriveF4
        {
            get
            {
                return ResourceManager.GetString("mapDriveF4", _resourceCulture);
            }
        }
        public static string mapDriveF5
        {
            get
            {
                return ResourceManager.GetString("mapDriveF5", _resourceCulture);
            }
        }
        public static string mapDriveF6
        {
            get
            {
                return ResourceManager.GetString("mapDriveF6", _resourceCulture);
            }
        }
        public static string mapDriveFail
        {
            get
            {
                return ResourceManager.GetString("mapDriveFail", _resourceCulture);
            }
        }
        public static string mapDriveSample
        {
            get
            {
                return ResourceManager.GetString("mapDriveSample", _resourceCulture);
            }
        }
        public static string mapDriveSucc
        {
            get
            {
                return ResourceManager.GetString("mapDriveSucc", _resourceCulture);
            }
        }
        public static string mapDriveT
        {
            get
            {
                return ResourceManager.GetString("mapDriveT", _resourceCulture);
            }
        }
        public static string mapDriveTip1
        {
            get
            {
                return ResourceManager.GetString("mapDriveTip1", _resourceCulture);
            }
        }
        public static string mapDriveTip2
        {
            get
            {
                return ResourceManager.GetString("mapDriveTip2", _resourceCulture);
            }
        }
        public static string mapDriveTip3
        {
            get
            {
                return ResourceManager.GetString("mapDriveTip3", _resourceCulture);
            }
        }
        public static string mapDriveTip4
        {
            get
            {
                return ResourceManager.GetString("mapDriveTip4", _resourceCulture);
            }
        }
        public static string mapNow
        {
            get
            {
                return ResourceManager.GetString("mapNow", _resourceCulture);
            }
        }
        public static string mappedDisk
        {
            get
            {
                return ResourceManager.GetString("mappedDisk", _resourceCulture);
            }
        }
        public static string me
        {
            get
            {
                return ResourceManager.GetString("me", _resourceCulture);
            }
        }
        public static string minute1
        {
            get
            {
                return ResourceManager.GetString("minute1", _resourceCulture);
            }
        }
        public static string myComputer
        {
            get
            {
                return ResourceManager.GetString("myComputer", _resourceCulture);
            }
        }
        public static string myShare
        {
            get
            {
                return ResourceManager.GetString("myShare", _resourceCulture);
            }
        }
        public static string name
        {
            get
            {
                return ResourceManager.GetString("name", _resourceCulture);
            }
        }
        public static string needPrivateSP
        {
            get
            {
                return ResourceManager.GetString("needPrivateSP", _resourceCulture);
            }
        }
        public static string needWritePass
        {
            get
            {
                return ResourceManager.GetString("needWritePass", _resourceCulture);
            }
        }
        public static string netDriveMap
        {
            get
            {
                return ResourceManager.GetString("netDriveMap", _resourceCulture);
            }
        }
        public static string netResource
        {
            get
            {
                return ResourceManager.GetString("netResource", _resourceCulture);
            }
        }
        public static string netResources
        {
            get
            {
                return ResourceManager.GetString("netResources", _resourceCulture);
            }
        }
        public static string netResourceT
        {
            get
            {
                return ResourceManager.GetString("netResourceT", _resourceCulture);
            }
        }
        public static string networkSettingTip
        {
            get
            {
                return ResourceManager.GetString("networkSettingTip", _resourceCulture);
            }
        }
        public static string newShareFolderF
        {
            get
            {
                return ResourceManager.GetString("newShareFolderF", _resourceCulture);
            }
        }
        public static string newTask
        {
            get
            {
                return ResourceManager.GetString("newTask", _resourceCulture);
            }
        }
        public static string newTaskTip
        {
            get
            {
                return ResourceManager.GetString("newTaskTip", _resourceCulture);
            }
        }
        public static string no
        {
            get
            {
                return ResourceManager.GetString("no", _resourceCulture);
            }
        }
        public static string noEdit
        {
            get
            {
                return ResourceManager.GetString("noEdit", _resourceCulture);
            }
        }
        public static string noName
        {
            get
            {
                return ResourceManager.GetString("noName", _resourceCulture);
            }
        }
        public static string normal
        {
            get
            {
                return ResourceManager.GetString("normal", _resourceCulture);
            }
        }
        public static string notAdmin
        {
            get
            {
                return ResourceManager.GetString("notAdmin", _resourceCulture);
            }
        }
        public static string notInsideSYRIREN
        {
            get
            {
                return ResourceManager.GetString("notInsideSYRIREN", _resourceCulture);
            }
        }
        public static string ok
        {
            get
            {
                return ResourceManager.GetString("ok", _resourceCulture);
            }
        }
        public static string okButton
        {
            get
            {
                return ResourceManager.GetString("okButton", _resourceCulture);
            }
        }
        public static string oldNR
        {
            get
            {
                return ResourceManager.GetString("oldNR", _resourceCulture);
            }
        }
        public static string onlyConnect
        {
            get
            {
                return ResourceManager.GetString("onlyConnect", _resourceCulture);
            }
        }
        public static string openDirFail
        {
            get
            {
                return ResourceManager.GetString("openDirFail", _resourceCulture);
            }
        }
        public static string openFailNetTip
        {
            get
            {
                return ResourceManager.GetString("openFailNetTip", _resourceCulture);
            }
        }
        public static string openFailTip
        {
            get
            {
                return ResourceManager.GetString("openFailTip", _resourceCulture);
            }
        }
        public static string openFolder
        {
            get
            {
                return ResourceManager.GetString("openFolder", _resourceCulture);
            }
        }
        public static string openFolderFail
        {
            get
            {
                return ResourceManager.GetString("openFolderFail", _resourceCulture);
            }
        }
        public static string openFolderSucc
        {
            get
            {
                return ResourceManager.GetString("openFolderSucc", _resourceCulture);
            }
        }
        public static string openParentFolder
        {
            get
            {
                return ResourceManager.GetString("openParentFolder", _resourceCulture);
            }
        }
        public static string operationFail
        {
            get
            {
                return ResourceManager.GetString("operationFail", _resourceCulture);
            }
        }
        public static string operationTimeout
        {
            get
            {
                return ResourceManager.GetString("operationTimeout", _resourceCulture);
            }
        }
        public static string opNetError
        {
            get
            {
                return ResourceManager.GetString("opNetError", _resourceCulture);
            }
        }
        public static string parentShareFolder
        {
            get
            {
                return ResourceManager.GetString("parentShareFolder", _resourceCulture);
            }
        }
        public static string parentShareItem
        {
            get
            {
                return ResourceManager.GetString("parentShareItem", _resourceCulture);
            }
        }
        public static string passMisMatch
        {
            get
            {
                return ResourceManager.GetString("passMisMatch", _resourceCulture);
            }
        }
        public static string password
        {
            get
            {
                return ResourceManager.GetString("password", _resourceCulture);
            }
        }
        public static string passwordTip
        {
            get
            {
                return ResourceManager.GetString("passwordTip", _resourceCulture);
            }
        }
        public static string path
        {
            get
            {
                return ResourceManager.GetString("path", _resourceCulture);
            }
        }
        public static string pauseButton
        {
            get
            {
                return ResourceManager.GetString("pauseButton", _resourceCulture);
            }
        }
        public static string paused
        {
            get
            {
                return ResourceManager.GetString("paused", _resourceCulture);
            }
        }
        public static string pauseFileF
        {
            get
            {
                return ResourceManager.GetString("pauseFileF", _resourceCulture);
            }
        }
        public static string pauseOrResume
        {
            get
            {
                return ResourceManager.GetString("pauseOrResume", _resourceCulture);
            }
        }
        public static string pauseTaskF1
        {
            get
            {
                return ResourceManager.GetString("pauseTaskF1", _resourceCulture);
            }
        }
        public static string pauseTaskTip
        {
            get
            {
                return ResourceManager.GetString("pauseTaskTip", _resourceCulture);
            }
        }
        public static string pauseTransferFail
        {
            get
            {
                return ResourceManager.GetString("pauseTransferFail", _resourceCulture);
            }
        }
        public static string pauseTransferSucc
        {
            get
            {
                return ResourceManager.GetString("pauseTransferSucc", _resourceCulture);
            }
        }
        public static string pauseTransferTimeOut
        {
            get
            {
                return ResourceManager.GetString("pauseTransferTimeOut", _resourceCulture);
            }
        }
        public static string peer
        {
            get
            {
                return ResourceManager.GetString("peer", _resourceCulture);
            }
        }
        public static string peerCancel
        {
            get
            {
                return ResourceManager.GetString("peerCancel", _resourceCulture);
            }
        }
        public static string peerCancelTip
        {
            get
            {
                return ResourceManager.GetString("peerCancelTip", _resourceCulture);
            }
        }
        public static string peerIP
        {
            get
            {
                return ResourceManager.GetString("peerIP", _resourceCulture);
            }
        }
        public static string peerListNotReady
        {
            get
            {
                return ResourceManager.GetString("peerListNotReady", _resourceCulture);
            }
        }
        public static string peerMayOffline
        {
            get
            {
                return ResourceManager.GetString("peerMayOffline", _resourceCulture);
            }
        }
        public static string playBt
        {
            get
            {
                return ResourceManager.GetString("playBt", _resourceCulture);
            }
        }
        public static string playBTip
        {
            get
            {
                return ResourceManager.GetString("playBTip", _resourceCulture);
            }
        }
        public static string priority
        {
            get
            {
                return ResourceManager.GetString("priority", _resourceCulture);
            }
        }
        public static string priorityT
        {
            get
            {
                return ResourceManager.GetString("priorityT", _resourceCulture);
            }
        }
        public static string priorityTip1
        {
            get
            {
                return ResourceManager.GetString("priorityTip1", _resourceCulture);
            }
        }
        public static string privateReadOnly
        {
            get
            {
                return ResourceManager.GetString("privateReadOnly", _resourceCulture);
            }
        }
        public static string privateReadOnlyTip1
        {
            get
            {
                return ResourceManager.GetString("privateReadOnlyTip1", _resourceCulture);
            }
        }
        public static string privateReadWrite
        {
            get
            {
                return ResourceManager.GetString("privateReadWrite", _resourceCulture);
            }
        }
        public static string privateReadWriteTip1
        {
            get
            {
                return ResourceManager.GetString("privateReadWriteTip1", _resourceCulture);
            }
        }
        public static string privateShare
        {
            get
            {
                return ResourceManager.GetString("privateShare", _resourceCulture);
            }
        }
        public static string progress
        {
            get
            {
                return ResourceManager.GetString("progress", _resourceCulture);
            }
        }
        public static string publicShare
        {
            get
            {
                return ResourceManager.GetString("publicShare", _resourceCulture);
            }
        }
        public static string publishAndDownload
        {
            get
            {
                return ResourceManager.GetString("publishAndDownload", _resourceCulture);
            }
        }
        public static string publishBt
        {
            get
            {
                return ResourceManager.GetString("publishBt", _resourceCulture);
            }
        }
        public static string publishBTip
        {
            get
            {
                return ResourceManager.GetString("publishBTip", _resourceCulture);
            }
        }
        public static string pubReadOnly
        {
            get
            {
                return ResourceManager.GetString("pubReadOnly", _resourceCulture);
            }
        }
        public static string pubReadOnlyTip1
        {
            get
            {
                return ResourceManager.GetString("pubReadOnlyTip1", _resourceCulture);
            }
        }
        public static string ramDisk
        {
            get
            {
                return ResourceManager.GetString("ramDisk", _resourceCulture);
            }
        }
        public static string readOnlyPass
        {
            get
            {
                return ResourceManager.GetString("readOnlyPass", _resourceCulture);
            }
        }
        public static string readOnlyPassTip1
        {
            get
            {
                return ResourceManager.GetString("readOnlyPassTip1", _resourceCulture);
            }
        }
        public static string readonlySysSF
        {
            get
            {
                return ResourceManager.GetString("readonlySysSF", _resourceCulture);
            }
        }
        public static string readWritePass
        {
            get
            {
                return ResourceManager.GetString("readWritePass", _resourceCulture);
            }
        }
        public static string readWritePassTip1
        {
            get
            {
                return ResourceManager.GetString("readWritePassTip1", _resourceCulture);
            }
        }
        public static string receiveComplete
        {
            get
            {
                return ResourceManager.GetString("receiveComplete", _resourceCulture);
            }
        }
        public static string receivedFiles
        {
            get
            {
                return ResourceManager.GetString("receivedFiles", _resourceCulture);
            }
        }
        public static string receiveFailed
        {
            get
            {
                return ResourceManager.GetString("receiveFailed", _resourceCulture);
            }
        }
        public static string receiver
        {
            get
            {
                return ResourceManager.GetString("receiver", _resourceCulture);
            }
        }
        public static string receiveSpeed
        {
            get
            {
                return ResourceManager.GetString("receiveSpeed", _resourceCulture);
            }
        }
        public static string receiving
        {
            get
            {
                return ResourceManager.GetString("receiving", _resourceCulture);
            }
        }
        public static string receivingFiles
        {
            get
            {
                return ResourceManager.GetString("receivingFiles", _resourceCulture);
            }
        }
        public static string receivingFilesT
        {
            get
            {
                return ResourceManager.GetString("receivingFilesT", _resourceCulture);
            }
        }
        public static string recvFileAutoSP
        {
            get
            {
                return ResourceManager.GetString("recvFileAutoSP", _resourceCulture);
            }
        }
        public static string refresh
        {
            get
            {
                return ResourceManager.GetString("refresh", _resourceCulture);
            }
        }
        public static string refreshBt
        {
            get
            {
                return ResourceManager.GetString("refreshBt", _resourceCulture);
            }
        }
        public static string refreshBTip
        {
            get
            {
                return ResourceManager.GetString("refreshBTip", _resourceCulture);
            }
        }
        public static string refreshTaskRecv
        {
            get
            {
                return ResourceManager.GetString("refreshTaskRecv", _resourceCulture);
            }
        }
        public static string registerNew
        {
            get
            {
                return ResourceManager.GetString("registerNew", _resourceCulture);
            }
        }
        public static string remainTime
        {
            get
            {
                return ResourceManager.GetString("remainTime", _resourceCulture);
            }
        }
        public static string remoteDrive
        {
            get
            {
                return ResourceManager.GetString("remoteDrive", _resourceCulture);
            }
        }
        public static string remoteFolder
        {
            get
            {
                return ResourceManager.GetString("remoteFolder", _resourceCulture);
            }
        }
        public static string removableDrive
        {
            get
            {
                return ResourceManager.GetString("removableDrive", _resourceCulture);
            }
        }
        public static string removeButton
        {
            get
            {
                return ResourceManager.GetString("removeButton", _resourceCulture);
            }
        }
        public static string removeFailTip1
        {
            get
            {
                return ResourceManager.GetString("removeFailTip1", _resourceCulture);
            }
        }
        public static string removeFailTip2
        {
            get
            {
                return ResourceManager.GetString("removeFailTip2", _resourceCulture);
            }
        }
        public static string removeFromHistory
        {
            get
            {
                return ResourceManager.GetString("removeFromHistory", _resourceCulture);
            }
        }
        public static string removePBSFail
        {
            get
            {
                return ResourceManager.GetString("removePBSFail", _resourceCulture);
            }
        }
        public static string removePSFail
        {
            get
            {
                return ResourceManager.GetString("removePSFail", _resourceCulture);
            }
        }
        public static string removeSelected
        {
            get
            {
                return ResourceManager.GetString("removeSelected", _resourceCulture);
            }
        }
        public static string removeShareFail
        {
            get
            {
                return ResourceManager.GetString("removeShareFail", _resourceCulture);
            }
        }
        public static string removeShareFolderF
        {
            get
            {
                return ResourceManager.GetString("removeShareFolderF", _resourceCulture);
            }
        }
        public static string renameButton
        {
            get
            {
                return ResourceManager.GetString("renameButton", _resourceCulture);
            }
        }
        public static string renameShareFolderF
        {
            get
            {
                return ResourceManager.GetString("renameShareFolderF", _resourceCulture);
            }
        }
        public static string replaceButton
        {
            get
            {
                return ResourceManager.GetString("replaceButton", _resourceCulture);
            }
        }
        public static string resource
        {
            get
            {
                return ResourceManager.GetString("resource", _resourceCulture);
            }
        }
        public static string restartingSyriren
        {
            get
            {
                return ResourceManager.GetString("restartingSyriren", _resourceCulture);
            }
        }
        public static string resumeButton
        {
            get
            {
                return ResourceManager.GetString("resumeButton", _resourceCulture);
            }
        }
        public static string resumeFileF
        {
            get
            {
                return ResourceManager.GetString("resumeFileF", _resourceCulture);
            }
        }
        public static string resumeFileFTip1
        {
            get
            {
                return ResourceManager.GetString("resumeFileFTip1", _resourceCulture);
            }
        }
        public static string resumeTaskF1
        {
            get
            {
                return ResourceManager.GetString("resumeTaskF1", _resourceCulture);
            }
        }
        public static string resumeTaskTip
        {
            get
            {
                return ResourceManager.GetString("resumeTaskTip", _resourceCulture);
            }
        }
        public static string resumeTransferFail
        {
            get
            {
                return ResourceManager.GetString("resumeTransferFail", _resourceCulture);
            }
        }
        public static string resumeTransferSucc
        {
            get
            {
                return ResourceManager.GetString("resumeTransferSucc", _resourceCulture);
            }
        }
        public static string resumeTransferTimeOut
        {
            get
            {
                return ResourceManager.GetString("resumeTransferTimeOut", _resourceCulture);
            }
        }
        public static string runTime
        {
            get
            {
                return ResourceManager.GetString("runTime", _resourceCulture);
            }
        }
        public static string sameNAExist
        {
            get
            {
                return ResourceManager.GetString("sameNAExist", _resourceCulture);
            }
        }
        public static string saveAs
        {
            get
            {
                return ResourceManager.GetString("saveAs", _resourceCulture);
            }
        }
        public static string saveAsBt
        {
            get
            {
                return ResourceManager.GetString("saveAsBt", _resourceCulture);
            }
        }
        public static string savePassSetF
        {
            get
            {
                return ResourceManager.GetString("savePassSetF", _resourceCulture);
            }
        }
        public static string savePath
        {
            get
            {
                return ResourceManager.GetString("savePath", _resourceCulture);
            }
        }
        public static string saveToPath
        {
            get
            {
                return ResourceManager.GetString("saveToPath", _resourceCulture);
            }
        }
        public static string search
        {
            get
            {
                return ResourceManager.GetString("search", _resourceCulture);
            }
        }
        public static string searchFile
        {
            get
            {
                return ResourceManager.GetString("searchFile", _resourceCulture);
            }
        }
        public static string searchResultTip
        {
            get
            {
                return ResourceManager.GetString("searchResultTip", _resourceCulture);
            }
        }
        public static string second1
        {
            get
            {
                return ResourceManager.GetString("second1", _resourceCulture);
            }
        }
        public static string selectAll
        {
            get
            {
                return ResourceManager.GetString("selectAll", _resourceCulture);
            }
        }
        public static string selectdestination
        {
            get
            {
                return ResourceManager.GetString("selectdestination", _resourceCulture);
            }
        }
        public static string selectFolder
        {
            get
            {
                return ResourceManager.GetString("selectFolder", _resourceCulture);
            }
        }
        public static string selectNone
        {
            get
            {
                return ResourceManager.GetString("selectNone", _resourceCulture);
            }
        }
        public static string selectShareFolder
        {
            get
            {
                return ResourceManager.GetString("selectShareFolder", _resourceCulture);
            }
        }
        public static string selectShareToRemove
        {
            get
            {
                return ResourceManager.GetString("selectShareToRemove", _resourceCulture);
            }
        }
        public static string selectUploadF
        {
            get
            {
                return ResourceManager.GetString("selectUploadF", _resourceCulture);
            }
        }
        public static string selectUploadF1
        {
            get
            {
                return ResourceManager.GetString("selectUploadF1", _resourceCulture);
            }
        }
        public static string selectUploadFile
        {
            get
            {
                return ResourceManager.GetString("selectUploadFile", _resourceCulture);
            }
        }
        public static string selectUploadToFolder
        {
            get
            {
                return ResourceManager.GetString("selectUploadToFolder", _resourceCulture);
            }
        }
        public static string selectUTFIShareFolder
        {
            get
            {
                return ResourceManager.GetString("selectUTFIShareFolder", _resourceCulture);
            }
        }
        public static string self
        {
            get
            {
                return ResourceManager.GetString("self", _resourceCulture);
            }
        }
        public static string selfP
        {
            get
            {
                return ResourceManager.GetString("selfP", _resourceCulture);
            }
        }
        public static string selfShareAdmin
        {
            get
            {
                return ResourceManager.GetString("selfShareAdmin", _resourceCulture);
            }
        }
        public static string sendButton
        {
            get
            {
                return ResourceManager.GetString("sendButton", _resourceCulture);
            }
        }
        public static string sendComplete
        {
            get
            {
                return ResourceManager.GetString("sendComplete", _resourceCulture);
            }
        }
        public static string sender
        {
            get
            {
                return ResourceManager.GetString("sender", _resourceCulture);
            }
        }
        public static string sendFailed
        {
            get
            {
                return ResourceManager.GetString("sendFailed", _resourceCulture);
            }
        }
        public static string sendFile
        {
            get
            {
                return ResourceManager.GetString("sendFile", _resourceCulture);
            }
        }
        public static string sendFileTask
        {
            get
            {
                return ResourceManager.GetString("sendFileTask", _resourceCulture);
            }
        }
        public static string sending
        {
            get
            {
                return ResourceManager.GetString("sending", _resourceCulture);
            }
        }
        public static string sendingFiles
        {
            get
            {
                return ResourceManager.GetString("sendingFiles", _resourceCulture);
            }
        }
        public static string sendTo
        {
            get
            {
                return ResourceManager.GetString("sendTo", _resourceCulture);
            }
        }
        public static string setAutoSendPeersFail
        {
            get
            {
                return ResourceManager.GetString("setAutoSendPeersFail", _resourceCulture);
            }
        }
        public static string setAutoSendPeersSucc
        {
            get
            {
                return ResourceManager.GetString("setAutoSendPeersSucc", _resourceCulture);
            }
        }
        public static string setGlobalPass
        {
            get
            {
                return ResourceManager.GetString("setGlobalPass", _resourceCulture);
            }
        }
        public static string setPrivatePS
        {
            get
            {
                return ResourceManager.GetString("setPrivatePS", _resourceCulture);
            }
        }
        public static string setPrivatePSFail
        {
            get
            {
                return ResourceManager.GetString("setPrivatePSFail", _resourceCulture);
            }
        }
        public static string setPrivatePSSucc
        {
            get
            {
                return ResourceManager.GetString("setPrivatePSSucc", _resourceCulture);
            }
        }
        public static string setPTSBt
        {
            get
            {
                return ResourceManager.GetString("setPTSBt", _resourceCulture);
            }
        }
        public static string setPTSBTip
        {
            get
            {
                return ResourceManager.GetString("setPTSBTip", _resourceCulture);
            }
        }
        public static string setSavePathFail
        {
            get
            {
                return ResourceManager.GetString("setSavePathFail", _resourceCulture);
            }
        }
        public static string setSavePathSucc
        {
            get
            {
                return ResourceManager.GetString("setSavePathSucc", _resourceCulture);
            }
        }
        public static string setSBt
        {
            get
            {
                return ResourceManager.GetString("setSBt", _resourceCulture);
            }
        }
        public static string setSBTip
        {
            get
            {
                return ResourceManager.GetString("setSBTip", _resourceCulture);
            }
        }
        public static string settingButton
        {
            get
            {
                return ResourceManager.GetString("settingButton", _resourceCulture);
            }
        }
        public static string setUseHTTPFail
        {
            get
            {
                return ResourceManager.GetString("setUseHTTPFail", _resourceCulture);
            }
        }
        public static string setUseHTTPSucc
        {
            get
            {
                return ResourceManager.GetString("setUseHTTPSucc", _resourceCulture);
            }
        }
        public static string setSyrirenUserF
        {
            get
            {
                return ResourceManager.GetString("setSyrirenUserF", _resourceCulture);
            }
        }
        public static string shareFailTip
        {
            get
            {
                return ResourceManager.GetString("shareFailTip", _resourceCulture);
            }
        }
        public static string shareFailTip1
        {
            get
            {
                return ResourceManager.GetString("shareFailTip1", _resourceCulture);
            }
        }
        public static string shareFolder
        {
            get
            {
                return ResourceManager.GetString("shareFolder", _resourceCulture);
            }
        }
        public static string shareFolderEF
        {
            get
            {
                return ResourceManager.GetString("shareFolderEF", _resourceCulture);
            }
        }
        public static string shareFolderName
        {
            get
            {
                return ResourceManager.GetString("shareFolderName", _resourceCulture);
            }
        }
        public static string shareFolderSAOF
        {
            get
            {
                return ResourceManager.GetString("shareFolderSAOF", _resourceCulture);
            }
        }
        public static string shareFolderTip1
        {
            get
            {
                return ResourceManager.GetString("shareFolderTip1", _resourceCulture);
            }
        }
        public static string shareItem
        {
            get
            {
                return ResourceManager.GetString("shareItem", _resourceCulture);
            }
        }
        public static string shareItemTip1
        {
            get
            {
                return ResourceManager.GetString("shareItemTip1", _resourceCulture);
            }
        }
        public static string shareOf
        {
            get
            {
                return ResourceManager.GetString("shareOf", _resourceCulture);
            }
        }
        public static string sharePrivateSuccTip
        {
            get
            {
                return ResourceManager.GetString("sharePrivateSuccTip", _resourceCulture);
            }
        }
        public static string sharePublicFailTip
        {
            get
            {
                return ResourceManager.GetString("sharePublicFailTip", _resourceCulture);
            }
        }
        public static string shareRootTip1
        {
            get
            {
                return ResourceManager.GetString("shareRootTip1", _resourceCulture);
            }
        }
        public static string shareRootTip2
        {
            get
            {
                return ResourceManager.GetString("shareRootTip2", _resourceCulture);
            }
        }
        public static string shareSSFF
        {
            get
            {
                return ResourceManager.GetString("shareSSFF", _resourceCulture);
            }
        }
        public static string shareSSFileF
        {
            get
            {
                return ResourceManager.GetString("shareSSFileF", _resourceCulture);
            }
        }
        public static string shareSubItem
        {
            get
            {
                return ResourceManager.GetString("shareSubItem", _resourceCulture);
            }
        }
        public static string shareSubItemTip1
        {
            get
            {
                return ResourceManager.GetString("shareSubItemTip1", _resourceCulture);
            }
        }
        public static string shareSuccTip
        {
            get
            {
                return ResourceManager.GetString("shareSuccTip", _resourceCulture);
            }
        }
        public static string size
        {
            get
            {
                return ResourceManager.GetString("size", _resourceCulture);
            }
        }
        public static string sizeTip
        {
            get
            {
                return ResourceManager.GetString("sizeTip", _resourceCulture);
            }
        }
        public static string speed
        {
            get
            {
                return ResourceManager.GetString("speed", _resourceCulture);
            }
        }
        public static string startConfig
        {
            get
            {
                return ResourceManager.GetString("startConfig", _resourceCulture);
            }
        }
        public static string startTime
        {
            get
            {
                return ResourceManager.GetString("startTime", _resourceCulture);
            }
        }
        public static string status
        {
            get
            {
                return ResourceManager.GetString("status", _resourceCulture);
            }
        }
        public static string stopButton
        {
            get
            {
                return ResourceManager.GetString("stopButton", _resourceCulture);
            }
        }
        public static string stopFileF
        {
            get
            {
                return ResourceManager.GetString("stopFileF", _resourceCulture);
            }
        }
        public static string stopTaskF1
        {
            get
            {
                return ResourceManager.GetString("stopTaskF1", _resourceCulture);
            }
        }
        public static string stopTaskTip
        {
            get
            {
                return ResourceManager.GetString("stopTaskTip", _resourceCulture);
            }
        }
        public static string stopTime
        {
            get
            {
                return ResourceManager.GetString("stopTime", _resourceCulture);
            }
        }
        public static string submitButton
        {
            get
            {
                return ResourceManager.GetString("submitButton", _resourceCulture);
            }
        }
        public static string switchVBt
        {
            get
            {
                return ResourceManager.GetString("switchVBt", _resourceCulture);
            }
        }
        public static string switchVBTip
        {
            get
            {
                return ResourceManager.GetString("switchVBTip", _resourceCulture);
            }
        }
        public static string sysError
        {
            get
            {
                return ResourceManager.GetString("sysError", _resourceCulture);
            }
        }
        public static string taskConfigT1
        {
            get
            {
                return ResourceManager.GetString("taskConfigT1", _resourceCulture);
            }
        }
        public static string taskConfigT2
        {
            get
            {
                return ResourceManager.GetString("taskConfigT2", _resourceCulture);
            }
        }
        public static string taskDone
        {
            get
            {
                return ResourceManager.GetString("taskDone", _resourceCulture);
            }
        }
        public static string taskHisTip1
        {
            get
            {
                return ResourceManager.GetString("taskHisTip1", _resourceCulture);
            }
        }
        public static string taskHisTip2
        {
            get
            {
                return ResourceManager.GetString("taskHisTip2", _resourceCulture);
            }
        }
        public static string taskHomeT1
        {
            get
            {
                return ResourceManager.GetString("taskHomeT1", _resourceCulture);
            }
        }
        public static string taskHomeT10
        {
            get
            {
                return ResourceManager.GetString("taskHomeT10", _resourceCulture);
            }
        }
        public static string taskHomeT11
        {
            get
            {
                return ResourceManager.GetString("taskHomeT11", _resourceCulture);
            }
        }
        public static string taskHomeT12
        {
            get
            {
                return ResourceManager.GetString("taskHomeT12", _resourceCulture);
            }
        }
        public static string taskHomeT2
        {
            get
            {
                return ResourceManager.GetString("taskHomeT2", _resourceCulture);
            }
        }
        public static string taskHomeT3
        {
            get
            {
                return ResourceManager.GetString("taskHomeT3", _resourceCulture);
            }
        }
        public static string taskHomeT4
        {
            get
            {
                return ResourceManager.GetString("taskHomeT4", _resourceCulture);
            }
        }
        public static string taskHomeT5
        {
            get
            {
                return ResourceManager.GetString("taskHomeT5", _resourceCulture);
            }
        }
        public static string taskHomeT6
        {
            get
            {
                return ResourceManager.GetString("taskHomeT6", _resourceCulture);
            }
        }
        public static string taskHomeT7
        {
            get
            {
                return ResourceManager.GetString("taskHomeT7", _resourceCulture);
            }
        }
        public static string taskHomeT8
        {
            get
            {
                return ResourceManager.GetString("taskHomeT8", _resourceCulture);
            }
        }
        public static string taskHomeT9
        {
            get
            {
                return ResourceManager.GetString("taskHomeT9", _resourceCulture);
            }
        }
        public static string taskIndexT
        {
            get
            {
                return ResourceManager.GetString("taskIndexT", _resourceCulture);
            }
        }
        public static string taskItemListT
        {
            get
            {
                return ResourceManager.GetString("taskItemListT", _resourceCulture);
            }
        }
        public static string taskModePriFist
        {
            get
            {
                return ResourceManager.GetString("taskModePriFist", _resourceCulture);
            }
        }
        public static string taskModePriFistTip
        {
            get
            {
                return ResourceManager.GetString("taskModePriFistTip", _resourceCulture);
            }
        }
        public static string taskModeTimeFist
        {
            get
            {
                return ResourceManager.GetString("taskModeTimeFist", _resourceCulture);
            }
        }
        public static string taskModeTimeFistTip
        {
            get
            {
                return ResourceManager.GetString("taskModeTimeFistTip", _resourceCulture);
            }
        }
        public static string taskName
        {
            get
            {
                return ResourceManager.GetString("taskName", _resourceCulture);
            }
        }
        public static string taskNameTip
        {
            get
            {
                return ResourceManager.GetString("taskNameTip", _resourceCulture);
            }
        }
        public static string taskNotEnableTip
        {
            get
            {
                return ResourceManager.GetString("taskNotEnableTip", _resourceCulture);
            }
        }
        public static string taskPriModeT
        {
            get
            {
                return ResourceManager.GetString("taskPriModeT", _resourceCulture);
            }
        }
        public static string taskSetF1
        {
            get
            {
                return ResourceManager.GetString("taskSetF1", _resourceCulture);
            }
        }
        public static string taskSetF2
        {
            get
            {
                return ResourceManager.GetString("taskSetF2", _resourceCulture);
            }
        }
        public static string taskSetF3
        {
            get
            {
                return ResourceManager.GetString("taskSetF3", _resourceCulture);
            }
        }
        public static string taskSetF4
        {
            get
            {
                return ResourceManager.GetString("taskSetF4", _resourceCulture);
            }
        }
        public static string taskSetting
        {
            get
            {
                return ResourceManager.GetString("taskSetting", _resourceCulture);
            }
        }
        public static string taskState
        {
            get
            {
                return ResourceManager.GetString("taskState", _resourceCulture);
            }
        }
        public static string taskStateP
        {
            get
            {
                return ResourceManager.GetString("taskStateP", _resourceCulture);
            }
        }
        public static string time
        {
            get
            {
                return ResourceManager.GetString("time", _resourceCulture);
            }
        }
        public static string timeout
        {
            get
            {
                return ResourceManager.GetString("timeout", _resourceCulture);
            }
        }
        public static string totalProgress
        {
            get
            {
                return ResourceManager.GetString("totalProgress", _resourceCulture);
            }
        }
        public static string totalSpeed
        {
            get
            {
                return ResourceManager.GetString("totalSpeed", _resourceCulture);
            }
        }
        public static string totalTime
        {
            get
            {
                return ResourceManager.GetString("totalTime", _resourceCulture);
            }
        }
        public static string totalTimeS
        {
            get
            {
                return ResourceManager.GetString("totalTimeS", _resourceCulture);
            }
        }
        public static string transferDetail
        {
            get
            {
                return ResourceManager.GetString("transferDetail", _resourceCulture);
            }
        }
        public static string transfered
        {
            get
            {
                return ResourceManager.GetString("transfered", _resourceCulture);
            }
        }
        public static string transferring
        {
            get
            {
                return ResourceManager.GetString("transferring", _resourceCulture);
            }
        }
        public static string transferState
        {
            get
            {
                return ResourceManager.GetString("transferState", _resourceCulture);
            }
        }
        public static string tryReSend
        {
            get
            {
                return ResourceManager.GetString("tryReSend", _resourceCulture);
            }
        }
        public static string unknown
        {
            get
            {
                return ResourceManager.GetString("unknown", _resourceCulture);
            }
        }
        public static string unknownAT
        {
            get
            {
                return ResourceManager.GetString("unknownAT", _resourceCulture);
            }
        }
        public static string unknownRecord
        {
            get
            {
                return ResourceManager.GetString("unknownRecord", _resourceCulture);
            }
        }
        public static string unMapDrive
        {
            get
            {
                return ResourceManager.GetString("unMapDrive", _resourceCulture);
            }
        }
        public static string unMapDriveFail
        {
            get
            {
                return ResourceManager.GetString("unMapDriveFail", _resourceCulture);
            }
        }
        public static string unMapDriveSucc
        {
            get
            {
                return ResourceManager.GetString("unMapDriveSucc", _resourceCulture);
            }
        }
        public static string unmapped
        {
            get
            {
                return ResourceManager.GetString("unmapped", _resourceCulture);
            }
        }
        public static string upBTip
        {
            get
            {
                return ResourceManager.GetString("upBTip", _resourceCulture);
            }
        }
        public static string upButton
        {
            get
            {
                return ResourceManager.GetString("upButton", _resourceCulture);
            }
        }
        public static string upload
        {
            get
            {
                return ResourceManager.GetString("upload", _resourceCulture);
            }
        }
        public static string uploadCheckFailed
        {
            get
            {
                return ResourceManager.GetString("uploadCheckFailed", _resourceCulture);
            }
        }
        public static string uploadComplete
        {
            get
            {
                return ResourceManager.GetString("uploadComplete", _resourceCulture);
            }
        }
        public static string uploadDownload
        {
            get
            {
                return ResourceManager.GetString("uploadDownload", _resourceCulture);
            }
        }
        public static string uploadDownload1
        {
            get
            {
                return ResourceManager.GetString("uploadDownload1", _resourceCulture);
            }
        }
        public static string uploadDownload2
        {
            get
            {
                return ResourceManager.GetString("uploadDownload2", _resourceCulture);
            }
        }
        public static string uploadDownload3
        {
            get
            {
                return ResourceManager.GetString("uploadDownload3", _resourceCulture);
            }
        }
        public static string uploadDownload4
        {
            get
            {
                return ResourceManager.GetString("uploadDownload4", _resourceCulture);
            }
        }
        public static string uploadDownloadFile
        {
            get
            {
                return ResourceManager.GetString("uploadDownloadFile", _resourceCulture);
            }
        }
        public static string uploadEmptyF
        {
            get
            {
                return ResourceManager.GetString("uploadEmptyF", _resourceCulture);
            }
        }
        public static string uploadFail
        {
            get
            {
                return ResourceManager.GetString("uploadFail", _resourceCulture);
            }
        }
        public static string uploadFile
        {
            get
            {
                return ResourceManager.GetString("uploadFile", _resourceCulture);
            }
        }
        public static string uploadHOF
        {
            get
            {
                return ResourceManager.GetString("uploadHOF", _resourceCulture);
            }
        }
        public static string uploadNotEnabled
        {
            get
            {
                return ResourceManager.GetString("uploadNotEnabled", _resourceCulture);
            }
        }
        public static string uploadOF
        {
            get
            {
                return ResourceManager.GetString("uploadOF", _resourceCulture);
            }
        }
        public static string uploadPosFailTip1
        {
            get
            {
                return ResourceManager.GetString("uploadPosFailTip1", _resourceCulture);
            }
        }
        public static string uploadPosFailTip2
        {
            get
            {
                return ResourceManager.GetString("uploadPosFailTip2", _resourceCulture);
            }
        }
        public static string uploadSpaceFailed
        {
            get
            {
                return ResourceManager.GetString("uploadSpaceFailed", _resourceCulture);
            }
        }
        public static string uploadSpaceFailTip1
        {
            get
            {
                return ResourceManager.GetString("uploadSpaceFailTip1", _resourceCulture);
            }
        }
        public static string uploadSpeed
        {
            get
            {
                return ResourceManager.GetString("uploadSpeed", _resourceCulture);
            }
        }
        public static string uploadSpeedS
        {
            get
            {
                return ResourceManager.GetString("uploadSpeedS", _resourceCulture);
            }
        }
        public static string useHTTPTip
        {
            get
            {
                return ResourceManager.GetString("useHTTPTip", _resourceCulture);
            }
        }
        public static string userName
        {
            get
            {
                return ResourceManager.GetString("userName", _resourceCulture);
            }
        }
        public static string userTip
        {
            get
            {
                return ResourceManager.GetString("userTip", _resourceCulture);
            }
        }
        public static string v2vDisableTip
        {
            get
            {
                return ResourceManager.GetString("v2vDisableTip", _resourceCulture);
            }
        }
        public static string v2vErrorCB
        {
            get
            {
                return ResourceManager.GetString("v2vErrorCB", _resourceCulture);
            }
        }
        public static string v2vErrorDB
        {
            get
            {
                return ResourceManager.GetString("v2vErrorDB", _resourceCulture);
            }
        }
        public static string v2vErrorEF
        {
            get
            {
                return ResourceManager.GetString("v2vErrorEF", _resourceCulture);
            }
        }
        public static string v2vErrorFNE
        {
            get
            {
                return ResourceManager.GetString("v2vErrorFNE", _resourceCulture);
            }
        }
        public static string v2vErrorFO
        {
            get
            {
                return ResourceManager.GetString("v2vErrorFO", _resourceCulture);
            }
        }
        public static string v2vErrorFT
        {
            get
            {
                return ResourceManager.GetString("v2vErrorFT", _resourceCulture);
            }
        }
        public static string v2vErrorFTD
        {
            get
            {
                return ResourceManager.GetString("v2vErrorFTD", _resourceCulture);
            }
        }
        public static string v2vErrorFTL
        {
            get
            {
                return ResourceManager.GetString("v2vErrorFTL", _resourceCulture);
            }
        }
        public static string v2vErrorIF
        {
            get
            {
                return ResourceManager.GetString("v2vErrorIF", _resourceCulture);
            }
        }
        public static string v2vErrorINE
        {
            get
            {
                return ResourceManager.GetString("v2vErrorINE", _resourceCulture);
            }
        }
        public static string v2vErrorInitSend
        {
            get
            {
                return ResourceManager.GetString("v2vErrorInitSend", _resourceCulture);
            }
        }
        public static string v2vErrorIP
        {
            get
            {
                return ResourceManager.GetString("v2vErrorIP", _resourceCulture);
            }
        }
        public static string v2vErrorNS
        {
            get
            {
                return ResourceManager.GetString("v2vErrorNS", _resourceCulture);
            }
        }
        public static string v2vErrorPeerRefuse
        {
            get
            {
                return ResourceManager.GetString("v2vErrorPeerRefuse", _resourceCulture);
            }
        }
        public static string v2vErrorPM
        {
            get
            {
                return ResourceManager.GetString("v2vErrorPM", _resourceCulture);
            }
        }
        public static string v2vErrorPTQF
        {
            get
            {
                return ResourceManager.GetString("v2vErrorPTQF", _resourceCulture);
            }
        }
        public static string v2vErrorQF
        {
            get
            {
                return ResourceManager.GetString("v2vErrorQF", _resourceCulture);
            }
        }
        public static string v2vErrorSE
        {
            get
            {
                return ResourceManager.GetString("v2vErrorSE", _resourceCulture);
            }
        }
        public static string v2vErrorSP
        {
            get
            {
                return ResourceManager.GetString("v2vErrorSP", _resourceCulture);
            }
        }
        public static string v2vErrorSucc
        {
            get
            {
                return ResourceManager.GetString("v2vErrorSucc", _resourceCulture);
            }
        }
        public static string v2vErrorTQF
        {
            get
            {
                return ResourceManager.GetString("v2vErrorTQF", _resourceCulture);
            }
        }
        public static string v2vErrorUINE
        {
            get
            {
                return ResourceManager.GetString("v2vErrorUINE", _resourceCulture);
            }
        }
        public static string v2vErrorUP
        {
            get
            {
                return ResourceManager.GetString("v2vErrorUP", _resourceCulture);
            }
        }
        public static string v2vErrorUserCancel
        {
            get
            {
                return ResourceManager.GetString("v2vErrorUserCancel", _resourceCulture);
            }
        }
        public static string v2vErrorVNE
        {
            get
            {
                return ResourceManager.GetString("v2vErrorVNE", _resourceCulture);
            }
        }
        public static string v2vTaskDisableTip
        {
            get
            {
                return ResourceManager.GetString("v2vTaskDisableTip", _resourceCulture);
            }
        }
        public static string versionT
        {
            get
            {
                return ResourceManager.GetString("versionT", _resourceCulture);
            }
        }
        public static string vFolderExists
        {
            get
            {
                return ResourceManager.GetString("vFolderExists", _resourceCulture);
            }
        }
        public static string syrirenFileExpress
        {
            get
            {
                return ResourceManager.GetString("syrirenFileExpress", _resourceCulture);
            }
        }
        public static string waitPlease
        {
            get
            {
                return ResourceManager.GetString("waitPlease", _resourceCulture);
            }
        }
        public static string warn
        {
            get
            {
                return ResourceManager.GetString("warn", _resourceCulture);
            }
        }
        public static string warnCaption
        {
            get
            {
                return ResourceManager.GetString("warnCaption", _resourceCulture);
            }
        }
        public static string week0
        {
            get
            {
                return ResourceManager.GetString("week0", _resourceCulture);
            }
        }
        public static string week1
        {
            get
            {
                return ResourceManager.GetString("week1", _resourceCulture);
            }
        }
        public static string week2
        {
            get
            {
                return ResourceManager.GetString("week2", _resourceCulture);
            }
        }
        public static string week3
        {
            get
            {
                return ResourceManager.GetString("week3", _resourceCulture);
            }
        }
        public static string week4
        {
            get
            {
                return ResourceManager.GetString("week4", _resourceCulture);
            }
        }
        public static string week5
        {
            get
            {
                return ResourceManager.GetString("week5", _resourceCulture);
            }
        }
        public static string week6
        {
            get
            {
                return ResourceManager.GetString("week6", _resourceCulture);
            }
        }
        public static string weekDay
        {
            get
            {
                return ResourceManager.GetString("weekDay", _resourceCulture);
            }
        }
        public static string winDownloadT1
        {
            get
            {
                return ResourceManager.GetString("winDownloadT1", _resourceCulture);
            }
        }
        public static string winDownloadTip1
        {
            get
            {
                return ResourceManager.GetString("winDownloadTip1", _resourceCulture);
            }
        }
        public static string winDownloadTip2
        {
            get
            {
                return ResourceManager.GetString("winDownloadTip2", _resourceCulture);
            }
        }
        public static string winDownloadTip4
        {
            get
            {
                return ResourceManager.GetString("winDownloadTip4", _resourceCulture);
            }
        }
        public static string winEAccessDenied
        {
            get
            {
                return ResourceManager.GetString("winEAccessDenied", _resourceCulture);
            }
        }
        public static string winEBadPathname
        {
            get
            {
                return ResourceManager.GetString("winEBadPathname", _resourceCulture);
            }
        }
        public static string winEDiskFull
        {
            get
            {
                return ResourceManager.GetString("winEDiskFull", _resourceCulture);
            }
        }
        public static string winEDiskTooFragmented
        {
            get
            {
                return ResourceManager.GetString("winEDiskTooFragmented", _resourceCulture);
            }
        }
        public static string winEDriveLocked
        {
            get
            {
                return ResourceManager.GetString("winEDriveLocked", _resourceCulture);
            }
        }
        public static string winEFileAlreadyExist
        {
            get
            {
                return ResourceManager.GetString("winEFileAlreadyExist", _resourceCulture);
            }
        }
        public static string winEFileExists
        {
            get
            {
                return ResourceManager.GetString("winEFileExists", _resourceCulture);
            }
        }
        public static string winEFileNotFound
        {
            get
            {
                return ResourceManager.GetString("winEFileNotFound", _resourceCulture);
            }
        }
        public static string winEHandleDiskFull
        {
            get
            {
                return ResourceManager.GetString("winEHandleDiskFull", _resourceCulture);
            }
        }
        public static string winELockViolation
        {
            get
            {
                return ResourceManager.GetString("winELockViolation", _resourceCulture);
            }
        }
        public static string winEPathNotFound
        {
            get
            {
                return ResourceManager.GetString("winEPathNotFound", _resourceCulture);
            }
        }
        public static string winESharingViolation
        {
            get
            {
                return ResourceManager.GetString("winESharingViolation", _resourceCulture);
            }
        }
        public static string winETooManyOpenFiles
        {
            get
            {
                return ResourceManager.GetString("winETooManyOpenFiles", _resourceCulture);
            }
        }
        public static string winLogOutTip1
        {
            get
            {
                return ResourceManager.GetString("winLogOutTip1", _resourceCulture);
            }
        }
        public static string winLogOutTip2
        {
            get
            {
                return ResourceManager.GetString("winLogOutTip2", _resourceCulture);
            }
        }
        public static string winLogOutTip3
        {
            get
            {
                return ResourceManager.GetString("winLogOutTip3", _resourceCulture);
            }
        }
        public static string winReplaceTip1
        {
            get
            {
                return ResourceManager.GetString("winReplaceTip1", _resourceCulture);
            }
        }
        public static string winUploadT1
        {
            get
            {
                return ResourceManager.GetString("winUploadT1", _resourceCulture);
            }
        }
        public static string yes
        {
            get
            {
                return ResourceManager.GetString("yes", _resourceCulture);
            }
        }
        public static string youCan
        {
            get
            {
                return ResourceManager.GetString("youCan", _resourceCulture);
            }
        }

        public static string addTaskTip3Format(object arg0) => string.Format(_resourceCulture, addTaskTip3, arg0);
        public static string addToShareFolder2Format(object arg0) => string.Format(_resourceCulture, addToShareFolder2, arg0);
        public static string browseFailFormat(object arg0, object arg1) => string.Format(_resourceCulture, browseFail, arg0, arg1);
        public static string browseFTip1Format(object arg0, object arg1) => string.Format(_resourceCulture, browseFTip1, arg0, arg1);
        public static string browsePosFTip1Format(object arg0) => string.Format(_resourceCulture, browsePosFTip1, arg0);
        public static string browsePosFTip2Format(object arg0) => string.Format(_resourceCulture, browsePosFTip2, arg0);
        public static string browseVerFFormat(object arg0) => string.Format(_resourceCulture, browseVerF, arg0);
        public static string checkSizeFFormat(object arg0) => string.Format(_resourceCulture, checkSizeF, arg0);
        public static string delHisotyItemFFormat(object arg0) => string.Format(_resourceCulture, delHisotyItemF, arg0);
        public static string delHistoryItemFFormat(object arg0) => string.Format(_resourceCulture, delHistoryItemF, arg0);
        public static string downloadEmptyFFormat(object arg0) => string.Format(_resourceCulture, downloadEmptyF, arg0);
        public static string downloadFailFormat(object arg0, object arg1) => string.Format(_resourceCulture, downloadFail, arg0, arg1);
        public static string downloadFileFailTipFormat(object arg0) => string.Format(_resourceCulture, downloadFileFailTip, arg0);
        public static string downloadPosF2Format(object arg0) => string.Format(_resourceCulture, downloadPosF2, arg0);
        public static string downloadVerFFormat(object arg0) => string.Format(_resourceCulture, downloadVerF, arg0);
        public static string editTaskF1Format(object arg0) => string.Format(_resourceCulture, editTaskF1, arg0);
        public static string fileTimeSenderTipFormat(object arg0, object arg1, object arg2) => string.Format(_resourceCulture, fileTimeSenderTip, arg0, arg1, arg2);
        public static string freeSpaceOfFormat(object arg0) => string.Format(_resourceCulture, freeSpaceOf, arg0);
        public static string getPeerFileSizeFFormat(object arg0) => string.Format(_resourceCulture, getPeerFileSizeF, arg0);
        public static string mapDriveF1Format(object arg0) => string.Format(_resourceCulture, mapDriveF1, arg0);
        public static string mapDriveF5Format(object arg0) => string.Format(_resourceCulture, mapDriveF5, arg0);
        public static string openFailNetTipFormat(object arg0) => string.Format(_resourceCulture, openFailNetTip, arg0);
        public static string openFailTipFormat(object arg0) => string.Format(_resourceCulture, openFailTip, arg0);
        public static string openFolderFailFormat(object arg0) => string.Format(_resourceCulture, openFolderFail, arg0);
        public static string openFolderSuccFormat(object arg0) => string.Format(_resourceCulture, openFolderSucc, arg0);
        public static string pauseTaskF1Format(object arg0, object arg1) => string.Format(_resourceCulture, pauseTaskF1, arg0, arg1);
        public static string removePBSFailFormat(object arg0) => string.Format(_resourceCulture, removePBSFail, arg0);
        public static string removePSFailFormat(object arg0) => string.Format(_resourceCulture, removePSFail, arg0);
        public static string resumeTaskF1Format(object arg0, object arg1) => string.Format(_resourceCulture, resumeTaskF1, arg0, arg1);
        public static string shareFailTipFormat(object arg0) => string.Format(_resourceCulture, shareFailTip, arg0);
        public static string shareFailTip1Format(object arg0) => string.Format(_resourceCulture, shareFailTip1, arg0);
        public static string shareOfFormat(object arg0) => string.Format(_resourceCulture, shareOf, arg0);
        public static string sharePrivateSuccTipFormat(object arg0) => string.Format(_resourceCulture, sharePrivateSuccTip, arg0);
        public static string sharePublicFailTipFormat(object arg0) => string.Format(_resourceCulture, sharePublicFailTip, arg0);
        public static string shareSuccTipFormat(object arg0) => string.Format(_resourceCulture, shareSuccTip, arg0);
        public static string stopTaskF1Format(object arg0, object arg1) => string.Format(_resourceCulture, stopTaskF1, arg0, arg1);
        public static string uploadEmptyFFormat(object arg0) => string.Format(_resourceCulture, uploadEmptyF, arg0);
        public static string uploadFailFormat(object arg0) => string.Format(_resourceCulture, uploadFail, arg0);
        public static string uploadNotEnabledFormat(object arg0) => string.Format(_resourceCulture, uploadNotEnabled, arg0);
        public static string uploadOFFormat(object arg0) => string.Format(_resourceCulture, uploadOF, arg0);
        public static string uploadPosFailTip1Format(object arg0) => string.Format(_resourceCulture, uploadPosFailTip1, arg0);
        public static string uploadPosFailTip2Format(object arg0) => string.Format(_resourceCulture, uploadPosFailTip2, arg0);
        public static string uploadSpaceFailTip1Format(object arg0) => string.Format(_resourceCulture, uploadSpaceFailTip1, arg0);
        public static string winDownloadTip1Format(object arg0, object arg1) => string.Format(_resourceCulture, winDownloadTip1, arg0, arg1);

        public class ResourceNames
        {
            public const string accessControl = "accessControl";
            public const string accessType = "accessType";
            public const string @add = "add";
            public const string addFile = "addFile";
            public const string addMember = "addMember";
            public const string addNewShareFolder = "addNewShareFolder";
            public const string addNewTask = "addNewTask";
            public const string addShare = "addShare";
            public const string addShareFolder = "addShareFolder";
            public const string addShareItem = "addShareItem";
            public const string addShareWinTip1 = "addShareWinTip1";
            public const string addTaskTip1 = "addTaskTip1";
            public const string addTaskTip2 = "addTaskTip2";
            public const string addTaskTip3 = "addTaskTip3";
            public const string addTaskTip4 = "addTaskTip4";
            public const string addTaskTip5 = "addTaskTip5";
            public const string addTaskTip6 = "addTaskTip6";
            public const string addTaskTip7 = "addTaskTip7";
            public const string addTaskTip8 = "addTaskTip8";
            public const string addTaskTip9 = "addTaskTip9";
            public const string addTAV = "addTAV";
            public const string addTDisable = "addTDisable";
            public const string addTEnable = "addTEnable";
            public const string addTEWeek = "addTEWeek";
            public const string addTFList = "addTFList";
            public const string addTInstantS = "addTInstantS";
            public const string addToShareFolder = "addToShareFolder";
            public const string addToShareFolder2 = "addToShareFolder2";
            public const string addTRunMode = "addTRunMode";
            public const string addTRunTimeT = "addTRunTimeT";
            public const string addTSTime = "addTSTime";
            public const string addTToPeers = "addTToPeers";
            public const string advanceSetting = "advanceSetting";
            public const string allowAD = "allowAD";
            public const string allowD = "allowD";
            public const string allowUD = "allowUD";
            public const string applySToAll = "applySToAll";
            public const string authPasswdT1 = "authPasswdT1";
            public const string autoSend = "autoSend";
            public const string autoSendPeersTip = "autoSendPeersTip";
            public const string autoSendSummarize = "autoSendSummarize";
            public const string autoSendTask = "autoSendTask";
            public const string averageSpeed = "averageSpeed";
            public const string backButton = "backButton";
            public const string badServiceUser = "badServiceUser";
            public const string basicView = "basicView";
            public const string browse = "browse";
            public const string browseFail = "browseFail";
            public const string browseFTip1 = "browseFTip1";
            public const string browseImage = "browseImage";
            public const string browsePosFTip1 = "browsePosFTip1";
            public const string browsePosFTip2 = "browsePosFTip2";
            public const string browser = "browser";
            public const string browserFS = "browserFS";
            public const string browserTip = "browserTip";
            public const string browseThumbnailF = "browseThumbnailF";
            public const string browseVerF = "browseVerF";
            public const string busySoCancel = "busySoCancel";
            public const string cancel = "cancel";
            public const string cancelButton = "cancelButton";
            public const string cancelShare = "cancelShare";
            public const string cdROM = "cdROM";
            public const string changeAutoSP = "changeAutoSP";
            public const string changeCoreUser = "changeCoreUser";
            public const string checkingFile = "checkingFile";
            public const string checkingFreeSpace = "checkingFreeSpace";
            public const string checkPassF = "checkPassF";
            public const string checkSizeF = "checkSizeF";
            public const string checkSizeVerF = "checkSizeVerF";
            public const string checkSpaceF = "checkSpaceF";
            public const string chgShareFoderN = "chgShareFoderN";
            public const string classification = "classification";
            public const string clear = "clear";
            public const string clearHistory = "clearHistory";
            public const string clearHistoryF = "clearHistoryF";
            public const string clearTransferFail = "clearTransferFail";
            public const string clearTransferSucc = "clearTransferSucc";
            public const string clearTransferTimeOut = "clearTransferTimeOut";
            public const string complete = "complete";
            public const string completed = "completed";
            public const string completedS = "completedS";
            public const string completedSize = "completedSize";
            public const string completeTask = "completeTask";
            public const string configCenter = "configCenter";
            public const string configTask = "configTask";
            public const string configTip1 = "configTip1";
            public const string configTip2 = "configTip2";
            public const string configTip3 = "configTip3";
            public const string configTip4 = "configTip4";
            public const string configTip5 = "configTip5";
            public const string configTip6 = "configTip6";
            public const string configTip7 = "configTip7";
            public const string confirmLogOut = "confirmLogOut";
            public const string connect = "connect";
            public const string connectAndMap = "connectAndMap";
            public const string connectionLost = "connectionLost";
            public const string connectNewNR = "connectNewNR";
            public const string connectResource = "connectResource";
            public const string connectResourceFail = "connectResourceFail";
            public const string connectResourceSucc = "connectResourceSucc";
            public const string connectToResource = "connectToResource";
            public const string curDriveSize = "curDriveSize";
            public const string currentState = "currentState";
            public const string day0 = "day0";
            public const string day1 = "day1";
            public const string day2 = "day2";
            public const string day3 = "day3";
            public const string day4 = "day4";
            public const string day5 = "day5";
            public const string day6 = "day6";
            public const string defaultMusic = "defaultMusic";
            public const string defaultPhoto = "defaultPhoto";
            public const string defaultROShare = "defaultROShare";
            public const string defaultSavePath = "defaultSavePath";
            public const string defaultSavePathPrefix = "defaultSavePathPrefix";
            public const string defaultUC = "defaultUC";
            public const string defaultVideo = "defaultVideo";
            public const string delete = "delete";
            public const string delHisotyItemF = "delHisotyItemF";
            public const string delHistoryItemF = "delHistoryItemF";
            public const string delRecordFail = "delRecordFail";
            public const string delRecordSucc = "delRecordSucc";
            public const string delShareFolder = "delShareFolder";
            public const string delTaskF1 = "delTaskF1";
            public const string delTaskF2 = "delTaskF2";
            public const string delTaskTip = "delTaskTip";
            public const string description = "description";
            public const string detail = "detail";
            public const string detailButton = "detailButton";
            public const string detectBlockTip = "detectBlockTip";
            public const string detectNameExist = "detectNameExist";
            public const string disable = "disable";
            public const string disableTask = "disableTask";
            public const string disconnect = "disconnect";
            public const string disconnectResourceFail = "disconnectResourceFail";
            public const string disconnectResourceSucc = "disconnectResourceSucc";
            public const string diskOfName = "diskOfName";
            public const string domainT = "domainT";
            public const string doNotTipNextTime = "doNotTipNextTime";
            public const string download = "download";
            public const string downLoadBt = "downLoadBt";
            public const string downLoadBTip = "downLoadBTip";
            public const string downloadEmptyF = "downloadEmptyF";
            public const string downloadF1 = "downloadF1";
            public const string downloadFail = "downloadFail";
            public const string downloadFile = "downloadFile";
            public const string downloadFileFailTip = "downloadFileFailTip";
            public const string downloadPosF1 = "downloadPosF1";
            public const string downloadPosF2 = "downloadPosF2";
            public const string downloadSaveF = "downloadSaveF";
            public const string downloadSpeed = "downloadSpeed";
            public const string downloadSpeedS = "downloadSpeedS";
            public const string downloadVerF = "downloadVerF";
            public const string DriverMayNotReady = "DriverMayNotReady";
            public const string editShareFolderF = "editShareFolderF";
            public const string editTask = "editTask";
            public const string editTaskF1 = "editTaskF1";
            public const string editTaskTip = "editTaskTip";
            public const string enable = "enable";
            public const string enableStatus = "enableStatus";
            public const string enableTask = "enableTask";
            public const string endTime = "endTime";
            public const string ensureHasLogin = "ensureHasLogin";
            public const string enterName = "enterName";
            public const string enterPass = "enterPass";
            public const string errorAccessDenied = "errorAccessDenied";
            public const string errorAlreadyAssigned = "errorAlreadyAssigned";
            public const string errorBadUsername = "errorBadUsername";
            public const string errorCaption = "errorCaption";
            public const string errorCode = "errorCode";
            public const string errorInvalidParameter = "errorInvalidParameter";
            public const string errorInvalidPassword = "errorInvalidPassword";
            public const string errorLogonFailure = "errorLogonFailure";
            public const string errorOccur = "errorOccur";
            public const string errorOpenFiles = "errorOpenFiles";
            public const string errorPrefix = "errorPrefix";
            public const string eventStr = "eventStr";
            public const string fileAlreadyShared = "fileAlreadyShared";
            public const string fileName = "fileName";
            public const string filePath = "filePath";
            public const string fileSizeTip = "fileSizeTip";
            public const string fileSystem = "fileSystem";
            public const string fileTimeSenderTip = "fileTimeSenderTip";
            public const string fileTip = "fileTip";
            public const string fileTransferInfo = "fileTransferInfo";
            public const string fileTransLog = "fileTransLog";
            public const string fixDrive = "fixDrive";
            public const string forceOrNot = "forceOrNot";
            public const string freeSpace = "freeSpace";
            public const string freeSpaceNE = "freeSpaceNE";
            public const string freeSpaceOf = "freeSpaceOf";
            public const string friendShare = "friendShare";
            public const string getFileSizeFail = "getFileSizeFail";
            public const string getOsFail = "getOsFail";
            public const string getOsTypeError = "getOsTypeError";
            public const string getPeerFileSizeF = "getPeerFileSizeF";
            public const string getPeersFail = "getPeersFail";
            public const string getPeersSucc = "getPeersSucc";
            public const string getUseHTTPFail = "getUseHTTPFail";
            public const string getUserFail = "getUserFail";
            public const string getV2vPortFail = "getV2vPortFail";
            public const string getSyrirenIPFail = "getSyrirenIPFail";
            public const string globalPassSet = "globalPassSet";
            public const string goHome = "goHome";
            public const string goParentShare = "goParentShare";
            public const string history = "history";
            public const string historyTip1 = "historyTip1";
            public const string historyTip2 = "historyTip2";
            public const string historyTip3 = "historyTip3";
            public const string homeTip1 = "homeTip1";
            public const string homeTip10 = "homeTip10";
            public const string homeTip11 = "homeTip11";
            public const string homeTip12 = "homeTip12";
            public const string homeTip13 = "homeTip13";
            public const string homeTip14 = "homeTip14";
            public const string homeTip15 = "homeTip15";
            public const string homeTip16 = "homeTip16";
            public const string homeTip2 = "homeTip2";
            public const string homeTip3 = "homeTip3";
            public const string homeTip4 = "homeTip4";
            public const string homeTip5 = "homeTip5";
            public const string homeTip6 = "homeTip6";
            public const string homeTip7 = "homeTip7";
            public const string homeTip8 = "homeTip8";
            public const string homeTip9 = "homeTip9";
            public const string hour1 = "hour1";
            public const string init = "init";
            public const string initFail = "initFail";
            public const string initializing = "initializing";
            public const string initInfo = "initInfo";
            public const string initRetry = "initRetry";
            public const string initSucc = "initSucc";
            public const string initTimeOut = "initTimeOut";
            public const string initTip = "initTip";
            public const string inputText = "inputText";
            public const string insideSYRIREN = "insideSYRIREN";
            public const string instant = "instant";
            public const string instantHistoryTip1 = "instantHistoryTip1";
            public const string instantHistoryTip2 = "instantHistoryTip2";
            public const string instantSummarize = "instantSummarize";
            public const string instantTip1 = "instantTip1";
            public const string instantTip2 = "instantTip2";
            public const string ipAddr = "ipAddr";
            public const string loadDllError = "loadDllError";
            public const string loadPassSetF = "loadPassSetF";
            public const string localBrowseBt = "localBrowseBt";
            public const string localBrowseBTip = "localBrowseBTip";
            public const string localFileSystem = "localFileSystem";
            public const string localMapDriveT = "localMapDriveT";
            public const string logButton = "logButton";
            public const string logHomeTip1 = "logHomeTip1";
            public const string logHomeTip2 = "logHomeTip2";
            public const string logHomeTip3 = "logHomeTip3";
            public const string loginButton1 = "loginButton1";
            public const string loginTip = "loginTip";
            public const string loginTip1 = "loginTip1";
            public const string loginTip2 = "loginTip2";
            public const string logOutButton = "logOutButton";
            public const string logOutTip = "logOutTip";
            public const string logTip = "logTip";
            public const string logTip1 = "logTip1";
            public const string manageGroup = "manageGroup";
            public const string manageGroupT = "manageGroupT";
            public const string manageMyShare = "manageMyShare";
            public const string manageMyShareTip1 = "manageMyShareTip1";
            public const string manageSendTask = "manageSendTask";
            public const string manageShare = "manageShare";
            public const string manageShareTip1 = "manageShareTip1";
            public const string manageShareTip2 = "manageShareTip2";
            public const string manageShareTip3 = "manageShareTip3";
            public const string map = "map";
            public const string mapDrive = "mapDrive";
            public const string mapDriveF1 = "mapDriveF1";
            public const string mapDriveF2 = "mapDriveF2";
            public const string mapDriveF3 = "mapDriveF3";
            public const string mapDriveF4 = "mapDriveF4";
            public const string mapDriveF5 = "mapDriveF5";
            public const string mapDriveF6 = "mapDriveF6";
            public const string mapDriveFail = "mapDriveFail";
            public const string mapDriveSample = "mapDriveSample";
            public const string mapDriveSucc = "mapDriveSucc";
            public const string mapDriveT = "mapDriveT";
            public const string mapDriveTip1 = "mapDriveTip1";
            public const string mapDriveTip2 = "mapDriveTip2";
            public const string mapDriveTip3 = "mapDriveTip3";
            public const string mapDriveTip4 = "mapDriveTip4";
            public const string mapNow = "mapNow";
            public const string mappedDisk = "mappedDisk";
            public const string me = "me";
            public const string minute1 = "minute1";
            public const string myComputer = "myComputer";
            public const string myShare = "myShare";
            public const string name = "name";
            public const string needPrivateSP = "needPrivateSP";
            public const string needWritePass = "needWritePass";
            public const string netDriveMap = "netDriveMap";
            public const string netResource = "netResource";
            public const string netResources = "netResources";
            public const string netResourceT = "netResourceT";
            public const string networkSettingTip = "networkSettingTip";
            public const string newShareFolderF = "newShareFolderF";
            public const string newTask = "newTask";
            public const string newTaskTip = "newTaskTip";
            public const string no = "no";
            public const string noEdit = "noEdit";
            public const string noName = "noName";
            public const string normal = "normal";
            public const string notAdmin = "notAdmin";
            public const string notInsideSYRIREN = "notInsideSYRIREN";
            public const string ok = "ok";
            public const string okButton = "okButton";
            public const string oldNR = "oldNR";
            public const string onlyConnect = "onlyConnect";
            public const string openDirFail = "openDirFail";
            public const string openFailNetTip = "openFailNetTip";
            public const string openFailTip = "openFailTip";
            public const string openFolder = "openFolder";
            public const string openFolderFail = "openFolderFail";
            public const string openFolderSucc = "openFolderSucc";
            public const string openParentFolder = "openParentFolder";
            public const string operationFail = "operationFail";
            public const string operationTimeout = "operationTimeout";
            public const string opNetError = "opNetError";
            public const string parentShareFolder = "parentShareFolder";
            public const string parentShareItem = "parentShareItem";
            public const string passMisMatch = "passMisMatch";
            public const string password = "password";
            public const string passwordTip = "passwordTip";
            public const string path = "path";
            public const string pauseButton = "pauseButton";
            public const string paused = "paused";
            public const string pauseFileF = "pauseFileF";
            public const string pauseOrResume = "pauseOrResume";
            public const string pauseTaskF1 = "pauseTaskF1";
            public const string pauseTaskTip = "pauseTaskTip";
            public const string pauseTransferFail = "pauseTransferFail";
            public const string pauseTransferSucc = "pauseTransferSucc";
            public const string pauseTransferTimeOut = "pauseTransferTimeOut";
            public const string peer = "peer";
            public const string peerCancel = "peerCancel";
            public const string peerCancelTip = "peerCancelTip";
            public const string peerIP = "peerIP";
            public const string peerListNotReady = "peerListNotReady";
            public const string peerMayOffline = "peerMayOffline";
            public const string playBt = "playBt";
            public const string playBTip = "playBTip";
            public const string priority = "priority";
            public const string priorityT = "priorityT";
            public const string priorityTip1 = "priorityTip1";
            public const string privateReadOnly = "privateReadOnly";
            public const string privateReadOnlyTip1 = "privateReadOnlyTip1";
            public const string privateReadWrite = "privateReadWrite";
            public const string privateReadWriteTip1 = "privateReadWriteTip1";
            public const string privateShare = "privateShare";
            public const string progress = "progress";
            public const string publicShare = "publicShare";
            public const string publishAndDownload = "publishAndDownload";
            public const string publishBt = "publishBt";
            public const string publishBTip = "publishBTip";
            public const string pubReadOnly = "pubReadOnly";
            public const string pubReadOnlyTip1 = "pubReadOnlyTip1";
            public const string ramDisk = "ramDisk";
            public const string readOnlyPass = "readOnlyPass";
            public const string readOnlyPassTip1 = "readOnlyPassTip1";
            public const string readonlySysSF = "readonlySysSF";
            public const string readWritePass = "readWritePass";
            public const string readWritePassTip1 = "readWritePassTip1";
            public const string receiveComplete = "receiveComplete";
            public const string receivedFiles = "receivedFiles";
            public const string receiveFailed = "receiveFailed";
            public const string receiver = "receiver";
            public const string receiveSpeed = "receiveSpeed";
            public const string receiving = "receiving";
            public const string receivingFiles = "receivingFiles";
            public const string receivingFilesT = "receivingFilesT";
            public const string recvFileAutoSP = "recvFileAutoSP";
            public const string refresh = "refresh";
            public const string refreshBt = "refreshBt";
            public const string refreshBTip = "refreshBTip";
            public const string refreshTaskRecv = "refreshTaskRecv";
            public const string registerNew = "registerNew";
            public const string remainTime = "remainTime";
            public const string remoteDrive = "remoteDrive";
            public const string remoteFolder = "remoteFolder";
            public const string removableDrive = "removableDrive";
            public const string removeButton = "removeButton";
            public const string removeFailTip1 = "removeFailTip1";
            public const string removeFailTip2 = "removeFailTip2";
            public const string removeFromHistory = "removeFromHistory";
            public const string removePBSFail = "removePBSFail";
            public const string removePSFail = "removePSFail";
            public const string removeSelected = "removeSelected";
            public const string removeShareFail = "removeShareFail";
            public const string removeShareFolderF = "removeShareFolderF";
            public const string renameButton = "renameButton";
            public const string renameShareFolderF = "renameShareFolderF";
            public const string replaceButton = "replaceButton";
            public const string resource = "resource";
            public const string restartingSyriren = "restartingSyriren";
            public const string resumeButton = "resumeButton";
            public const string resumeFileF = "resumeFileF";
            public const string resumeFileFTip1 = "resumeFileFTip1";
            public const string resumeTaskF1 = "resumeTaskF1";
            public const string resumeTaskTip = "resumeTaskTip";
            public const string resumeTransferFail = "resumeTransferFail";
            public const string resumeTransferSucc = "resumeTransferSucc";
            public const string resumeTransferTimeOut = "resumeTransferTimeOut";
            public const string runTime = "runTime";
            public const string sameNAExist = "sameNAExist";
            public const string saveAs = "saveAs";
            public const string saveAsBt = "saveAsBt";
            public const string savePassSetF = "savePassSetF";
            public const string savePath = "savePath";
            public const string saveToPath = "saveToPath";
            public const string search = "search";
            public const string searchFile = "searchFile";
            public const string searchResultTip = "searchResultTip";
            public const string second1 = "second1";
            public const string selectAll = "selectAll";
            public const string selectdestination = "selectdestination";
            public const string selectFolder = "selectFolder";
            public const string selectNone = "selectNone";
            public const string selectShareFolder = "selectShareFolder";
            public const string selectShareToRemove = "selectShareToRemove";
            public const string selectUploadF = "selectUploadF";
            public const string selectUploadF1 = "selectUploadF1";
            public const string selectUploadFile = "selectUploadFile";
            public const string selectUploadToFolder = "selectUploadToFolder";
            public const string selectUTFIShareFolder = "selectUTFIShareFolder";
            public const string self = "self";
            public const string selfP = "selfP";
            public const string selfShareAdmin = "selfShareAdmin";
            public const string sendButton = "sendButton";
            public const string sendComplete = "sendComplete";
            public const string sender = "sender";
            public const string sendFailed = "sendFailed";
            public const string sendFile = "sendFile";
            public const string sendFileTask = "sendFileTask";
            public const string sending = "sending";
            public const string sendingFiles = "sendingFiles";
            public const string sendTo = "sendTo";
            public const string setAutoSendPeersFail = "setAutoSendPeersFail";
            public const string setAutoSendPeersSucc = "setAutoSendPeersSucc";
            public const string setGlobalPass = "setGlobalPass";
            public const string setPrivatePS = "setPrivatePS";
            public const string setPrivatePSFail = "setPrivatePSFail";
            public const string setPrivatePSSucc = "setPrivatePSSucc";
            public const string setPTSBt = "setPTSBt";
            public const string setPTSBTip = "setPTSBTip";
            public const string setSavePathFail = "setSavePathFail";
            public const string setSavePathSucc = "setSavePathSucc";
            public const string setSBt = "setSBt";
            public const string setSBTip = "setSBTip";
            public const string settingButton = "settingButton";
            public const string setUseHTTPFail = "setUseHTTPFail";
            public const string setUseHTTPSucc = "setUseHTTPSucc";
            public const string setSyrirenUserF = "setSyrirenUserF";
            public const string shareFailTip = "shareFailTip";
            public const string shareFailTip1 = "shareFailTip1";
            public const string shareFolder = "shareFolder";
            public const string shareFolderEF = "shareFolderEF";
            public const string shareFolderName = "shareFolderName";
            public const string shareFolderSAOF = "shareFolderSAOF";
            public const string shareFolderTip1 = "shareFolderTip1";
            public const string shareItem = "shareItem";
            public const string shareItemTip1 = "shareItemTip1";
            public const string shareOf = "shareOf";
            public const string sharePrivateSuccTip = "sharePrivateSuccTip";
            public const string sharePublicFailTip = "sharePublicFailTip";
            public const string shareRootTip1 = "shareRootTip1";
            public const string shareRootTip2 = "shareRootTip2";
            public const string shareSSFF = "shareSSFF";
            public const string shareSSFileF = "shareSSFileF";
            public const string shareSubItem = "shareSubItem";
            public const string shareSubItemTip1 = "shareSubItemTip1";
            public const string shareSuccTip = "shareSuccTip";
            public const string size = "size";
            public const string sizeTip = "sizeTip";
            public const string speed = "speed";
            public const string startConfig = "startConfig";
            public const string startTime = "startTime";
            public const string status = "status";
            public const string stopButton = "stopButton";
            public const string stopFileF = "stopFileF";
            public const string stopTaskF1 = "stopTaskF1";
            public const string stopTaskTip = "stopTaskTip";
            public const string stopTime = "stopTime";
            public const string submitButton = "submitButton";
            public const string switchVBt = "switchVBt";
            public const string switchVBTip = "switchVBTip";
            public const string sysError = "sysError";
            public const string taskConfigT1 = "taskConfigT1";
            public const string taskConfigT2 = "taskConfigT2";
            public const string taskDone = "taskDone";
            public const string taskHisTip1 = "taskHisTip1";
            public const string taskHisTip2 = "taskHisTip2";
            public const string taskHomeT1 = "taskHomeT1";
            public const string taskHomeT10 = "taskHomeT10";
            public const string taskHomeT11 = "taskHomeT11";
            public const string taskHomeT12 = "taskHomeT12";
            public const string taskHomeT2 = "taskHomeT2";
            public const string taskHomeT3 = "taskHomeT3";
            public const string taskHomeT4 = "taskHomeT4";
            public const string taskHomeT5 = "taskHomeT5";
            public const string taskHomeT6 = "taskHomeT6";
            public const string taskHomeT7 = "taskHomeT7";
            public const string taskHomeT8 = "taskHomeT8";
            public const string taskHomeT9 = "taskHomeT9";
            public const string taskIndexT = "taskIndexT";
            public const string taskItemListT = "taskItemListT";
            public const string taskModePriFist = "taskModePriFist";
            public const string taskModePriFistTip = "taskModePriFistTip";
            public const string taskModeTimeFist = "taskModeTimeFist";
            public const string taskModeTimeFistTip = "taskModeTimeFistTip";
            public const string taskName = "taskName";
            public const string taskNameTip = "taskNameTip";
            public const string taskNotEnableTip = "taskNotEnableTip";
            public const string taskPriModeT = "taskPriModeT";
            public const string taskSetF1 = "taskSetF1";
            public const string taskSetF2 = "taskSetF2";
            public const string taskSetF3 = "taskSetF3";
            public const string taskSetF4 = "taskSetF4";
            public const string taskSetting = "taskSetting";
            public const string taskState = "taskState";
            public const string taskStateP = "taskStateP";
            public const string time = "time";
            public const string timeout = "timeout";
            public const string totalProgress = "totalProgress";
            public const string totalSpeed = "totalSpeed";
            public const string totalTime = "totalTime";
            public const string totalTimeS = "totalTimeS";
            public const string transferDetail = "transferDetail";
            public const string transfered = "transfered";
            public const string transferring = "transferring";
            public const string transferState = "transferState";
            public const string tryReSend = "tryReSend";
            public const string unknown = "unknown";
            public const string unknownAT = "unknownAT";
            public const string unknownRecord = "unknownRecord";
            public const string unMapDrive = "unMapDrive";
            public const string unMapDriveFail = "unMapDriveFail";
            public const string unMapDriveSucc = "unMapDriveSucc";
            public const string unmapped = "unmapped";
            public const string upBTip = "upBTip";
            public const string upButton = "upButton";
            public const string upload = "upload";
            public const string uploadCheckFailed = "uploadCheckFailed";
            public const string uploadComplete = "uploadComplete";
            public const string uploadDownload = "uploadDownload";
            public const string uploadDownload1 = "uploadDownload1";
            public const string uploadDownload2 = "uploadDownload2";
            public const string uploadDownload3 = "uploadDownload3";
            public const string uploadDownload4 = "uploadDownload4";
            public const string uploadDownloadFile = "uploadDownloadFile";
            public const string uploadEmptyF = "uploadEmptyF";
            public const string uploadFail = "uploadFail";
            public const string uploadFile = "uploadFile";
            public const string uploadHOF = "uploadHOF";
            public const string uploadNotEnabled = "uploadNotEnabled";
            public const string uploadOF = "uploadOF";
            public const string uploadPosFailTip1 = "uploadPosFailTip1";
            public const string uploadPosFailTip2 = "uploadPosFailTip2";
            public const string uploadSpaceFailed = "uploadSpaceFailed";
            public const string uploadSpaceFailTip1 = "uploadSpaceFailTip1";
            public const string uploadSpeed = "uploadSpeed";
            public const string uploadSpeedS = "uploadSpeedS";
            public const string useHTTPTip = "useHTTPTip";
            public const string userName = "userName";
            public const string userTip = "userTip";
            public const string v2vDisableTip = "v2vDisableTip";
            public const string v2vErrorCB = "v2vErrorCB";
            public const string v2vErrorDB = "v2vErrorDB";
            public const string v2vErrorEF = "v2vErrorEF";
            public const string v2vErrorFNE = "v2vErrorFNE";
            public const string v2vErrorFO = "v2vErrorFO";
            public const string v2vErrorFT = "v2vErrorFT";
            public const string v2vErrorFTD = "v2vErrorFTD";
            public const string v2vErrorFTL = "v2vErrorFTL";
            public const string v2vErrorIF = "v2vErrorIF";
            public const string v2vErrorINE = "v2vErrorINE";
            public const string v2vErrorInitSend = "v2vErrorInitSend";
            public const string v2vErrorIP = "v2vErrorIP";
            public const string v2vErrorNS = "v2vErrorNS";
            public const string v2vErrorPeerRefuse = "v2vErrorPeerRefuse";
            public const string v2vErrorPM = "v2vErrorPM";
            public const string v2vErrorPTQF = "v2vErrorPTQF";
            public const string v2vErrorQF = "v2vErrorQF";
            public const string v2vErrorSE = "v2vErrorSE";
            public const string v2vErrorSP = "v2vErrorSP";
            public const string v2vErrorSucc = "v2vErrorSucc";
            public const string v2vErrorTQF = "v2vErrorTQF";
            public const string v2vErrorUINE = "v2vErrorUINE";
            public const string v2vErrorUP = "v2vErrorUP";
            public const string v2vErrorUserCancel = "v2vErrorUserCancel";
            public const string v2vErrorVNE = "v2vErrorVNE";
            public const string v2vTaskDisableTip = "v2vTaskDisableTip";
            public const string versionT = "versionT";
            public const string vFolderExists = "vFolderExists";
            public const string syrirenFileExpress = "syrirenFileExpress";
            public const string waitPlease = "waitPlease";
            public const string warn = "warn";
            public const string warnCaption = "warnCaption";
            public const string week0 = "week0";
            public const string week1 = "week1";
            public const string week2 = "week2";
            public const string week3 = "week3";
            public const string week4 = "week4";
            public const string week5 = "week5";
            public const string week6 = "week6";
            public const string weekDay = "weekDay";
            public const string winDownloadT1 = "winDownloadT1";
            public const string winDownloadTip1 = "winDownloadTip1";
            public const string winDownloadTip2 = "winDownloadTip2";
            public const string winDownloadTip4 = "winDownloadTip4";
            public const string winEAccessDenied = "winEAccessDenied";
            public const string winEBadPathname = "winEBadPathname";
            public const string winEDiskFull = "winEDiskFull";
            public const string winEDiskTooFragmented = "winEDiskTooFragmented";
            public const string winEDriveLocked = "winEDriveLocked";
            public const string winEFileAlreadyExist = "winEFileAlreadyExist";
            public const string winEFileExists = "winEFileExists";
            public const string winEFileNotFound = "winEFileNotFound";
            public const string winEHandleDiskFull = "winEHandleDiskFull";
            public const string winELockViolation = "winELockViolation";
            public const string winEPathNotFound = "winEPathNotFound";
            public const string winESharingViolation = "winESharingViolation";
            public const string winETooManyOpenFiles = "winETooManyOpenFiles";
            public const string winLogOutTip1 = "winLogOutTip1";
            public const string winLogOutTip2 = "winLogOutTip2";
            public const string winLogOutTip3 = "winLogOutTip3";
            public const string winReplaceTip1 = "winReplaceTip1";
            public const string winUploadT1 = "winUploadT1";
            public const string yes = "yes";
            public const string youCan = "youCan";
        }
    }
}
#pragma warning restore 1591
