// Stand-in for the document reader device's SDK: its result codes and its finish event. The values
// are the stand-in's own.
namespace READERDEMO;

public delegate void IRegulaReaderEvents_OnProcessingFinishedEventHandler();

public enum eRPRM_ResultType
{
    RPRM_ResultType_DeviceInfo = 1,
    RPRM_ResultType_DocumentPosition = 2,
    RPRM_ResultType_ChosenDocumentTypeCandidate = 3,
    RPRM_ResultType_Text = 4,
    RPRM_ResultType_Authenticity = 5,
    RPRM_ResultType_Graphics = 6,
    RPRM_ResultType_RawImage = 7,
    RPRM_ResultType_GraphicPortrait = 8
}

public enum eGraphicFieldType
{
    gf_Portrait = 1
}

public enum eRPRM_ErrorCodes
{
    RPRM_Error_NoError = 0
}

public enum eRPRM_NotificationCodes
{
}
