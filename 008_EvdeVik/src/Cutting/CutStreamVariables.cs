/*
 * Keeps the named numeric values of a cut stream and turns settings, globals and @name@ tokens
 * into the text sent to a cutter. Each name has a current entry in Variables and, once SetValue
 * has run, a former one in PreviousVariables. The main FormatDouble writes every rounded number it
 * prints back into Variables, so later reads see the printed value. Most text lookups search the
 * Condition, the GlobalCondition, the Process controls and the CutterData user globals and
 * globals, in that order, each through nested composite children. GetOnOffString and the
 * FormatDouble overloads expand tokens through GetGlobal, the variables or those settings.
 */
using Cutting.ProcessDatabase;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cutting
{
    /// <summary>
    /// An instance can be used once CutterData is set; Process, Condition and GlobalCondition may
    /// stay null, because the lookups that read them check for null first, while CutterData's
    /// dictionaries are read without such a check.
    /// </summary>
    public class CutStreamVariables
    {
        private Process m_Process;
        private CutterData m_CutterData;

        /// <summary>
        /// Read before GlobalCondition by every method here that reads both, so its entries take
        /// precedence over global entries of the same name.
        /// </summary>
        private ProcessCondition m_Condition;
        private ProcessCondition m_GlobalCondition;

        /// <summary>
        /// Current values keyed by name with the default string comparer, so lookups are
        /// case-sensitive.
        /// </summary>
        private Dictionary<string, CutStreamVariable> m_Variables;
        /// <summary>
        /// Values each variable held just before its last SetValue; only SetValue, through
        /// SetPreviousValue, writes here.
        /// </summary>
        private Dictionary<string, CutStreamVariable> m_PreviousVariables;

        /// <summary>
        /// Seeds Variables with 29 built-in names and PreviousVariables with the first 20 of them,
        /// all built with the argument true; the page, job, resolution and prefeed names have no
        /// previous entry. Names added later by the setters use the parameterless constructor
        /// instead.
        /// </summary>
        public CutStreamVariables()
        {
            Process = null;
            CutterData = null;
            Condition = null;
            GlobalCondition = null;
            Variables = new Dictionary<string, CutStreamVariable>();
            PreviousVariables = new Dictionary<string, CutStreamVariable>();

            Variables.Add("XAbs", new CutStreamVariable(true));
            Variables.Add("YAbs", new CutStreamVariable(true));
            Variables.Add("ZAbs", new CutStreamVariable(true));
            Variables.Add("ArcXcAbs", new CutStreamVariable(true));
            Variables.Add("ArcYcAbs", new CutStreamVariable(true));
            Variables.Add("ArcrcAbs", new CutStreamVariable(true));
            Variables.Add("ArcXoAbs", new CutStreamVariable(true));
            Variables.Add("ArcYoAbs", new CutStreamVariable(true));
            Variables.Add("ArcXeAbs", new CutStreamVariable(true));
            Variables.Add("ArcYeAbs", new CutStreamVariable(true));
            Variables.Add("ArcDegree", new CutStreamVariable(true));
            Variables.Add("ArcRadian", new CutStreamVariable(true));
            Variables.Add("XRel", new CutStreamVariable(true));
            Variables.Add("YRel", new CutStreamVariable(true));
            Variables.Add("ArcXcRel", new CutStreamVariable(true));
            Variables.Add("ArcYcRel", new CutStreamVariable(true));
            Variables.Add("StartDirectionAngleRadian", new CutStreamVariable(true));
            Variables.Add("StartDirectionAngleDegree", new CutStreamVariable(true));
            Variables.Add("EndDirectionAngleRadian", new CutStreamVariable(true));
            Variables.Add("EndDirectionAngleDegree", new CutStreamVariable(true));
            Variables.Add("RegMarksPageWidth", new CutStreamVariable(true));
            Variables.Add("RegMarksPageHeight", new CutStreamVariable(true));

            Variables.Add("PageWidth", new CutStreamVariable(true));
            Variables.Add("PageHeight", new CutStreamVariable(true));
            Variables.Add("JobWidth", new CutStreamVariable(true));
            Variables.Add("JobHeight", new CutStreamVariable(true));

            Variables.Add("ResolutionX", new CutStreamVariable(true));
            Variables.Add("ResolutionY", new CutStreamVariable(true));
            Variables.Add("Prefeed", new CutStreamVariable(true));

            PreviousVariables.Add("XAbs", new CutStreamVariable(true));
            PreviousVariables.Add("YAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ZAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcXcAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcYcAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcrcAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcXoAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcYoAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcXeAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcYeAbs", new CutStreamVariable(true));
            PreviousVariables.Add("ArcDegree", new CutStreamVariable(true));
            PreviousVariables.Add("ArcRadian", new CutStreamVariable(true));
            PreviousVariables.Add("XRel", new CutStreamVariable(true));
            PreviousVariables.Add("YRel", new CutStreamVariable(true));
            PreviousVariables.Add("ArcXcRel", new CutStreamVariable(true));
            PreviousVariables.Add("ArcYcRel", new CutStreamVariable(true));
            PreviousVariables.Add("StartDirectionAngleRadian", new CutStreamVariable(true));
            PreviousVariables.Add("StartDirectionAngleDegree", new CutStreamVariable(true));
            PreviousVariables.Add("EndDirectionAngleRadian", new CutStreamVariable(true));
            PreviousVariables.Add("EndDirectionAngleDegree", new CutStreamVariable(true));
        }

        /// <summary>
        /// Copies references only: both instances then share the same two dictionaries and the same
        /// variable objects, so a SetValue through either is seen by both.
        /// </summary>
        public CutStreamVariables(CutStreamVariables that)
        {
            Process = that.Process;
            CutterData = that.CutterData;
            Condition = that.Condition;
            GlobalCondition = that.GlobalCondition;
            Variables = that.Variables;
            PreviousVariables = that.PreviousVariables;
        }

        #region Variable Accessors
        /// <summary>
        /// These four setters are public and their getters protected, so callers supply the lookup
        /// sources but only this class and its subclasses read them; the two dictionaries below are
        /// the other way round.
        /// </summary>
        public Process Process { protected get { return m_Process; } set { m_Process = value; } }
        public CutterData CutterData { protected get { return m_CutterData; } set { m_CutterData = value; } }
        public ProcessCondition Condition { protected get { return m_Condition; } set { m_Condition = value; } }
        public ProcessCondition GlobalCondition { protected get { return m_GlobalCondition; } set { m_GlobalCondition = value; } }
        public Dictionary<string, CutStreamVariable> Variables { get { return m_Variables; } protected set { m_Variables = value; } }
        public Dictionary<string, CutStreamVariable> PreviousVariables { get { return m_PreviousVariables; } protected set { m_PreviousVariables = value; } }
        #endregion

        public bool GetGlobal(string sLookup, ref string sGlobal)
        {
            bool bHasGlobal = false;

            if (CutterData.Globals.ContainsKey(sLookup))
            {
                //global var
                Global global = CutterData.Globals[sLookup];
                sGlobal = global.Value;
                bHasGlobal = true;
            }
            else
            {
                //check for another global var inside this one
                string GlobalRegEx = "@([A-Za-z0-9_]+)@";  //must be word characters only
                string temp = sLookup;
                string sInnerItem = "";
                Regex rgxGlobalFix = new Regex(GlobalRegEx, RegexOptions.IgnoreCase);
                Match match = rgxGlobalFix.Match(temp);
                // The loop searches again from the start after each replacement; a token that does
                // not resolve is skipped and the search goes on just past its first character.
                while (match.Success)
                {
                    string sInternalVar = match.Groups[1].ToString();
                    // The recursive call gets only the word characters between the @ signs, so it
                    // succeeds only through the direct key test; a replacement value that holds
                    // further tokens is picked up by the rescan from the start.
                    if (GetGlobal(sInternalVar, ref sInnerItem))
                    {
                        sInternalVar = "@" + sInternalVar + "@";
                        // Replace substitutes every occurrence of the token at once, not only the
                        // one just matched.
                        temp = temp.Replace(sInternalVar, sInnerItem);
                        bHasGlobal = true;
                        match = rgxGlobalFix.Match(temp);
                        continue;
                    }
                    //Find next match.
                    match = rgxGlobalFix.Match(temp, match.Index + 1);
                }

                if (bHasGlobal)
                {
                    sGlobal = temp; //had global defined on the internal, set the prefix/suffix output string.
                }
            }
            return bHasGlobal;
        }

        /// <summary>
        /// Copies both strings of the named command; when the name is absent the two ref strings
        /// stay as passed and false is returned.
        /// </summary>
        public bool GetCommand(string sLookup, ref string sCommandString, ref string sModalCommandString)
        {
            bool bHasCommand = false;
            if (CutterData.Commands.ContainsKey(sLookup))
            {
                Command command = CutterData.Commands[sLookup];
                sCommandString = command.CommandString;
                sModalCommandString = command.ModalCommandString;
                bHasCommand = true;
            }
            return bHasCommand;
        }

        /// <summary>
        /// Returns null both when CutterData has no pause map and when it has no pause of that
        /// name.
        /// </summary>
        public Pause GetPause(string sLookup)
        {
            Pause pause = null;
            if (CutterData.Pauses != null)
            {
                if (CutterData.Pauses.ContainsKey(sLookup))
                {
                    pause = CutterData.Pauses[sLookup];
                }
            }
            return pause;
        }

        /// <summary>
        /// Picks the on or off text of a boolean-like setting, searched in Condition then
        /// GlobalCondition, and appends it to sResult with its tokens expanded; whatever sResult
        /// held before stays in front. A setting of another type returns false and leaves sResult
        /// alone, while a name found nowhere still returns true and appends nothing.
        /// </summary>
        public bool GetOnOffString(string sLookup, ref string sResult)
        {
            //This will retreive a string that can contain command tags.
            bool bCustomLookup = false;

            //try to get the fill with an out of process values that are global
            ProcessValue processValue = GetValueFromCondition(Condition, sLookup);
            if (processValue == null)
            {
                processValue = GetValueFromCondition(GlobalCondition, sLookup);
            }

            //get the correct text
            string onoff = "";
            if (processValue != null)
            {
                // BooleanProcessValue and CompositeProcessValue are tested separately; each
                // supplies BooleanValue, OnString and OffString.
                if (processValue is BooleanProcessValue)
                {
                    BooleanProcessValue booleanProcessValue = processValue as BooleanProcessValue;
                    if (booleanProcessValue.BooleanValue)
                    {
                        onoff = booleanProcessValue.OnString;
                    }
                    else
                    {
                        onoff = booleanProcessValue.OffString;
                    }
                }
                else if (processValue is CompositeProcessValue)
                {
                    CompositeProcessValue booleanProcessValue = processValue as CompositeProcessValue;
                    if (booleanProcessValue.BooleanValue)
                    {
                        onoff = booleanProcessValue.OnString;
                    }
                    else
                    {
                        onoff = booleanProcessValue.OffString;
                    }
                }
                else { return false; }
            }
            bCustomLookup = true;

            //Replace all escaped \r\n with cr/newline
            onoff = onoff.Replace("\\r", "\r");
            onoff = onoff.Replace("\\n", "\n");

            //Replace Escaped @ symbol in order to make detecting tokens more streamlined
            string vpm_at = "<vpm_at>";
            // Escaped backslash-@ becomes the <vpm_at> placeholder so it cannot pair with a real @
            // in the token scan below; this method leaves the placeholder in the output as it is.
            string temp = onoff.Replace("\\@", vpm_at);

            //includes wrapped command
            while (true)
            {
                //@(full token)@
                //find first token and last token
                int firstindex = temp.IndexOf("@");
                // Tokens pair up in order: the first @ opens one and the next @ closes it.
                // Example: in "A@X@B@C" the token is X, and the lone @ left in "B@C" has no
                // partner, so that text is appended unchanged after the loop.
                int lastindex = temp.IndexOf("@", firstindex + 1);

                //no token?
                if (firstindex < 0 || lastindex < 0)
                    break;

                //adds data outside of the token
                sResult = sResult + temp.Substring(0, firstindex);

                //get full token
                string globalprefix = temp.Substring(firstindex + 1, lastindex - firstindex - 1);

                //parse the token for formating options.
                LanguageParser.Result parseToken = LanguageParser.ParseToken(globalprefix);
                // An unparsable token falls back to a new default Result, so the lookups below use
                // that Result's default fields.
                if (parseToken == null)
                    parseToken = new LanguageParser.Result();

                //try for EREs
                string sERE = "";
                // Order of resolution for a token: a global by its lookup name, then a built-in
                // numeric variable, then the settings searched with the whole raw token text. A
                // token that none of these resolves is dropped from the output.
                if (GetGlobal(parseToken.LookupName, ref sERE))
                {
                    sResult = sResult + sERE; //append the ERE text
                }
                else if (HasVariable(parseToken.LookupName) && Variables[parseToken.LookupName].IsSourceCodeVar)
                {
                    // Only variables whose IsSourceCodeVar flag is set are printed here; the
                    // parsed token chooses machine or standard units and all formatting options,
                    // and FormatDouble stores the rounded number back into the same variable.
                    double dValue = 0.0;
                    if (parseToken.UseMachineUnits)
                    {
                        dValue = GetMachineValue(parseToken.LookupName);
                    }
                    else
                    {
                        dValue = GetStandardValue(parseToken.LookupName);
                    }

                    //value conversion
                    sResult = sResult + FormatDouble(parseToken.LookupName, dValue,
                        parseToken.RoundingType,
                        parseToken.DecimalPlaces,
                        parseToken.Multiplier,
                        parseToken.Prefix,
                        parseToken.Suffix,
                        parseToken.UseMachineUnits,
                        parseToken.OutputType,
                        parseToken.BinaryType,
                        parseToken.ByteSize,
                        false);
                }
                else
                {
                    //try for other data
                    string sVariableResult = sERE;
                    // sERE is still empty here, because GetGlobal writes it only on success, so a
                    // setting that is found but has its checkbox or parent off appends nothing.
                    if (FormatDouble(globalprefix, ref sVariableResult))
                    {
                        sResult = sResult + sVariableResult; //append the variable text
                    }
                }

                // Text is consumed from the front, so each pass searches only what follows the
                // last closing @. Example: "A@X@B" where the token X resolves to 1 appends "A",
                // then "1", and the remaining "B" is appended after the loop.
                temp = temp.Substring(lastindex + 1);//remove the found token
            }

            sResult = sResult + temp; //any remaining text

            return bCustomLookup;
        }

        /// <summary>
        /// Formats a number with the options of a parsed token, unless the name is also a setting:
        /// then the setting's own options win and its result is returned, which is empty when that
        /// setting's checkbox or parent is off. bModal is passed only on the parsed-token path.
        /// </summary>
        public string FormatDouble(string sLookup, double dValue, LanguageParser.Result result, bool bModal)
        {
            string sResult = "";
            if (FormatDouble(sLookup, dValue, ref sResult, result.UseMachineUnits)) //getting string overwrite
                return sResult;

            return FormatDouble(sLookup, dValue, result.RoundingType, result.DecimalPlaces, result.Multiplier, result.Prefix, result.Suffix,
               result.UseMachineUnits, result.OutputType, result.BinaryType, result.ByteSize, bModal);
        }

        /// <summary>
        /// Rounds, renders and decorates one number, and stores the rounded number back into
        /// Variables under sLookup, as a machine value when bUseMachineUnits is set and as a
        /// standard value otherwise. Steps: apply the multiplier, round at the requested decimal
        /// place, render as text or as bytes, blank the text when modal, then wrap it in the
        /// resolved prefix and suffix.
        /// </summary>
        public string FormatDouble(string sLookup, double dValue,
           RoundingTypes eRoundingType,
           uint nDecimalPlaces,
           double dMultiplier,
           string sPrefix,
           string sSuffix,
           bool bUseMachineUnits,
           OutputTypes eOutputType,
           BinaryTypes eBinaryType,
           uint nByteSize,
           bool bModal)
        {
            // The multiplier is applied before rounding, so rounding happens in the scaled unit.
            dValue *= dMultiplier;

            // Rounding at a decimal place is done by scaling up, rounding to a whole number and
            // scaling back. Example: 12.347 with 2 places becomes 1234.7; Floor gives 1234 and so
            // 12.34, Ceiling gives 1235 and so 12.35.
            if (nDecimalPlaces > 0)
                dValue *= Math.Pow(10, nDecimalPlaces);

            // Every rounding type other than Average and Ceiling floors, which moves negative
            // numbers away from zero: -1.237 with 2 places becomes -124 and then -1.24. Average
            // skips this step and leaves the rounding to the format string.
            if (eRoundingType != RoundingTypes.Average)
            {
                if (eRoundingType == RoundingTypes.Ceiling)
                    dValue = Math.Ceiling(dValue);
                else
                    dValue = Math.Floor(dValue);
            }

            if (nDecimalPlaces > 0)
                dValue /= Math.Pow(10, nDecimalPlaces);

            string sResult = "";
            //build the string with the appropriate length of decimal places
            string sFormat = "{0:0.";
            // The format string gets one 0 per decimal place, for example {0:0.00} for two places,
            // so trailing zeros are kept and 5 prints as 5.00.
            for (int i = 0; i < nDecimalPlaces; i++)
            {
                sFormat += "0";
            }
            sFormat += "}";
            // string.Format follows the current culture and may write a comma as the decimal
            // separator; the comma is turned into a point so the text parses with the invariant
            // culture below.
            sResult = string.Format(sFormat, dValue);
            sResult = sResult.Replace(",", ".");

            //check for standard units
            double dResult = 0.0;
            // The printed, rounded number is what gets stored, so later GetStandardValue or
            // GetMachineValue calls return it rather than the raw input. If the text does not
            // parse, nothing is stored and dResult is left at 0 for the binary step.
            if (double.TryParse(sResult, NumberStyles.Any, CultureInfo.InvariantCulture, out dResult))
            {
                if (bUseMachineUnits)
                {
                    SetMachineValue(sLookup, dResult);
                }
                else
                {
                    SetStandardValue(sLookup, dResult);
                }
            }


            if (eOutputType == OutputTypes.Binary)
            {
                //export as binary
                byte[] bytes;

                if (nDecimalPlaces > 0)
                {
                    // With decimal places the value is written as a 4-byte single-precision
                    // float, or as an 8-byte double when 8 bytes are requested.
                    bytes = nByteSize == 8 ? BitConverter.GetBytes(dResult) : BitConverter.GetBytes((float)dResult); //we force a desired float

                    byte[] temp = new byte[nByteSize];
                    // Copies the low-order end of the float image. Example: nByteSize 2 takes
                    // bytes 2 and 3, nByteSize 4 takes all four. A size of 5 to 7 makes the
                    // source offset negative and the copy throws.
                    Buffer.BlockCopy(bytes, bytes.Length - (int)nByteSize, temp, 0, (int)nByteSize);
                    bytes = temp;
                }
                else
                {
                    // Without decimal places the rounded number is cast to an unsigned integer of
                    // 2, 4 or 8 bytes, and any other size gives a single byte. Example: 300 with
                    // size 2 gives bytes 44 and 1 on a little-endian machine, since 300 = 1 × 256
                    // + 44.
                    switch (nByteSize)
                    {
                        case 2: bytes = BitConverter.GetBytes((UInt16)dResult); break;
                        case 4: bytes = BitConverter.GetBytes((UInt32)dResult); break;
                        case 8: bytes = BitConverter.GetBytes((UInt64)dResult); break;
                        default: bytes = new byte[1] { (byte)dResult }; break;
                    }
                }

                byte[] actual = bytes; //from system

                // BitConverter yields the machine's own byte order; Motorola reverses it, so on a
                // little-endian machine the 300 above becomes bytes 1 then 44, while Intel keeps
                // 44 then 1.
                if (eBinaryType == BinaryTypes.Motorola)
                {
                    //reverse the system format to motorolla format
                    actual = bytes.AsEnumerable().Reverse().ToArray();
                }

                //process is limited to the size of the type
                byte[] output = new byte[nByteSize];

                //take the new array which is cut down to the byte size requested
                Buffer.BlockCopy(actual, 0, output, 0, (int)nByteSize);

                //convert into the "display" type
                string s = "";
                // Each byte becomes a bracketed three-digit decimal group, so bytes 1 and 44 give
                // "[!001!][!044!]"; this text replaces the number text entirely.
                foreach (byte b in output)
                {
                    s += string.Format("[!{0,3:D3}!]", b);
                }

                sResult = s;
            }

            // Modal output drops the number text but still stores the value above and still emits
            // the prefix and suffix.
            if (bModal)
            {
                sResult = "";
            }

            //global fixup for input strings at a later point.
            string sInnerPrefix = "";
            // Prefix and suffix are each passed through GetGlobal: a global name, or text with
            // @name@ tokens that resolve, is replaced, and anything else is used verbatim.
            if (!GetGlobal(sPrefix, ref sInnerPrefix))
                sInnerPrefix = sPrefix;

            string sInnerSuffix = "";
            if (!GetGlobal(sSuffix, ref sInnerSuffix))
                sInnerSuffix = sSuffix;

            //binary to string conversion, this can never contain nulls, so set the output '[!N!]'
            string sReturnValue = (sInnerPrefix + sResult + sInnerSuffix).Replace("\0", "[!N!]");

            return sReturnValue;
        }

        /// <summary>
        /// Finds a named setting in the same four places and order as the FormatDouble lookups:
        /// Condition, GlobalCondition, Process controls, then CutterData user globals; returns null
        /// when none has it. A ProcessValue is usable here wherever a Control is expected.
        /// </summary>
        private Control GetParentControl(string sParentLookup)
        {
            Control parentLookup = null;
            ProcessValue processValue = GetValueFromCondition(Condition, sParentLookup);
            if (processValue != null) { parentLookup = processValue; }

            if (parentLookup == null)
            {
                processValue = GetValueFromCondition(GlobalCondition, sParentLookup);
                if (processValue != null) { parentLookup = processValue; }
            }

            if (parentLookup == null)
            {
                Control process = GetControlFromProcess(sParentLookup);
                if (process != null) { parentLookup = process; }
            }

            if (parentLookup == null)
            {
                Control cutter = GetControlFromCutter(sParentLookup);
                if (cutter != null) { parentLookup = cutter; }
            }

            return parentLookup;
        }

        /// <summary>
        /// Formats a value supplied by the caller using the options of the named setting: decimal
        /// places, multiplier, rounding, text or binary output, byte order, byte size, prefix and
        /// suffix. Returns true whenever the setting exists, even when its checkbox or parent stops
        /// the output; sResult is only written when formatting actually happens.
        /// </summary>
        public bool FormatDouble(string sLookup, double dOverwriteValue, ref string sResult, bool bMachineUnits)
        {
            bool bHasTheVariable = false;

            Control controlLookup = null;

            //try to get the value from out of process'
            ProcessValue processValue = GetValueFromCondition(Condition, sLookup);
            if (processValue != null) { controlLookup = processValue; }

            if (controlLookup == null)
            {
                //try to get the fill with an out of process values that are global
                processValue = GetValueFromCondition(GlobalCondition, sLookup);
                if (processValue != null) { controlLookup = processValue; }
            }

            if (controlLookup == null)
            {
                //try to get the value from the current/old process
                Control process = GetControlFromProcess(sLookup);
                if (process != null) { controlLookup = process; }
            }

            if (controlLookup == null)
            {
                //try to get it from the cutter
                Control CutterGlobals = GetControlFromCutter(sLookup);
                if (CutterGlobals != null) { controlLookup = CutterGlobals; }
            }

            //the double is a valid double check.
            if (controlLookup != null)
            {
                // All formatting options come from the found setting, not from any parsed token.
                uint nDecimalPlaces = controlLookup.DecimalPlaces;
                double dMultiplier = controlLookup.Multiplier;
                RoundingTypes eRoundingType = controlLookup.RoundingType;
                OutputTypes eOutputType = controlLookup.IsBinary ? OutputTypes.Binary : OutputTypes.String;
                BinaryTypes eBinaryType = controlLookup.IsMotorola ? BinaryTypes.Motorola : BinaryTypes.Intel;
                uint nByteSize = controlLookup.BinarySize;

                //escaped/turned off globals must include the '\@' escaped at symbol. This takes care of that and switches to the '<vpm_at>' token.
                string vpm_at = "<vpm_at>";
                string sPrefix = controlLookup.Prefix.Replace("\\@", vpm_at);
                string sSuffix = controlLookup.Suffix.Replace("\\@", vpm_at);

                // A setting that shows the set-by-cutting-system checkbox is output only while
                // that checkbox is set; a setting without the checkbox always passes this test.
                if (!(controlLookup.ShowSetByCuttingSystemCheckbox) || controlLookup.SetByCuttingSystem)
                {
                    //if the value has a parent which is a cheeckbox and the parent value is off, then don't create this string.
                    bool parentState = false;
                    // The parent is read through GetBoolean and so found by the full GetString
                    // search. A parent that reads false suppresses the output; a parent name
                    // GetString cannot find counts as no parent, and output goes ahead.
                    if (GetBoolean(controlLookup.ParentControl, ref parentState))
                    {
                        if (parentState)
                        {
                            // The caller's units choice is passed on, so the rounded value is
                            // stored as a machine or a standard value accordingly.
                            sResult = FormatDouble(sLookup, dOverwriteValue, eRoundingType, nDecimalPlaces, dMultiplier, sPrefix, sSuffix,
                                bMachineUnits, eOutputType, eBinaryType, nByteSize, false);
                        }
                        
                        //otherwise ignore parented controls that do not have the parent being true
                        //user must add that child setting to process by at least adding a CRLF.
                    }
                    else
                    {
                        //no parent, so added setting.
                        sResult = FormatDouble(sLookup, dOverwriteValue, eRoundingType, nDecimalPlaces, dMultiplier, sPrefix, sSuffix,
                               bMachineUnits, eOutputType, eBinaryType, nByteSize, false);
                    }
                }
                bHasTheVariable = true;// return true even if no processing 
            }

            return bHasTheVariable;
        }

        /// <summary>
        /// Formats the stored value of a named setting with that setting's own options, always in
        /// standard units. Condition entries supply their Value, while process and cutter controls
        /// supply their DefaultValue text. A name that is no setting but is a pause or
        /// interrogation event returns true with the name written back as a token for a later pass.
        /// </summary>
        public bool FormatDouble(string sLookup, ref string sResult)
        {
            bool bHasTheVariable = false;

            //any double is designed to receive a prefix and suffix (global priority retained)
            string sValue = "";
            Control controlLookup = null;

            //try to get the fill with an out of process values that overwrite globals
            ProcessValue processValue = GetValueFromCondition(Condition, sLookup);
            if (processValue != null) { sValue = processValue.Value.ToString(); controlLookup = processValue; }

            if (controlLookup == null)
            {
                //try to get the fill with an out of process values that are global
                processValue = GetValueFromCondition(GlobalCondition, sLookup);
                if (processValue != null) { sValue = processValue.Value.ToString(); controlLookup = processValue; }
            }

            if (controlLookup == null)
            {
                //try to get the value from the current/old process
                Control process = GetControlFromProcess(sLookup);
                if (process != null) { sValue = process.DefaultValue; controlLookup = process; }
            }

            if (controlLookup == null)
            {
                //try to get it from the cutter
                Control CutterGlobals = GetControlFromCutter(sLookup);
                if (CutterGlobals != null) { sValue = CutterGlobals.DefaultValue; controlLookup = CutterGlobals; }
            }

            if (controlLookup == null)
            {
                //try to get a pause or interrogation event
                Pause pause = GetPauseFromCutter(sLookup);
                // Both maps are queried before either result is tested; a match in either one is
                // enough.
                InterrogationEvent interrogationEvent = GetInterrogationEventFromCutter(sLookup);

                if (pause != null || interrogationEvent != null)
                {
                    //return sLookup with '@'s which will eventually get replaced with a result
                    sResult = "@" + sLookup + "@";
                    return true;
                }
            }

            //the double is a valid double check.
            if (controlLookup != null)
            {
                double dValue = 0.0;
                // The setting's text is parsed with the invariant culture, commas taken as decimal
                // points. Text that does not parse throws here, with the original exception kept as
                // the inner one.
                try { dValue = double.Parse(sValue.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture); }
                catch (Exception e) { throw new Exception(string.Format("Error converting {0} to a usable double", sValue), e); }

                uint nDecimalPlaces = controlLookup.DecimalPlaces;
                double dMultiplier = controlLookup.Multiplier;
                RoundingTypes eRoundingType = controlLookup.RoundingType;
                OutputTypes eOutputType = controlLookup.IsBinary ? OutputTypes.Binary : OutputTypes.String;
                BinaryTypes eBinaryType = controlLookup.IsMotorola ? BinaryTypes.Motorola : BinaryTypes.Intel;
                uint nByteSize = controlLookup.BinarySize;

                //escaped/turned off globals must include the '\@' escaped at symbol. This takes care of that and switches to the '<vpm_at>' token.
                string vpm_at = "<vpm_at>";
                string sPrefix = controlLookup.Prefix.Replace("\\@", vpm_at);
                string sSuffix = controlLookup.Suffix.Replace("\\@", vpm_at);

                if (!(controlLookup.ShowSetByCuttingSystemCheckbox) || controlLookup.SetByCuttingSystem)
                {
                    //if the value has a parent which is a cheeckbox and the parent value is off, then don't create this string.
                    bool parentState = false;
                    if (GetBoolean(controlLookup.ParentControl, ref parentState))
                    {
                        if (parentState)
                        {
                            // false selects standard units, so the rounded value is stored back
                            // with SetStandardValue.
                            sResult = FormatDouble(sLookup, dValue, eRoundingType, nDecimalPlaces, dMultiplier, sPrefix, sSuffix,
                                    false, eOutputType, eBinaryType, nByteSize, false);
                        }
                    }
                    else
                    {
                        //no parent, so added setting.
                        sResult = FormatDouble(sLookup, dValue, eRoundingType, nDecimalPlaces, dMultiplier, sPrefix, sSuffix,
                                false, eOutputType, eBinaryType, nByteSize, false);
                    }
                }
                bHasTheVariable = true;// return true even if no processing 
            }

            return bHasTheVariable;
        }

        /// <summary>
        /// Returns a setting's text from the first source that has it: Condition, GlobalCondition,
        /// Process controls, CutterData user globals, then CutterData globals. Only the Condition
        /// and Process steps look at the set-by-cutting-system checkbox; an entry there whose shown
        /// checkbox is clear falls through to the next source.
        /// </summary>
        public bool GetString(string sLookup, ref string sResult)
        {
            bool bHasString = false;
            ProcessValue processValue = GetValueFromCondition(Condition, sLookup);
            if (processValue != null)
            {
                // Condition entries pass when the checkbox is hidden or set; CT_BOOL entries with
                // a shown checkbox pass in either state, so a boolean's value is still returned
                // when its checkbox is clear.
                if (!(processValue.ShowSetByCuttingSystemCheckbox) || processValue.SetByCuttingSystem)
                {
                    //if the value has a parent which is a cheeckbox and the parent value is off, then don't create this string.
                    sResult = processValue.Value.ToString();
                    bHasString = true;
                }
                else if (processValue.ShowSetByCuttingSystemCheckbox && processValue.ControlType == Control.ControlTypes.CT_BOOL)
                {
                    //allow control of booleans ability to stop outputting text in the process capabilities.
                    sResult = processValue.Value.ToString();
                    bHasString = true;
                }
            }

            if (!bHasString)
            {
                //try to get a global
                processValue = GetValueFromCondition(GlobalCondition, sLookup);
                // GlobalCondition entries, like the cutter entries below, are returned whatever
                // their checkbox state.
                if (processValue != null)
                {
                    sResult = processValue.Value.ToString();
                    bHasString = true;
                }
            }

            if (!bHasString)
            {
                //try to get it from the process
                Control controlLookup = GetControlFromProcess(sLookup);
                if (controlLookup != null)
                {
                    if (!(controlLookup.ShowSetByCuttingSystemCheckbox) || controlLookup.SetByCuttingSystem)
                    {
                        sResult = controlLookup.DefaultValue;
                        bHasString = true;
                    }
                }
            }

            if (!bHasString)
            {
                //try to get it from the cutter data (which conrains the default globals UserGlobals)
                Control controlLookup = GetControlFromCutter(sLookup);
                if (controlLookup != null)
                {
                    sResult = controlLookup.DefaultValue;
                    bHasString = true;
                }
            }

            if (!bHasString)
            {
                //try to get it from the cutter globals
                Global globalLookup = GetGlobalFromCutter(sLookup);
                if (globalLookup != null)
                {
                    sResult = globalLookup.Value;
                    bHasString = true;
                }
            }

            return bHasString;
        }

        /// <summary>
        /// Parses the GetString text with the invariant culture after turning commas into points,
        /// so "1,5" gives 1.5. Text that does not parse returns false and leaves dResult at 0,
        /// because TryParse always writes its out argument; a name that is not found leaves dResult
        /// untouched.
        /// </summary>
        public bool GetDouble(string sLookup, ref double dResult)
        {
            bool bHasDouble = false;
            string sValue = "";
            if (GetString(sLookup, ref sValue))
            {
                try
                {
                    sValue = sValue.Replace(",", ".");
                    bHasDouble = double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dResult);
                }
                catch (Exception) { }
            }
            return bHasDouble;
        }

        /// <summary>
        /// Any found text counts as a boolean: after trimming and lower-casing, only "true", "t"
        /// and "1" mean true, so "Yes" reads as false yet the method still returns true. bResult is
        /// untouched when the name is not found.
        /// </summary>
        public bool GetBoolean(string sLookup, ref bool bResult)
        {
            bool bHasBoolean = false;
            string sValue = "";
            if (GetString(sLookup, ref sValue))
            {
                try
                {
                    string sValueLower = sValue.ToLower().Trim();
                    bResult = sValueLower.Equals("true") || sValueLower.Equals("t") || sValueLower.Equals("1");
                    bHasBoolean = true;
                }
                catch (Exception) { }
            }
            return bHasBoolean;
        }

        /// <summary>
        /// Returns a setting's suffix, searching GlobalCondition, Process controls (checkbox hidden
        /// or set) and CutterData user globals; Condition is not searched. Success is decided by
        /// sResult being non-empty afterwards, so an empty suffix returns false, and when nothing
        /// is found a non-empty value passed in is processed and reported as success.
        /// </summary>
        public bool GetSuffixString(string sLookup, ref string sResult)
        {
            bool bHasString = false;

            if (!bHasString)
            {
                //try to get a global
                ProcessValue processValue = GetValueFromCondition(GlobalCondition, sLookup);
                if (processValue != null)
                {
                    sResult = processValue.Suffix.ToString();
                    bHasString = true;
                }
            }

            if (!bHasString)
            {
                //try to get it from the process
                Control controlLookup = GetControlFromProcess(sLookup);
                if (controlLookup != null)
                {
                    if (!(controlLookup.ShowSetByCuttingSystemCheckbox) || controlLookup.SetByCuttingSystem)
                    {
                        sResult = controlLookup.Suffix;
                        bHasString = true;
                    }
                }
            }

            if (!bHasString)
            {
                //try to get it from the cutter data (which conrains the default globals UserGlobals)
                Control controlLookup = GetControlFromCutter(sLookup);
                if (controlLookup != null)
                {
                    sResult = controlLookup.Suffix;
                    bHasString = true;
                }
            }

            bHasString = sResult.Length > 0;
            if (bHasString)
            {
                //the outer suffix may have an ERE within it.
                //check for another global var inside this one
                bool bInnerGlobal = false;
                string GlobalRegEx = "@([A-Za-z0-9_]+)@";  //must be word characters only
                string temp = sResult;
                string sInnerItem = "";
                Regex rgxGlobalFix = new Regex(GlobalRegEx, RegexOptions.IgnoreCase);
                Match match = rgxGlobalFix.Match(temp);
                while (match.Success)
                {
                    string sInternalVar = match.Groups[1].ToString();
                    // Tokens resolve first as globals, then as cutting events, which contribute
                    // their ParsedString; a token matching neither stays in the text and the
                    // search resumes one character past its start.
                    if (GetGlobal(sInternalVar, ref sInnerItem))
                    {
                        sInternalVar = "@" + sInternalVar + "@";
                        temp = temp.Replace(sInternalVar, sInnerItem);
                        bInnerGlobal = true;
                        match = rgxGlobalFix.Match(temp);
                        continue;
                    }
                    else
                    {
                        CuttingEvent exists;
                        if (CutterData.Events.ContainsKey(sInternalVar) && CutterData.Events.TryGetValue(sInternalVar, out exists))
                        {
                            sInternalVar = "@" + sInternalVar + "@";
                            temp = temp.Replace(sInternalVar, exists.ParsedString);
                            bInnerGlobal = true;
                            match = rgxGlobalFix.Match(temp);
                            continue;
                        }
                    }
                    //Find next match.
                    match = rgxGlobalFix.Match(temp, match.Index + 1);
                }

                if (bInnerGlobal)
                {
                    sResult = temp; //had global defined on the internal, set the prefix/suffix output string.
                }
            }
            return bHasString;
        }

        /// <summary>
        /// Direct key lookup with no nested search, returning null when the name is absent; the two
        /// methods below do the same on Pauses and InterrogationEvents.
        /// </summary>
        public Global GetGlobalFromCutter(string sLookup)
        {
            Global global = null;
            if (CutterData.Globals.ContainsKey(sLookup))
            {
                global = CutterData.Globals[sLookup];
            }
            return global;
        }

        public Pause GetPauseFromCutter(string sLookup)
        {
            Pause pause = null;
            if (CutterData.Pauses.ContainsKey(sLookup))
            {
                pause = CutterData.Pauses[sLookup];
            }
            return pause;
        }
        
        public InterrogationEvent GetInterrogationEventFromCutter(string sLookup)
        {
            InterrogationEvent interrogationEvent = null;
            if (CutterData.InterrogationEvents.ContainsKey(sLookup))
            {
                interrogationEvent = CutterData.InterrogationEvents[sLookup];
            }
            return interrogationEvent;
        }

        /// <summary>
        /// Tries the name as a top-level user global key, and failing that searches inside
        /// composite user globals in dictionary enumeration order, returning the first match.
        /// </summary>
        public Control GetControlFromCutter(string sLookup)
        {
            Control control = null;
            if (CutterData.UserGlobals.ContainsKey(sLookup))
            {
                control = CutterData.UserGlobals[sLookup];
            }
            else
            {
                foreach (Control c in CutterData.UserGlobals.Values)
                {
                    control = GetControlFromControl(c, sLookup);
                    if (control != null)
                        break;
                }
            }
            return control;
        }

        /// <summary>
        /// Same search as GetControlFromCutter over Process.Controls; returns null when no Process
        /// is set.
        /// </summary>
        public Control GetControlFromProcess(string sLookup)
        {
            Control control = null;
            if (Process != null)
            {
                if (Process.Controls.ContainsKey(sLookup))
                {
                    control = Process.Controls[sLookup];
                }
                else
                {
                    foreach (Control c in Process.Controls.Values)
                    {
                        control = GetControlFromControl(c, sLookup);
                        if (control != null)
                            break;
                    }
                }
            }
            return control;
        }

        /// <summary>
        /// Checks a composite control's direct children by key first, then descends into each child
        /// in turn; a control that is not composite yields null. So at each level a direct child
        /// beats a deeper match, and an earlier child's subtree beats a later one's.
        /// </summary>
        protected Control GetControlFromControl(Control control, string sLookup)
        {
            Control controlFound = null;
            if (control != null && control is CompositeControl)
            {
                CompositeControl ccControl = control as CompositeControl;
                if (ccControl.Children.ContainsKey(sLookup))
                {
                    controlFound = ccControl.Children[sLookup];
                }
                else
                {
                    foreach (Control c in ccControl.Children.Values)
                    {
                        controlFound = GetControlFromControl(c, sLookup);
                        if (controlFound != null)
                            break;
                    }
                }
            }
            return controlFound;
        }

        /// <summary>
        /// Walks the condition's values in list order, comparing names with case-sensitive ordinal
        /// equality; each value's nested children are searched before its next sibling, so a deeper
        /// match in an earlier value beats a top-level match later in the list. A null condition
        /// gives null.
        /// </summary>
        public ProcessValue GetValueFromCondition(ProcessCondition condition, string sLookup)
        {
            ProcessValue processValue = null;
            if (condition != null)
            {
                foreach (ProcessValue pv in condition.ProcessValues)
                {
                    if (pv.Name.Equals(sLookup))
                    {
                        processValue = pv;
                        break;
                    }
                    else
                    {
                        processValue = GetValueFromProcessValue(pv, sLookup);
                        if (processValue != null)
                            break;
                    }
                }
            }
            return processValue;
        }

        /// <summary>
        /// Only composite values have children to search; any other value yields null.
        /// </summary>
        protected ProcessValue GetValueFromProcessValue(ProcessValue value, string sLookup)
        {
            ProcessValue processValue = null;
            if (value != null && value is CompositeProcessValue)
            {
                foreach (ProcessValue pv in (value as CompositeProcessValue).Children)
                {
                    if (pv.Name.Equals(sLookup))
                    {
                        processValue = pv;
                        break;
                    }
                    else
                    {
                        processValue = GetValueFromProcessValue(pv, sLookup);
                        if (processValue != null)
                            break;
                    }
                }
            }
            return processValue;
        }

        /// <summary>
        /// Text counterpart of GetValueFromCondition with the same search order, returning the
        /// match's Value as text; sResult is written only on a match.
        /// </summary>
        protected bool GetStringFromCondition(ProcessCondition condition, string sLookup, ref string sResult)
        {
            bool bHasString = false;
            if (condition != null)
            {
                foreach (ProcessValue pv in condition.ProcessValues)
                {
                    if (pv.Name.Equals(sLookup))
                    {
                        sResult = pv.Value.ToString();
                        bHasString = true;
                    }
                    else
                    {
                        bHasString = GetStringFromProcessValue(pv, sLookup, ref sResult);
                    }
                    if (bHasString)
                        break;
                }
            }
            return bHasString;
        }

        protected bool GetStringFromProcessValue(ProcessValue value, string sLookup, ref string sResult)
        {
            bool bHasString = false;
            if (value != null && value is CompositeProcessValue)
            {
                foreach (ProcessValue pv in (value as CompositeProcessValue).Children)
                {
                    if (pv.Name.Equals(sLookup))
                    {
                        sResult = pv.Value.ToString();
                        bHasString = true;
                    }
                    else
                    {
                        bHasString = GetStringFromProcessValue(pv, sLookup, ref sResult);
                    }
                    if (bHasString)
                        break;
                }
            }
            return bHasString;
        }

        /// <summary>
        /// Returns a control's DefaultValue, searched like GetControlFromProcess, and falls back to
        /// GetStringFromCutter when no Process is set or it lacks the name.
        /// </summary>
        protected bool GetStringFromProcess(string sLookup, ref string sResult)
        {
            bool bHasString = false;
            if (Process != null)
            {
                if (Process.Controls.ContainsKey(sLookup))
                {
                    sResult = Process.Controls[sLookup].DefaultValue;
                    bHasString = true;
                }
                else
                {
                    foreach (Control c in Process.Controls.Values)
                    {
                        if (GetStringFromControl(c, sLookup, ref sResult))
                        {
                            bHasString = true;
                            break;
                        }
                    }
                }
            }

            if (!bHasString)
            {
                bHasString = GetStringFromCutter(sLookup, ref sResult);
            }

            return bHasString;
        }

        /// <summary>
        /// Tries user globals, top level then nested, before plain globals; returns false with
        /// sResult untouched when CutterData is null.
        /// </summary>
        protected bool GetStringFromCutter(string sLookup, ref string sResult)
        {
            bool bHasString = false;
            if (CutterData != null)
            {
                if (CutterData.UserGlobals.ContainsKey(sLookup))
                {
                    sResult = CutterData.UserGlobals[sLookup].DefaultValue;
                    bHasString = true;
                }
                else
                {
                    foreach (Control c in CutterData.UserGlobals.Values)
                    {
                        if (GetStringFromControl(c, sLookup, ref sResult))
                        {
                            bHasString = true;
                            break;
                        }
                    }
                }
                if (!bHasString) //if not found user globals, last chance for globals
                {
                    if (CutterData.Globals.ContainsKey(sLookup))
                    {
                        sResult = CutterData.Globals[sLookup].Value;
                        bHasString = true;
                    }
                }
            }
            return bHasString;
        }

        /// <summary>
        /// Text counterpart of GetControlFromControl with the same search order, returning the
        /// found child's DefaultValue.
        /// </summary>
        protected bool GetStringFromControl(Control control, string sLookup, ref string sResult)
        {
            bool bHasString = false;
            if (control != null && control is CompositeControl)
            {
                CompositeControl ccControl = control as CompositeControl;
                if (ccControl.Children.ContainsKey(sLookup))
                {
                    sResult = ccControl.Children[sLookup].DefaultValue;
                    bHasString = true;
                }
                else
                {
                    foreach (Control c in ccControl.Children.Values)
                    {
                        if (GetStringFromControl(c, sLookup, ref sResult))
                        {
                            bHasString = true;
                            break;
                        }
                    }
                }
            }
            return bHasString;
        }

        /// <summary>
        /// A missing name gives 0.0, the same as a stored zero; HasVariable tells the two cases
        /// apart. GetMachineValue below follows the same rule.
        /// </summary>
        public double GetStandardValue(string sLookup)
        {
            double dResult = 0.0;
            if (Variables.ContainsKey(sLookup))
            {
                dResult = Variables[sLookup].Value;
            }
            return dResult;
        }

        public double GetMachineValue(string sLookup)
        {
            double dResult = 0.0;
            if (Variables.ContainsKey(sLookup))
            {
                dResult = Variables[sLookup].MachineValue;
            }
            return dResult;
        }

        /// <summary>
        /// Previous values exist only for names seeded by the constructor or passed to SetValue;
        /// any other name reads 0.0.
        /// </summary>
        public double GetPreviousStandardValue(string sLookup)
        {
            double dResult = 0.0;
            if (PreviousVariables.ContainsKey(sLookup))
            {
                dResult = PreviousVariables[sLookup].Value;
            }
            return dResult;
        }

        public double GetPreviousMachineValue(string sLookup)
        {
            double dResult = 0.0;
            if (PreviousVariables.ContainsKey(sLookup))
            {
                dResult = PreviousVariables[sLookup].MachineValue;
            }
            return dResult;
        }

        /// <summary>
        /// Uses a multiplier of 1, so the machine and standard values end up equal.
        /// </summary>
        public void SetValue(string sLookup, double dValue)
        {
            SetValue(sLookup, dValue, 1.0);
        }

        /// <summary>
        /// Moves the current pair into PreviousVariables before overwriting, then sets both values,
        /// the machine one being the value times the multiplier. Example: SetValue("XAbs", 10, 40)
        /// stores 10 and 400 and keeps the former pair as the previous one. An unknown name is
        /// created first, so its previous pair is whatever a new CutStreamVariable holds.
        /// </summary>
        public void SetValue(string sLookup, double dValue, double dMachineMultiplier)
        {
            if (!Variables.ContainsKey(sLookup))
            {
                //missing variables are created for you
                Variables.Add(sLookup, new CutStreamVariable());
            }
            SetPreviousValue(sLookup, Variables[sLookup].Value, Variables[sLookup].MachineValue);

            Variables[sLookup].Value = dValue;
            Variables[sLookup].MachineValue = dValue * dMachineMultiplier;
        }

        /// <summary>
        /// Writes only the standard value and leaves PreviousVariables alone, unlike SetValue; the
        /// machine value keeps whatever it held. SetMachineValue below mirrors this for the machine
        /// value.
        /// </summary>
        public void SetStandardValue(string sLookup, double dValue)
        {
            if (!Variables.ContainsKey(sLookup))
            {
                //missing variables are created for you
                Variables.Add(sLookup, new CutStreamVariable());
            }
            Variables[sLookup].Value = dValue;
        }

        public void SetMachineValue(string sLookup, double dMachineValue)
        {
            if (!Variables.ContainsKey(sLookup))
            {
                //missing variables are created for you
                Variables.Add(sLookup, new CutStreamVariable());
            }
            Variables[sLookup].MachineValue = dMachineValue;
        }

        /// <summary>
        /// Creates the previous entry on first use, so PreviousVariables gains every name ever
        /// passed to SetValue.
        /// </summary>
        protected void SetPreviousValue(string sLookup, double dValue, double dMachineValue)
        {
            if (!PreviousVariables.ContainsKey(sLookup))
            {
                //missing variables are created for you
                PreviousVariables.Add(sLookup, new CutStreamVariable());
            }

            PreviousVariables[sLookup].Value = dValue;
            PreviousVariables[sLookup].MachineValue = dMachineValue;
        }

        public bool HasVariable(string sLookup)
        {
            return Variables.ContainsKey(sLookup);
        }

        public bool HasPreviousVariable(string sLookup)
        {
            return PreviousVariables.ContainsKey(sLookup);
        }
        /// <summary>
        /// Refreshes each variable without the IsSourceCodeVar flag from the settings: its name is
        /// resolved with GetDouble and written as a machine value when ParseToken of the name asks
        /// for machine units, otherwise as a standard value. Names GetDouble cannot resolve keep
        /// their current values.
        /// </summary>
        public void UpdateNonSourceCodeVars()
        {
            // The loop runs over a copy of the key/value pairs, but the variable objects are
            // shared with Variables, since their members are assigned through the indexer, which
            // needs a reference type; the setters therefore update the live entries.
            Dictionary<string, CutStreamVariable> clone = new Dictionary<string, CutStreamVariable>(Variables);
            foreach (KeyValuePair<string, CutStreamVariable> var in clone)
            {
                double dResult = 0.0;
                if (!var.Value.IsSourceCodeVar && GetDouble(var.Key, ref dResult))
                {
                    // ParseToken may return null for a plain name, and that case is treated as
                    // standard units.
                    LanguageParser.Result result = LanguageParser.ParseToken(var.Key);
                    if (result != null && result.UseMachineUnits)
                    {
                        SetMachineValue(var.Key, dResult);
                    }
                    else
                    {
                        SetStandardValue(var.Key, dResult);
                    }
                }
            }
        }
    }
}
