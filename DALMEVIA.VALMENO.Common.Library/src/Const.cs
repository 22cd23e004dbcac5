/*
 * Holds the string constants shared across the library: application identifiers, digit strings and
 * status words. StringToBool reads and writes ZERO and NINE from NumStringConst as its stored flag
 * values.
 */
namespace DALMEVIA.VALMENO.Common.Library {
    public class AppIDConst {
        public const string DALMEVIA_UPDATE = "DALMEVIA_Update";
        public const string DALMEVIA_I_MANAGER = "DALMEVIA_iManager";
        public const string DALMEVIA_WT_SCAN_OCR = "DALMEVIA_WTScanOCR";
        public const string DALMEVIA_INVOICE_CHECK = "DALMEVIA_InvoiceCheck";
        public const string DALMEVIA_TICK_AUTH = "DALMEVIA_TickAuth";
        

        /// <summary>
        /// This holds the same string as DALMEVIA_TICK_AUTH, so a comparison cannot tell those two
        /// constants apart.
        /// </summary>
        public const string DALMEVIA_INVOICE_PERTINENT = "DALMEVIA_Invoice";
        /// <summary>
        /// Holds the same text as DALMEVIA_TICK_AUTH, so a string comparison matches either
        /// constant.
        /// </summary>
        public const string DALMEVIA_TICK_AUTH_PERTINENT = "DALMEVIA_TickAuth";
    }

    /// <summary>
    /// Digit values kept as strings. StringToBool treats ZERO as false and writes NINE for true.
    /// </summary>
    public class NumStringConst {
        public const string ZERO = "0";
        public const string ONE = "1";
        public const string TWO = "2";
        public const string THREE = "3";
        public const string FOUR = "4";
        public const string NINE = "9";
    }

    public class StatusInfoConst {
        public const string SUCCESS = "SUCCESS";
        public const string ERROR = "ERROR";
    }

    public class EnumLibrary {
    }
}
