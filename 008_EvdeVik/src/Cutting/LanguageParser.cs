/*
 * Extracts @-delimited tokens from template text. Each recognized token is rewritten as
 * @LookupName@ and its formatting options are collected into a ResultMap keyed by lookup name.
 * ParseString scans the text one pair of delimiters at a time and hands the inner text to
 * ParseToken. ParseToken uses regular expressions to read the name, rounding, multiplier, prefix,
 * suffix and binary output fields. Escaped delimiters are swapped for a placeholder during the
 * scan and restored afterwards, so they never open or close a token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Cutting
{
    public static class LanguageParser
    {
        public const string Delimiter = "@";
        public const string EscapedDelimiter = "\\@";
        /// <summary>
        /// The placeholder must not contain the delimiter, or IndexOf would still find escaped
        /// delimiters during the scan.
        /// </summary>
        public const string ReplacedEscapedDelimiter = "<vpm_at>";

        /// <summary>
        /// Formatting options for one token. Any field the token omits keeps its default: no
        /// decimals, Average rounding, multiplier 1, empty prefix and suffix, string output, Intel
        /// order, one byte.
        /// </summary>
        public class Result
        {
            public Result()
            {
            }
            ~Result()
            {
            }

            private string m_sLookupName = "";
            private uint m_nDecimalPlaces = 0;
            private RoundingTypes m_eRoundingType = RoundingTypes.Average;
            private double m_dMultiplier = 1.0;
            private string m_sPrefix = "";
            private string m_sSuffix = "";
            private bool m_bUseMachineUnits = false;

            private uint m_nByteSize = 1;
            private OutputTypes m_eOutputType = OutputTypes.String;
            private BinaryTypes m_eBinaryType = BinaryTypes.Intel;

            public string LookupName
            {
                get { return m_sLookupName; }
                set { m_sLookupName = value; }
            }

            public uint DecimalPlaces
            {
                get { return m_nDecimalPlaces; }
                set { m_nDecimalPlaces = value; }
            }

            public RoundingTypes RoundingType
            {
                get { return m_eRoundingType; }
                set { m_eRoundingType = value; }
            }

            public double Multiplier
            {
                get { return m_dMultiplier; }
                set { m_dMultiplier = value; }
            }

            public string Prefix
            {
                get { return m_sPrefix; }
                set { m_sPrefix = value; }
            }

            public string Suffix
            {
                get { return m_sSuffix; }
                set { m_sSuffix = value; }
            }

            public bool UseMachineUnits
            {
                get { return m_bUseMachineUnits; }
                set { m_bUseMachineUnits = value; }
            }

            public uint ByteSize
            {
                get { return m_nByteSize; }
                set { m_nByteSize = value; }
            }

            public OutputTypes OutputType
            {
                get { return m_eOutputType; }
                set { m_eOutputType = value; }
            }

            public BinaryTypes BinaryType
            {
                get { return m_eBinaryType; }
                set { m_eBinaryType = value; }
            }
        }

        public class ResultMap : Dictionary<string, Result>
        {
        };

        public static ResultMap ParseString(string stringToParse, out string parsedString)
        {
            ResultMap Results = new ResultMap();
            StringBuilder sb = new StringBuilder();

            //Replace escaped ats so the dictionary parse will not trip up on them.    
            stringToParse = stringToParse.Replace(EscapedDelimiter, ReplacedEscapedDelimiter);
            for (; ; )
            {
                int nFirstAtTag = stringToParse.IndexOf(Delimiter);
                if (nFirstAtTag < 0 ||
                    nFirstAtTag >= stringToParse.Length)
                    break;

                int nNextAtTag = stringToParse.IndexOf(Delimiter, nFirstAtTag + 1);
                // A lone delimiter with no partner ends the scan. It and everything after it are
                // appended unchanged once the loop exits.
                if (nNextAtTag < 0)
                    break;

                sb.Append(stringToParse.Substring(0, nFirstAtTag));

                // When a token is not recognized, ParseToken returns null and the token is dropped
                // together with both delimiters. For example, "a@b c@d" becomes "ad", because the
                // space fails the name pattern.
                Result Parsed = ParseToken(stringToParse.Substring(nFirstAtTag + 1, nNextAtTag - nFirstAtTag - 1));
                if (null != Parsed)
                {
                    // The first occurrence of a lookup name wins. Later tokens with the same name
                    // are still rewritten as @name@, but their options are ignored.
                    if (!Results.ContainsKey(Parsed.LookupName))
                        Results.Add(Parsed.LookupName, Parsed);
                    sb.AppendFormat("{0}{1}{2}", Delimiter, Parsed.LookupName, Delimiter);
                }
                // Scanning resumes after the closing delimiter, so that delimiter cannot also open
                // the next token.
                stringToParse = stringToParse.Substring(nNextAtTag + 1);
            }
            parsedString = sb.ToString();
            parsedString = parsedString + stringToParse;

            //Put the escaped ats back in place..
            parsedString = parsedString.Replace(ReplacedEscapedDelimiter, EscapedDelimiter);

            return Results;
        }

        /// <summary>
        /// Token grammar: a name, either bare or wrapped as M(name) or S(name), followed by
        /// optional comma fields in this order: decimals with a rounding letter, multiplier,
        /// prefix, suffix, binary spec. Fields after the fifth are ignored, and null is returned
        /// when the overall pattern fails.
        /// </summary>
        public static Result ParseToken(string stringToParse)
        {
            Result ReturnValue = null;

            // The repeated group 3 keeps one capture per comma field, in order, so Captures[0] is
            // the first field after the name.
            Regex rCommaSeparatedOverall = new Regex(@"^([M|S]\([A-Za-z0-9_]+\)|[A-Za-z0-9_]+)(,([^,]+))*$");
            Match match = rCommaSeparatedOverall.Match(stringToParse);

            if (match.Success &&
                match.Groups.Count == 4)
            {
                ReturnValue = new Result();
                string sValue = match.Groups[1].Value;

                // Only S turns machine units off. M and a bare name both keep UseMachineUnits
                // true.
                Regex rMorS = new Regex(@"(M|S)\((.+)\)");
                Match match2 = rMorS.Match(sValue);
                if (match2.Success &&
                    match2.Groups.Count == 3)
                {
                    string sUnits = match2.Groups[1].Value;
                    ReturnValue.LookupName = match2.Groups[2].Value;
                    ReturnValue.UseMachineUnits = !sUnits.Equals("S");
                }
                else
                {
                    ReturnValue.LookupName = sValue;
                    ReturnValue.UseMachineUnits = true;
                }

                Group g = match.Groups[3];
                if (g.Captures.Count > 0)
                {
                    // The first field is digits followed by an optional a, c or f. "3c" gives 3
                    // decimals with Ceiling. "f" alone gives 0 decimals with Floor, because
                    // parsing the empty digit string throws and is caught. A field that does not
                    // match, such as "2x", leaves the defaults.
                    Regex rSeparated = new Regex(@"^([0-9]*)(a|c|f){0,1}$");
                    Match match3 = rSeparated.Match(g.Captures[0].Value);
                    if (match3.Success &&
                        match3.Groups.Count == 3)
                    {
                        string m_sNumDecs = match3.Groups[1].Value;
                        string m_sRoundingType = match3.Groups[2].Value;
                        try
                        {
                            ReturnValue.DecimalPlaces = uint.Parse(m_sNumDecs);
                        }
                        catch (Exception)
                        {
                            ReturnValue.DecimalPlaces = 0;
                        }

                        if (m_sRoundingType == "a")
                        {
                            ReturnValue.RoundingType = RoundingTypes.Average;
                        }
                        else if (m_sRoundingType == "c")
                        {
                            ReturnValue.RoundingType = RoundingTypes.Ceiling;
                        }
                        else if (m_sRoundingType == "f")
                        {
                            ReturnValue.RoundingType = RoundingTypes.Floor;
                        }
                    }
                }
                if (g.Captures.Count > 1)
                {
                    try
                    {
                        double d = 0.0;
                        // The invariant culture makes "2.5" parse the same in every locale.
                        // TryParse does not throw: on text that is not a number, d stays 0, so an
                        // unparseable multiplier field yields 0.
                        double.TryParse(g.Captures[1].Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d);
                        ReturnValue.Multiplier = d;
                    }
                    catch (Exception)
                    {
                        ReturnValue.Multiplier = 1.0;
                    }
                }
                if (g.Captures.Count > 2)
                {
                    // Prefix and suffix are trimmed, so they cannot keep leading or trailing
                    // spaces. They cannot contain commas either, because fields are split on
                    // commas.
                    ReturnValue.Prefix = g.Captures[2].Value.Trim();
                }
                if (g.Captures.Count > 3)
                {
                    ReturnValue.Suffix = g.Captures[3].Value.Trim();
                }
                if (g.Captures.Count > 4)
                {
                    // "BM4" selects Motorola binary output of 4 bytes. "BI" selects Intel with
                    // ByteSize 1, because the empty digit string fails to parse. Digits too large
                    // for uint also fall back to 1. A non-matching field leaves string output.
                    Regex rOutputType = new Regex(@"^B(I|M)([0-9]*)$");
                    Match match3 = rOutputType.Match(g.Captures[4].Value);
                    if (match3.Success &&
                        match3.Groups.Count == 3)
                    {
                        string m_sIntelOrMotorolla = match3.Groups[1].Value;
                        string m_sByteSize = match3.Groups[2].Value;

                        ReturnValue.OutputType = OutputTypes.Binary;
                        ReturnValue.BinaryType = m_sIntelOrMotorolla == "M" ? BinaryTypes.Motorola : BinaryTypes.Intel;

                        try
                        {
                            ReturnValue.ByteSize = uint.Parse(m_sByteSize);
                        }
                        catch (Exception)
                        {
                            ReturnValue.ByteSize = 1;
                        }
                    }
                }
            }

            return ReturnValue;
        }
    }
}
