/*
 * Holds constant tables only: each class has a ROTOID string and int field indices. XQGEN adds
 * ushort process command codes, and XQPROM, XQDSPINV and XQARINV add short key numbers and status
 * values. The ROTOID strings match what the AccpacViewHandle constructor takes, and it trims them.
 * The int indices are the type its Field and GetValue take. The same index name maps to different
 * numbers in different classes, so each index is meaningful only with its own class.
 */
using AccpacCOMAPI;

/// <summary>
/// XQ0350
/// </summary>
public class XQGEN
{
    /// <summary>
    /// Has no trailing spaces, unlike the padded ROTOIDs below; AccpacViewHandle trims its id, so
    /// both forms reach OpenView alike.
    /// </summary>
    public const string ROTOID = "XQ0350";

    /// <summary>
    /// Command codes are ushort, with 0x00 as the unset value; no command here uses 0x05.
    /// </summary>
    public const ushort  PROCESSCMD_NOT_SET                         = 0x00;
    public const ushort  PROCESSCMD_UPDATE_OVRINV                   = 0x01;
    public const ushort  PROCESSCMD_GET_SESSION_HANDLE              = 0x02;
    public const ushort  PROCESSCMD_FREE_SESSION_HANDLE             = 0x03;
    public const ushort  PROCESSCMD_GEN_SALES_ACTIVITY              = 0x04;

    /// <summary>
    /// The only code with the XQGEN_ prefix; it sits between the single codes above and the blocks
    /// below.
    /// </summary>
    public const ushort  XQGEN_PROCESSCMD_SEND_STATEMENTS           = 0x06;

    /// <summary>
    /// From here codes come in blocks of four that start at multiples of ten (0x0a = 10, 0x14 = 20,
    /// 0x1e = 30, 0x28 = 40, 0x32 = 50). Every block keeps one order: create, process or send, both
    /// together, then the email body.
    /// </summary>
    public const ushort PROCESSCMD_CREATE_OPR                       = 0x0a;
    public const ushort PROCESSCMD_PROCESS_OPR                      = 0x0b;
    public const ushort PROCESSCMD_CREATE_AND_PROCESS_OPR           = 0x0c;
    public const ushort PROCESSCMD_CREATE_OPR_EMAIL_BODY            = 0x0d;

    public const ushort PROCESSCMD_CREATE_PDA                       = 0x14;
    public const ushort PROCESSCMD_PROCESS_PDA                      = 0x15;
    public const ushort PROCESSCMD_CREATE_AND_PROCESS_PDA           = 0x16;
    public const ushort PROCESSCMD_CREATE_PDA_EMAIL_BODY            = 0x17;

    public const ushort PROCESSCMD_CREATE_NAOPR                     = 0x1e;
    public const ushort PROCESSCMD_PROCESS_NAOPR                    = 0x1f;
    public const ushort PROCESSCMD_CREATE_AND_PROCESS_NAOPR         = 0x20;
    public const ushort PROCESSCMD_CREATE_NAOPR_EMAIL_BODY          = 0x21;

    public const ushort PROCESSCMD_CREATE_NAPDA                     = 0x28;
    public const ushort PROCESSCMD_PROCESS_NAPDA                    = 0x29;
    public const ushort PROCESSCMD_CREATE_AND_PROCESS_NAPDA         = 0x2a;
    public const ushort PROCESSCMD_CREATE_NAPDA_EMAIL_BODY          = 0x2b;

    public const ushort PROCESSCMD_CREATE_INVOICES                  = 0x32;
    public const ushort PROCESSCMD_SEND_INVOICES                    = 0x33;
    public const ushort PROCESSCMD_CREATE_AND_SEND_INVOICES         = 0x34;
    public const ushort PROCESSCMD_CREATE_INV_EMAIL_BODY            = 0x35;

