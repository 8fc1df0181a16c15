// Stand-in: the enumerations of the accounting system's COM API that the library uses. The host
// program is not rebuilt; see AccpacSession.cs.
namespace AccpacCOMAPI
{
    public enum tagDBLinkTypeEnum
    {
        DBLINK_COMPANY,
        DBLINK_SYSTEM,
    }

    public enum tagDBLinkFlagsEnum
    {
        DBLINK_FLG_READWRITE,
    }

    public enum tagErrorPriority
    {
        ERRPRI_MESSAGE,
        ERRPRI_WARNING,
        ERRPRI_ERROR,
        ERRPRI_SEVERROR,
        ERRPRI_SECURITY,
    }

    public enum tagFieldTypeEnum
    {
        FLD_CHAR,
        FLD_BYTE,
        FLD_LONG,
        FLD_BCD,
        FLD_REAL,
        FLD_DATE,
    }

    public enum tagFieldPresentationTypeEnum
    {
        FLD_PRESENTS_NONE,
        FLD_PRESENTS_MASK,
        FLD_PRESENTS_LIST,
    }

    public enum tagAccpacInternal
    {
        accpacUnique = 1,
    }
}
