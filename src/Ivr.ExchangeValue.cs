/*
 * Scales a trade value into an exchange value using a factor chosen by a broker flag and an asset
 * type, and holds a private table of fixed codes, limits, dates and message texts for the Ivr
 * class. The conversion shares class-level state with the rest of Ivr: it writes gcErrormessage on
 * every exit and, on failure, closes gcConn and passes gcFirmnumber to WriteToErrorLog. Callers
 * read the result and can check gcErrormessage afterwards, which is "*" on success and a text
 * starting with "Error :" on failure. Constants is private and nested, so only code inside Ivr can
 * reach it.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;


namespace Ivrresponder
{
    public partial class Ivr
    {
        /// <summary>
        /// Picks a formula by matching broker_flag first and asset_type second, with exact,
        /// case-sensitive string comparison. For example, flag "FUTIDX" with type "FUTIDX", value
        /// 500 and quantity 50 gives 500 / 50 = 10. A known flag with an unlisted or null type
        /// matches no inner case, so the result stays 0. A null flag falls to the default branch.
        /// Division by a zero quantity does not throw for double: a nonzero value gives Infinity
        /// and a zero value gives NaN.
        /// </summary>
        private double Convertexchangevalue(double value, string broker_flag, string asset_type, double quantity)
        {
            double NewValue;
            try
            {
                // Starts at 0 so that an inner switch with no matching asset type returns 0.
                NewValue = 0;
                switch (broker_flag)
                {
                    case "cntp_classification": switch (asset_type)
                        {
                            // Example: value 20 and quantity 150 give 3000 / 1000 = 3.
                            case "FUTIDX": NewValue = (value * quantity) / 1000; break;
                            case "DEBENTURE": NewValue = (value * quantity) / 10; break;
                        } break;
                    case "01 Cash Equity": switch (asset_type)
                        {
                            case "DEBENTURE": NewValue = (value * quantity) / 1.70; break;
                            case "03 Cash Derivatives": NewValue = (value * quantity) / 500; break;
                            // Quantity plays no part here or in the "04 Debs" case below.
                            // Math.Round with 0 digits rounds halves to the nearest even number.
                            // Example: value 170 gives 170 * 37.3242 / 170 = 37.3242, which rounds
                            // to 37.
                            case "02 Giltedges": NewValue = System.Math.Round((value * 37.3242) / 170, 0); break;
                            case "04 Debs": NewValue = System.Math.Round((value * 355.62) / 170, 0); break;
                        } break;
                    case "FUTIDX": switch (asset_type)
                        {
                            case "OPTIDX": NewValue = (value * quantity) / 1000; break;
                            // The same type string under the "cntp_classification" flag multiplies
                            // by quantity, so the flag alone decides between multiplying and
                            // dividing here.
                            case "FUTIDX": NewValue = value / quantity; break;
                        } break;
                    case "OPTSTK": switch (asset_type)
                        {
                            case "OPTSTK": NewValue = (value * quantity) / 4200; break;
                        } break;
                    case "GOV": switch (asset_type)
                        {
                            case "ST": NewValue = value / quantity; break;
                        } break;
                    // Quantities of 1 or less, including zero and negatives, use a multiplier of
                    // 1. Example: value 12.5 with quantity 4 gives 50, while with quantity 0.5 or
                    // -3 it gives 12.5.
                    default: NewValue = value * ((quantity > 1)? quantity : 1); break;
                } gcErrormessage = "" + "*" + ""; return (NewValue);

            }
            catch (Exception ex)
            {
                // Stays 0 unless the stack trace matches the pattern at a position past its start.
                var eline = 0;
                if (System.Text.RegularExpressions.Regex.IsMatch(ex.StackTrace, @"'(.+)' file Ivr.cs:line " + (char)13))
                {
                    if (System.Text.RegularExpressions.Regex.Match(ex.StackTrace, @"'(.+)' file Ivr.cs:line " + (char)13).Index > 0)
                    {
                        // Reads the number from the tail of the trace, starting six characters
                        // after the first "Ivr.cs:line " marker.
                        eline = Convert.ToInt32(ex.StackTrace.Substring(ex.StackTrace.IndexOf("Ivr.cs:line ", 0) + 6, ex.StackTrace.Length - ex.StackTrace.IndexOf("Ivr.cs:line ", 0) - 6));
                    }
                }
                // The function name comes from reflection and reads Convertexchangevalue. The log call
                // below passes its own fixed label instead.
                gcErrormessage = "Error : " + ex.Message + Environment.NewLine + " In Function : " + System.Reflection.MethodInfo.GetCurrentMethod().Name + "() in" + " Line " + eline;
                // Closes the shared connection so a failure here does not leave it open for later
                // callers.
                if (gcConn.State == ConnectionState.Open) { gcConn.Close(); }
                WriteToErrorLog("CalculateContractValue - ", ex.StackTrace, gcErrormessage, gcFirmnumber, "");
                // Returns the same 0 that an unmatched asset type produces, so only gcErrormessage
                // tells a failure apart from a zero result.
                return 0;
            }
        }

        /// <summary>
        /// Holds compile-time literals only, so each use is copied into the calling code at build
        /// time. Most SYS codes are padded with trailing spaces to ten characters, so they compare
        /// equal only to fixed-width text padded the same way.
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// The prefixes from here to DpPrefix each end in a hyphen, so an identifier joined
            /// onto them reads as, for example, "Br-" plus the code.
            /// </summary>
            public const string MasterName = "master";
            public const string FaPrefix = "Fa-";
            public const string InPrefix = "In-";
            public const string BrPrefix = "Br-";
            public const string CoPrefix = "Co-";
            public const string DpPrefix = "Dp-";
            public const string Sys14Code = "SYS14     ";
            public const string Sys18Code = "SYS18     ";
            public const string Sys20Code = "SYS20     ";
            /// <summary>
            /// Single-digit SYS codes carry one more trailing space than two-digit ones, which
            /// keeps every padded code at ten characters.
            /// </summary>
            public const string Sys1Code = "SYS1      ";
            public const string Sys12Code = "SYS12     ";
            public const string Sys24Code = "SYS24     ";
            public const string Sys25Code = "SYS25     ";
            public const string Sys26Code = "SYS26     ";
            public const string Sys3Code = "SYS3      ";
            public const string Sys4Code = "SYS4      ";
            public const string OracleProvider = "Oracle";
            public const string Sys27Code = "SYS27     ";
            public const string Sys17Code = "SYS17     ";
            public const string PercentSign = "%";
            public const string SiteName = "SITEONE";
            public const string NlCode = "NL";
            public const string Sys22Code = "SYS22     ";
            public const string Sys28Code = "SYS28     ";
            public const string Sys29Code = "SYS29     ";
            public const string Sys30Code = "SYS30     ";
            public const string Sys16Code = "SYS16     ";
            public const string Sys19Code = "SYS19     ";
            public const string Sys50Code = "SYS50     ";
            public const string Sys52Code = "SYS52     ";
            public const string Sys53Code = "SYS53     ";
            /// <summary>
            /// Nine characters with no padding, unlike the ten-character SYS codes around it.
            /// </summary>
            public const string SysPool62Code = "SYSPOOL62";
            public const string Sys65Code = "SYS65     ";


            public const string Sys67Code = "SYS67     ";
            public const string Sys68Code = "SYS68     ";
            public const string Sys69Code = "SYS69     ";
            public const string Sys70Code = "SYS70     ";
            public const string Sys71Code = "SYS71     ";
            public const string Sys72Code = "SYS72     ";
            public const string Sys73Code = "SYS73     ";
            public const string Sys74Code = "SYS74     ";
            public const string Sys75Code = "SYS75     ";
            public const string Sys54Code = "SYS54     ";
            public const string Sys55Code = "SYS55     ";
            public const string Sys57Code = "SYS57     ";
            public const string Sys58Code = "SYS58     ";

            public const string Sys51Code = "SYS51     ";

            public const string Sys46Code = "SYS46     ";
            public const string Sys47Code = "SYS47     ";

            /// <summary>
            /// Built on the same "Br-" text as BrPrefix, followed by seven digits.
            /// </summary>
            public const string BrBranchCode = "Br-0000032";
            /// <summary>
            /// Two characters with a trailing space, like TypeCredit below.
            /// </summary>
            public const string TypeNormal = "N ";
            public const string TypeCredit = "C ";
            public const string ExemptCode = "EX";
            public const string AssetCode = "AS";
            /// <summary>
            /// These codes are two characters wide, and several end in a slash, as in "B/" and
            /// "C/".
            /// </summary>
            public const string BillPrefix = "B/";
            public const string CreditPrefix = "C/";
            public const string CostCentreCode = "CC";
            public const string MonthPrefix = "M/";
            public const string TaxPrefix = "T/";
            public const string TransferCode = "TR";
            public const string ItemCode = "IT";
            public const string BankCode = "BA";
            /// <summary>
            /// SlashTildePrefix and TildeSlashSuffix mirror each other, so they can bracket text as
            /// an opening and closing pair.
            /// </summary>
            public const string SlashTildePrefix = "/~";
            public const string TildeSlashSuffix = "~/";
            public const string DoubleColonSep = "::";
            public const string DetailMarker = "D*";
            public const string ATildeCode = "A~";
            public const string DoubleTildeCode = "~~";
            public const string CodewiseName = "Codewise";
            public const string PathPrefix = "P/";
            /// <summary>
            /// Unpadded, unlike the padded SYS codes above, so it matches only the bare
            /// five-character text.
            /// </summary>
            public const string Sys61Code = "SYS61";
            /// <summary>
            /// The SYSEX and SYSDEL codes below are also unpadded and run from seven to ten
            /// characters.
            /// </summary>
            public const string ExportBrokerageCode = "SYSEXBROK";
            public const string ExportTurnoverCode = "SYSEXCTURN";
            public const string ExportFuturesCode = "SYSEXCFUT";
            public const string ExportOptionsCode = "SYSEXCOPT";
            public const string ExportStrikeCode = "SYSEXCSTR";
            public const string ExportPremiumCode = "SYSEXCPRE";
            public const string DeleteFromCode = "SYSDELFRM";
            public const string DeleteToCode = "SYSDELTO";
            public const string CashTransferCode = "SYSCASHTR";
            public const string CashDeleteCode = "SYSCASHDEL";
            public const string FuturesTransferCode = "SYSFUTTR";
            public const string CessCode = "SYSCESS";
            public const string DumpDeleteCode = "SYSDMPDEL";
            public const string DumpSettleDeleteCode = "SYSDMSDEL";
            public const string ProcessChangeCode = "SYSPROCCHG";
            public const int PrecisionDigits = 9;
            /// <summary>
            /// The largest amount with six whole digits and four decimals. MaxAmountTwoDp is the
            /// same with two decimals.
            /// </summary>
            public const double MaxAmountFourDp = 999999.9999;
            public const double MaxAmountTwoDp = 999999.99;
            /// <summary>
            /// The largest five-digit count.
            /// </summary>
            public const int MaxCount = 99999;
            /// <summary>
            /// Equals 9999999999.99, which is ten whole digits and two decimals. MaxValueTen equals
            /// 9999999999, which is ten whole digits with no fraction.
            /// </summary>
            public const double MaxValueEleven = 9.99999999999E+09;
            public const double MaxValueTen = 9.999999999E+09;

            public const double RateTwoPointFive = 2.5;
            public const double RateOnePointThirtyFive = 1.35;
            public const double RateTwoPointFour = 2.4;
            public const double Hundred = 100.00;
            /// <summary>
            /// MondayName and MondayText hold identical text, as do the three Wednesday constants
            /// and the two Friday constants, so comparing against any one of a set gives the same
            /// result.
            /// </summary>
            public const string MondayName = "MONDAY";
            public const string WednesdayName = "WEDNESDAY";
            public const string MondayText = "MONDAY";
            public const string WednesdayText = "WEDNESDAY";
            public const string WednesdayAlt = "WEDNESDAY";
            public const string FridayName = "FRIDAY";
            public const string ThursdayName = "THURSDAY";
            public const string FridayAlt = "FRIDAY";
            public const int DefaultIndex = 1;
            /// <summary>
            /// Dates are held as day/month/year text; 31 in the first field of MaxDate can only be
            /// a day.
            /// </summary>
            public const string MinDate = "01/04/1980";
            public const string MaxDate = "31/12/2999";
            /// <summary>
            /// One day earlier than MaxDate.
            /// </summary>
            public const string MaxDateAlt = "30/12/2999";
            public const int DefaultStep = 1;
            public const int FiveCount = 5;
            public const string SaveDataCaption = "Save Data";
            public const string PermanentStoreCaption = "Permanent Data Store";
            public const string DeleteDataCaption = "Delete Data";
            /// <summary>
            /// The two commit messages differ only in the utility they name: Client Existence or
            /// Company Existence.
            /// </summary>
            public const string ServerCommitClientError = "Data on Server could not be committed. Run Check Client Existence in General Utilities";
            public const string ServerCommitCompanyError = "Data on Server could not be committed. Run Check Company Existence in General Utilities";
            public const string ServerDataProblemTitle = "Server Data Problem";
            public const string RecordInUseEditMessage = "Record is in Use by another User. Cannot Edit";
            public const string RecordInUseDeleteMessage = "Record is in Use by another User. Cannot Delete";
            public const string RecordModifiedMessage = "Record has been modified by another User";
            public const string IndexCorruptMessage = "Index Files are Corrupted. Please Reindex all Files";
            public const string MasterFileAccessMessage = "Master Data File is not accessible to the User";
            public const string ReportPrintedMessage = "Report Printing Completed";
            /// <summary>
            /// The same text appears in SelectionLimitError with the coded prefix added.
            /// </summary>
            public const string SelectionLimitMessage = "Items Selected or deselected in Range or Uds cannot exceed 1024";
            public const string CancelEditCaption = "Cancel Data Edition";
            public const string AccountAddBlockedMessage = "Addition of any details pertainning to Account Selected is not possible";
            public const string AccountEditBlockedMessage = "Edition of any details pertainning to Account Selected is not possible";
            public const string AccountAddEditBlockedMessage = "Addition or Edition of any details pertainning to Account Selected is not possible";
            public const string AccountDeleteBlockedMessage = "Deletion of any details pertainning to Account Selected is not possible";
            public const string FileLabel = "File";
            public const string CoreCorruptionError = "Error # 9431 Corruption at Core Level Or Virus Present";
            public const string UniqueKeyViolationMessage = "Unique Key Violation on Sql Server. Please Contact System Support.";
            public const string Print80ColumnPrompt = "Insert 80 Column Paper in the Printer";
            public const string Print80CondensedPrompt = "Insert 80 Column Paper and set Printer to condense mode";
            public const string Print80Column90Prompt = "Insert 80 Column Paper in the Printer ( 90 Column Report )";
            public const string Print132CondensedPrompt = "Insert 132 Column Paper and set Printer to condense mode";
            public const string Print132Prompt = "Insert 132 Column Paper in the Printer";
            /// <summary>
            /// Coded errors use the form marker|number|text, split by pipes. Most use "$" as the
            /// marker and NoCriteriaDetailsError uses "#". Splitting on "|" yields the marker, the
            /// numeric code as text and the message.
            /// </summary>
            public const string AuthFileCheckError = "$|0|Authentication File Check Failed";
            public const string ParameterTypeError = "$|-1|Parameters Supplied are not of Correct Data Type";
            public const string NoActiveConnectionError = "$|-2|Active Connection not Established. Establish using Initconnection method";
            public const string InvalidDataDirectoryError = "$|-3|Data Directory Supplied is Invalid";
            public const string NoCriteriaDetailsError = "#|-4|No Details exist for Criteria Selected";
            public const string FileMissingError = "$|-5|File does not exist";
            public const string ParentFunctionOrderError = "$|-6|Parent Function should be invoked before calling Child Function";
            public const string ReportGenerationError = "$|-7|Report File could not be Generated";
            /// <summary>
            /// Ends with a space, so a directory joined onto it stays separated by one space.
            /// </summary>
            public const string LdvarMemMissingError = "$|-8|Ldvar.mem File does not exist in ";
            public const string UdsSelectionError = "$|-9|UDS Should have at least 1 Selection";
            public const string SelectionLimitError = "$|-10|Items Selected or deselected in Range or Uds cannot exceed 1024";
            public const string PreprintedSetupError = "$|-11|Preprinted Setup has not been Done";
            public const string BillPostingError = "$|-12|Bill Financial Posting has not taken Place";
            public const string BranchSecurityDisabledError = "$|-13|Branch/H.O. Security Check not Enabled";
            public const string OracleConnectionError = "$|-14|Connection to ORACLE Database could not be Established";
            public const string AspDisabledError = "$|-15|ASP has not been enabled";
            /// <summary>
            /// Carries a code with an empty message field, so splitting it gives an empty third
            /// part.
            /// </summary>
            public const string BlankErrorSixteen = "$|-16|";
            /// <summary>
            /// These not-found codes sit in a separate band near -9999999 rather than in the small
            /// negative run above.
            /// </summary>
            public const string SecurityCodeNotFoundError = "$|-9999996|Security code not Found";
            public const string ClientCodeNotFoundError = "$|-9999997|Client code not Found";
            public const string BranchCodeNotFoundError = "$|-9999998|Branch code not Found";
            public const string AccountGroupTypeNotFoundError = "$|-9999995|Account Group Type not Found";
            public const string AccountGroupCodeNotFoundError = "$|-9999994|Account Group Code not Found";
            public const string AccountTypeMissingError = "$|-9999993|Account Type does not Exit";
            public const string LogonIpCheckError = "$|-16|Logon IP Address Security Check Failed";
            public const string BaseVersionError = "$|-18|Base Version of ASP Software does not Permit access to this module";
            public const string StandardVersionError = "$|-19|Standard Version of ASP Software does not Permit access to this module";
            public const string TablePrivilegeError = "$|-20|Table Privilege Granted. ASP logon cannot proceed";
            public const string RoleLimitError = "$|-21|Roles exceed Allowable for Standard Version of the Software";
            public const string RoleExtraPrivilegeError = "$|-22|Roles to be granted contains extra privileges";
            public const string MenuRightsExcessError = "$|-23|Excessive Menu Security Rights Given";
            public const string MenuSecurityDisabledError = "$|-24|Menu Level Security has not been enabled";
            public const string BranchLicenseError = "$|-25|License for Branch to be activated has not been purchased";
            /// <summary>
            /// This message and the next two end in a space, so text joined onto them reads as part
            /// of the sentence.
            /// </summary>
            public const string JobbingBrokerageError = "$|-26|Jobbing Brokerage Master does not contain ";
            public const string DeliveryBrokerageError = "$|-27|Delivery Brokerage Master does not contain ";
            public const string OptionWriterBrokerageError = "$|-28|Option Writer Brokerage Master does not contain ";
            public const string BranchCodeEmptyError = "$|-29|Branch Code Cannot be Left Empty";
            public const string DetailRecordMissingError = "$|-30|Detail Record does not exist";
            public const string ContractGenerationHoError = "$|-31|Contract Generation has not taken place at H.O.";
            /// <summary>
            /// Also ends in a space, so text joined onto it completes the message.
            /// </summary>
            public const string ContractGenerationError = "$|-32|Contract Generation has not taken place for ";
            public const string ContactParameterError = "$|-33|Contact Generation Parameter not properly Set at H.O. Please Contact H.O.";
            /// <summary>
            /// The small negative codes from this block run down to -34 here.
            /// </summary>
            public const string DietOptionDisabledError = "$|-34|Option not enabled for Diet Version";
        }
    }
}