    /// <summary>
    /// Indices run from 0x01 to 0x1a without gaps.
    /// </summary>
    public const int IDX_PROCESSCMD      = 0x01;
    public const int IDX_SESHNDL         = 0x02;
    public const int IDX_DATEFROM        = 0x03;
    public const int IDX_DATETO          = 0x04;
    public const int IDX_USERFROM        = 0x05;
    public const int IDX_USERTO          = 0x06;
    public const int IDX_LOGFILE         = 0x07;
    public const int IDX_ANYERROR        = 0x08;
    public const int IDX_ANYWARNING      = 0x09;
    public const int IDX_SWARIN          = 0x0a;
    public const int IDX_SWOEIN          = 0x0b;
    public const int IDX_SWOECR          = 0x0c;
    public const int IDX_SWVMIN          = 0x0d;
    public const int IDX_SWVMCR          = 0x0e;
    public const int IDX_FILENAME        = 0x0f;

    public const int IDX_IDCUST          = 0x10;
    public const int IDX_IDNATACCT       = 0x11;
    public const int IDX_TEMPLAT         = 0x12;
    public const int IDX_FORMAT          = 0x13;
    public const int IDX_ATTACHDOCS      = 0x14;

    public const int IDX_ASSIGNTO        = 0x15;
    public const int IDX_REVISITON       = 0x16;
    public const int IDX_ATTACHMENT      = 0x17;
    public const int IDX_NUMPROCESS      = 0x18;
    public const int IDX_STMTPROFID      = 0x19;
    public const int IDX_INTERACTVE      = 0x1a;
}


/// <summary>
/// XQ0334
/// </summary>
public class XQPROM
{
    /// <summary>
    /// Padded with two trailing spaces to eight characters, as are the ROTOIDs of XQDSPINV and
    /// XQARINV.
    /// </summary>
    public const string ROTOID   = "XQ0334  ";

    /// <summary>
    /// Only the closed status is named here. KEY1 is 0, so key numbers count from zero while field
    /// indices count from one.
    /// </summary>
    public const short STATUS_CLOSED = 1;
    public const short KEY1          = 0;

    /* Field IDs */

    public const int IDX_ID             = 0x01;
    public const int IDX_DELETED        = 0x02;
    public const int IDX_CREATEDON      = 0x03;
    public const int IDX_CREATEDBY      = 0x04;
    public const int IDX_MODIFIEDON     = 0x05;
    public const int IDX_MODIFIEDBY     = 0x06;
    public const int IDX_IDCOMP         = 0x07;
    public const int IDX_IDCUST         = 0x08;
    public const int IDX_CODECURN       = 0x09;
    public const int IDX_DATEPROM       = 0x0a;
    public const int IDX_AMTPROM        = 0x0b;
    public const int IDX_AMTPAID        = 0x0c;
    public const int IDX_REVISITON      = 0x0d;
    public const int IDX_REVISITAT      = 0x0e;
    public const int IDX_ASSIGNEDTO     = 0x0f;
    public const int IDX_STATUS         = 0x10;
    public const int IDX_NOTES          = 0x11;
    public const int IDX_ENTITYNAME     = 0x12;
    public const int IDX_NAME           = 0x13;
    public const int IDX_NAMECOMP       = 0x14;
    /// <summary>
    /// Here IDX_PROCESSCMD is 0x15, but in XQGEN it is 0x01.
    /// </summary>
    public const int IDX_PROCESSCMD     = 0x15;
}


/// <summary>
/// XQ0332
/// </summary>
public class XQDSPINV
{
    public const string ROTOID   = "XQ0332  ";

    /// <summary>
    /// Open is 0 and closed is 1, the same pair XQARINV uses.
    /// </summary>
    public const short STATUS_OPEN   = 0;
    public const short STATUS_CLOSED = 1;

	/// <summary>
	/// Three key numbers, 0 to 2, against two in XQARINV and one in XQPROM.
	/// </summary>
	public const short KEY1          = 0;
	public const short KEY2          = 1;
	public const short KEY3          = 2;

    /* Field IDs */

