/*
 * Translates a segment id given as text into the integer value of the matching SegmentsParsed
 * member, returned as text. The single static method parses the input, picks a member through a
 * switch, and formats that member's underlying number back with ToString. It never throws:
 * unparsable input and ids with no case both yield the NOT_APPLICABLE value.
 */
using System;

using LORVETRO.GenericBL;
using LORVETRO.GenericDBManipulation;
using LORVETRO.ConstantsBL;


namespace LORVETRO.UserBL
{
    public class Common
    {

        /// <summary>
        /// Example: "07" parses to 7 and returns the MCX_CAPITAL value as a string, while "23"
        /// parses but has no case, so the NOT_APPLICABLE value comes back. Ids 1 to 40 are mapped
        /// except 23, 24, 29, 30 and 35.
        /// </summary>
        public static string ConvertToMappedSegmentId(string sSegId)
        {
            try
            {
                // Convert.ToInt32 turns a null string into 0, which has no case and falls to
                // default. Text that is not an integer, or is out of Int32 range, throws and is
                // handled by the catch below. Surrounding spaces are accepted by the parse.
                switch (Convert.ToInt32(sSegId))
                {
                    case 1:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_CAPITAL).ToString();
                    case 2:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_DERIVATIVES).ToString();
                    case 36:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_CAPITAL_IRUSER).ToString();

                    // Leading zeros in these labels are ordinary decimal literals in C#, so 03 is
                    // 3 and 08 is 8. The cases are not in numeric order, and reordering them
                    // changes nothing because every label is distinct.
                    case 03:
                        return ((int)ConstantsBL.SegmentsParsed.BSE_CAPITAL).ToString();
                    case 04:
                        return ((int)ConstantsBL.SegmentsParsed.BSE_DERIVATIVES).ToString();
                    case 05:
                        return ((int)ConstantsBL.SegmentsParsed.NCDEX_CAPITAL).ToString();
                    case 06:
                        return ((int)ConstantsBL.SegmentsParsed.NCDEX_DERIVATIVES).ToString();
                    case 07:
                        return ((int)ConstantsBL.SegmentsParsed.MCX_CAPITAL).ToString();
                    case 08:
                        return ((int)ConstantsBL.SegmentsParsed.MCX_DERIVATIVES).ToString();
                    case 09:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_CAPITAL_TRADE_ONLY).ToString();
                    case 10:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_CAPITAL_TRADE_ONLY_IRUSER).ToString();

                    case 11:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_DERIVATIVES_TRADE_ONLY).ToString();
                    case 12:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_DERIVATIVES_TRADE_ONLY_IRUSER).ToString();

                    case 15:
                        return ((int)ConstantsBL.SegmentsParsed.BSE_CAPITAL_TRADE_ONLY).ToString();
                    case 16:
                        return ((int)ConstantsBL.SegmentsParsed.BSE_DERIVATIVES_TRADE_ONLY).ToString();
                    case 17:
                        return ((int)ConstantsBL.SegmentsParsed.NCDEX_CAPITAL_TRADE_ONLY).ToString();
                    case 18:
                        return ((int)ConstantsBL.SegmentsParsed.NCDEX_DERIVATIVES_TRADE_ONLY).ToString();
                    case 13:
                        return ((int)ConstantsBL.SegmentsParsed.MCX_CAPITAL_TRADE_ONLY).ToString();
                    case 14:
                        return ((int)ConstantsBL.SegmentsParsed.MCX_CAPITAL_TRADE_ONLY_IRUSER).ToString();

                    // Ids 38 and 39 map to currency members even though 36 and 37 map elsewhere;
                    // the mapping follows no arithmetic rule, so each new id needs its own case.
                    case 38:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_CURRENCY).ToString();
                    case 39:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_CURRENCY_TRADE_ONLY).ToString();

                    case 21:
                        return ((int)ConstantsBL.SegmentsParsed.MCX_CURRENCY).ToString();
                    case 22:
                        return ((int)ConstantsBL.SegmentsParsed.MCX_CURRENCY_TRADE_ONLY).ToString();

                    case 25:
                        return ((int)ConstantsBL.SegmentsParsed.USE_CURRENCY).ToString();
                    case 26:
                        return ((int)ConstantsBL.SegmentsParsed.USE_CURRENCY_TRADE_ONLY).ToString();

                    case 19:
                        return ((int)ConstantsBL.SegmentsParsed.NCDEX_SPOT).ToString();
                    case 20:
                        return ((int)ConstantsBL.SegmentsParsed.NCDEX_SPOT_TRADE_ONLY).ToString();

                    case 40:
                        return ((int)ConstantsBL.SegmentsParsed.BSE_FIXED_INCOME).ToString();
                    case 33:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_WDM).ToString();
                    case 37:
                        return ((int)ConstantsBL.SegmentsParsed.NSE_WDM_USERIRUSER).ToString();


                    case 31:
                        return ((int)ConstantsBL.SegmentsParsed.BSE_DEBT).ToString();
                    case 32:
                        return ((int)ConstantsBL.SegmentsParsed.BSE_DEBT_TRADE_ONLY).ToString();
                    case 27:
                        return ((int)ConstantsBL.SegmentsParsed.NIFTY_FUTURES_AND_OPTIONS).ToString();
                    case 28:
                        return ((int)ConstantsBL.SegmentsParsed.NIFTY_FUTURES_AND_OPTIONS_TRADE_ONLY).ToString();
                    case 34:
                        return ((int)ConstantsBL.SegmentsParsed.SGX).ToString();
                    // Any integer with no case above, including 0 and negatives, lands here.
                    default:
                        {
                            return ((int)SegmentsParsed.NOT_APPLICABLE).ToString();
                        }
                }
            }
            catch (Exception)
            {
                // FormatException and OverflowException from the parse end here and give the same
                // NOT_APPLICABLE value as an unknown id, so callers cannot tell bad text from an
                // unmapped id.
                return ((int)SegmentsParsed.NOT_APPLICABLE).ToString();
            }
        }

    }
}