	public const int IDX_ID             = 0x01;
    public const int IDX_DELETED        = 0x02;
    public const int IDX_CREATEDON      = 0x03;
    public const int IDX_CREATEDBY      = 0x04;
    public const int IDX_MODIFIEDON     = 0x05;
    public const int IDX_MODIFIEDBY     = 0x06;
	public const int IDX_IDCOMP         = 0x07;
	public const int IDX_IDCUST         = 0x08;
	public const int IDX_IDINVC         = 0x09;
	public const int IDX_CODECURN       = 0x0a;
	public const int IDX_DATEINVC       = 0x0b;
	public const int IDX_DATEDUE        = 0x0c;
	public const int IDX_AMTINVCTC      = 0x0d;
	public const int IDX_AMTDUETC       = 0x0e;
    public const int IDX_DESCINVC       = 0x0f;
    public const int IDX_REVISITON      = 0x10;
    public const int IDX_REVISITAT      = 0x11;
    public const int IDX_ASSIGNEDTO     = 0x12;
    public const int IDX_STATUS         = 0x13;
    public const int IDX_ENTITYNAME     = 0x14;
    public const int IDX_NAME           = 0x15;
    public const int IDX_NAMECOMP       = 0x16;
    public const int IDX_NOTES          = 0x17;
	public const int IDX_AMTDSPTC       = 0x18;
	public const int IDX_CLOSEDON       = 0x19;
	public const int IDX_DAYSOPEN       = 0x1a;
    public const int IDX_PROCESSCMD     = 0x1b;
}


/// <summary>
/// XQ0525
/// </summary>
public class XQARINV
{
    public const string ROTOID   = "XQ0525  ";
    
    public const short STATUS_OPEN   = 0;
    public const short STATUS_CLOSED = 1;

	public const short KEY1          = 0;
	public const short KEY2          = 1;

	/// <summary>
	/// Indices 0x01 to 0x08 share names and numbers with XQPROM and XQDSPINV.
	/// </summary>
	public const int IDX_ID             = 0x01;
	public const int IDX_DELETED        = 0x02;
	public const int IDX_CREATEDON      = 0x03;
	public const int IDX_CREATEDBY      = 0x04;
	public const int IDX_MODIFIEDON     = 0x05;
	public const int IDX_MODIFIEDBY     = 0x06;

	public const int IDX_IDCOMP         = 0x07;
	public const int IDX_IDCUST         = 0x08;
	public const int IDX_IDINVC         = 0x09;
    public const int IDX_STATUS         = 0x0a;
    public const int IDX_ONHOLD         = 0x0b;
    public const int IDX_HOLDREASON     = 0x0c;
    public const int IDX_REVISITON      = 0x0d;
    public const int IDX_REVISITAT      = 0x0e;
    public const int IDX_ASSIGNEDTO     = 0x0f;

    /// <summary>
    /// From 0x10 on, names shared with XQDSPINV take other numbers: IDX_DATEINVC is 0x16 here and
    /// 0x0b there.
    /// </summary>
    public const int IDX_ENTITYNAME     = 0x10;
	public const int IDX_NAME           = 0x11;
	public const int IDX_NAMECOMP       = 0x12;
	public const int IDX_CODECURN       = 0x13;
	public const int IDX_CNTTOTPAYM     = 0x14;
	public const int IDX_TRXTYPETXT     = 0x15;
	public const int IDX_DATEINVC       = 0x16;
	public const int IDX_DATEDUE        = 0x17;
	public const int IDX_AMTINVCTC      = 0x18;
	public const int IDX_AMTDUETC       = 0x19;
	public const int IDX_AMTINVCHC      = 0x1a;
	public const int IDX_AMTDUEHC       = 0x1b;
    public const int IDX_DESCINVC       = 0x1c;
	public const int IDX_PROCESSCMD     = 0x1d;
}

/// <summary>
/// ASINTPR
/// </summary>
public class ASINTPR
{
    /// <summary>
    /// Unpadded, like XQGEN's ROTOID.
    /// </summary>
    public const string ROTOID = "AS0023";

    /// <summary>
    /// Indices here start at 0x00 and run to 0x05, unlike the other classes, which start at 0x01.
    /// </summary>
    public const int IDX_PGMID       = 0x00;
    public const int IDX_PGMVER      = 0x01;
    public const int IDX_PGMNAME     = 0x02;
    public const int IDX_FIXFLAG     = 0x03;
    public const int IDX_ERRORLEV    = 0x04;
    public const int IDX_ERRORFILE   = 0x05;
}
