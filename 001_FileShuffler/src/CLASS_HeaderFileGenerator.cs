/*
 * Turns underscore-separated filenames into an XML job header string. The two Parse methods split
 * a name on '_'. GenerateKornitHeaderFile reads fixed positions from the parts, while
 * GenerateBrarenixHeaderFile reads tagged 'KEY;value' parts in any order. Both fill a
 * BrarenixHeaderData and pass it to generateHeaderFile, which writes an element only for the
 * fields that are not left empty. Invalid numbers or missing pieces raise an exception, and each
 * method rethrows any failure as a new plain Exception that carries only the original message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using Brarenix.Localize;

namespace FileShuffler
{
    /// <summary>
    /// Stateless static helpers: a caller splits the filename first, then hands the parts array to
    /// one of the Generate methods.
    /// </summary>
    public class HeaderFileGenerator
    {
        public static string[] ParseKornitFilename(string filename)
        {
            // The name is split as it stands, so any extension stays attached to the last part,
            // and a name with no '_' gives a one-element array.
            return filename.Split('_');
        }

        /// <summary>
        /// Reads part 0 as the print mode, part 1 as the media name and parts 4 and 5 as x and y;
        /// parts 2 and 3 are not read. Fewer than six parts or a non-numeric x or y throws.
        /// </summary>
        public static string GenerateKornitHeaderFile(string[] nameParts)
        {
            try
            {
                double x = Convert.ToDouble(nameParts[4]);
                double y = Convert.ToDouble(nameParts[5]);

                // Only positive values are scaled, so 0 and the -1 centring value that
                // generateHeaderFile checks for pass through unchanged. Example: x = 100 becomes
                // 283.5, while y = -1 stays -1.
                if (x > 0)
                {
                    x *= 2.835;
                }
                if (y > 0)
                {
                    y *= 2.835;
                }

                // Slot, size, rotation, copy and SLID fields keep their empty defaults, so the
                // header holds only the delete flag, print mode, media name and an offset. The
                // offset is always written because x and y are never empty strings.
                BrarenixHeaderData headerData = new BrarenixHeaderData() {
                    deleteFile = true,
                    printMode = nameParts[0],
                    mediaName = nameParts[1],
                    x = x.ToString(),
                    y = y.ToString()
                };

                return generateHeaderFile(headerData);
            }
            catch(Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public static string[] ParseBrarenixFilename(string filename)
        {
            return filename.Split('_');
        }

        /// <summary>
        /// Each part is 'TAG;value' with a case-insensitive tag. Unknown tags are ignored, and a
        /// later part with the same tag overwrites an earlier one. A known tag without a ';' value
        /// throws when partInfo[1] is read. Returns "header" with the XML and "order" with the raw
        /// JO value.
        /// </summary>
        public static Dictionary<string,string> GenerateBrarenixHeaderFile(string[] nameParts)
        {
            try
            {
                BrarenixHeaderData headerData = new BrarenixHeaderData();
                headerData.deleteFile = true;

                Dictionary<string, string> output = new Dictionary<string, string>();
                // Preset so the "order" key exists even when no JO part is present.
                output["order"] = "";

                //check what properties we have and match them to header properties
                foreach (string part in nameParts)
                {
                    // Only the first two ';'-separated pieces are used; anything after a second
                    // ';' is ignored.
                    string[] partInfo = part.Split(';');
                    switch (partInfo[0].ToUpper())
                    {
                        case "PM":
                            headerData.printMode = partInfo[1];
                            break;
                        case "MN":
                            headerData.mediaName = partInfo[1];
                            break;
                        case "SL":
                            headerData.slot = partInfo[1];
                            break;
                        case "SF":
                            headerData.sizeFixed = partInfo[1];
                            break;
                        case "SP":
                            headerData.sizePerc = partInfo[1];
                            break;
                        case "XR":
                            headerData.x = partInfo[1];
                            break;
                        case "YR":
                            headerData.y = partInfo[1];
                            break;
                        case "RO":
                            headerData.rot = partInfo[1];
                            break;
                        case "CG":
                            // The value is 'columns-rows', e.g. 'CG;3-2' gives Columns 3 and Rows
                            // 2. A value without '-' throws when cg[1] is read, and extra pieces
                            // are ignored.
                            string[] cg = partInfo[1].Split('-');

                            int check = 0;
                            // The parsed number is only a check; the original strings are what get
                            // stored and written.
                            if (!Int32.TryParse(cg[0], out check) || !Int32.TryParse(cg[1], out check))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: copy group info"));
                            }

                            headerData.CopyGroupColumns = cg[0];
                            headerData.CopyGroupRows = cg[1];
                            break;
                        case "CS":
                            // The value is 'x-y' spacing, e.g. 'CS;1.5-2'. Both pieces are checked
                            // as decimals in the current culture but are stored as text.
                            string[] cs = partInfo[1].Split('-');

                            decimal dcheck1 = 0;
                            decimal dcheck2 = 0;

                            if (!Decimal.TryParse(cs[0], out dcheck1) || !Decimal.TryParse(cs[1], out dcheck2))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: copy group info"));
                            }

                            headerData.CopySpacingX = cs[0];
                            headerData.CopySpacingY = cs[1];
                            break;
                        case "CO":
                            // The count is stored before it is validated, but a failed check
                            // throws, so the headerData is never used in that case.
                            headerData.CopyCount = partInfo[1];

                            int intcheck = 0;
                            if (!Int32.TryParse(headerData.CopyCount, out intcheck))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: copy group info"));
                            }

                            break;
                        case "PC":
                            headerData.pageCopies = partInfo[1];

                            int pcCheck = 0;
                            if (!Int32.TryParse(headerData.pageCopies, out pcCheck))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: page copies"));
                            }

                            break;
                        // JC and SLID are the same tag. Example: 'SLID;12-3' passes the two-piece
                        // check, and the numbers are joined with no separator, so slid becomes
                        // "123".
                        case "JC":
                        case "SLID":
                            string[] pageOrder = partInfo[1].Split('-');
                            if(pageOrder.Length != 2)
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid entry used for header file: slid(JC). Expecting: #-#"));
                            }

                            StringBuilder orderStirng = new StringBuilder();
                            int num = 0;
                            foreach (string pageNum in pageOrder)
                            {
                                if (!Int32.TryParse(pageNum, out num))
                                {
                                    throw new Exception(LocalizationManager.Localize("(*v*)Invalid entry used for header file: slid(JC). Expecting: #-#"));
                                }

                                orderStirng.Append(pageNum);
                            }

                            headerData.slid = orderStirng.ToString();
                            break;

                        // The number is kept both as raw text in output["order"] and in
                        // headerData. generateHeaderFile writes neither jobOrder nor hasJobOrder
                        // into the XML.
                        case "JO":
                            int odrCheck;
                            if (!Int32.TryParse(partInfo[1], out odrCheck))
                            {
                                throw new Exception(LocalizationManager.Localize("(*v*)Invalid number used for header file: job order"));
                            }

                            output["order"] = partInfo[1];
                            headerData.jobOrder = odrCheck;
                            headerData.hasJobOrder = true;
                            break;

                    }
                }

                // Can still throw here for a malformed SF or SP value, because those values are
                // parsed only inside generateHeaderFile.
                string headerFile = generateHeaderFile(headerData);

                output["header"] = headerFile;

                return output;
            }
            catch(Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Writes elements in a fixed order: DeleteJHDRfile, PageCopies, CopyGroupInfo, PrintMode,
        /// Media, Template, Size, Offset, Rotate and SLID, each only when its field is set. Only
        /// the print mode and media name pass through SecurityElement.Escape; the other values are
        /// appended as given.
        /// </summary>
        public static string generateHeaderFile(BrarenixHeaderData headerData)
        {
            try
            {
                var headerFile = new System.Text.StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>\n");
                headerFile.Append("<JHDR>\n");

                if(headerData.deleteFile)
                {
                    headerFile.Append(" <DeleteJHDRfile type=\"bool\">1</DeleteJHDRfile>\n");
                }

                if(headerData.pageCopies != "")
                {
                    headerFile.Append(" <PageCopies type=\"int\">");
                    headerFile.Append(headerData.pageCopies);
                    headerFile.Append("</PageCopies>\n");
                }

                // The block opens when columns, x spacing or count is set, but rows and y spacing
                // are checked only inside it. A caller setting columns "3" with empty rows
                // therefore gets a CopyGroupInfo element without Columns or Rows.
                // GenerateBrarenixHeaderFile always sets each pair together.
                if (headerData.CopyGroupColumns != "" || headerData.CopySpacingX != "" || headerData.CopyCount != "")
                {
                    headerFile.Append(" <CopyGroupInfo>\n");
                    if (headerData.CopyGroupColumns != "" && headerData.CopyGroupRows != "")
                    {
                        headerFile.Append("   <Columns>");
                        headerFile.Append(headerData.CopyGroupColumns);
                        headerFile.Append("</Columns>\n");

                        headerFile.Append("   <Rows>");
                        headerFile.Append(headerData.CopyGroupRows);
                        headerFile.Append("</Rows>\n");
                    }
                    if (headerData.CopySpacingX != "" && headerData.CopySpacingY != "")
                    {
                        headerFile.Append("   <XSpacing>");
                        headerFile.Append(headerData.CopySpacingX);
                        headerFile.Append("</XSpacing>\n");

                        headerFile.Append("   <YSpacing>");
                        headerFile.Append(headerData.CopySpacingY);
                        headerFile.Append("</YSpacing>\n");
                    }
                    if (headerData.CopyCount != "")
                    {
                        headerFile.Append("   <Copies>");
                        headerFile.Append(headerData.CopyCount);
                        headerFile.Append("</Copies>\n");
                    }
                    headerFile.Append(" </CopyGroupInfo>\n");
                }

                if (headerData.printMode != "")
                {
                    headerFile.Append(" <PrintMode name=\"");
                    headerFile.Append(SecurityElement.Escape(headerData.printMode));
                    headerFile.Append("\" />\n");
                }

                if (headerData.mediaName != "")
                {
                    headerFile.Append(" <Media name=\"");
                    headerFile.Append(SecurityElement.Escape(headerData.mediaName));
                    headerFile.Append("\" />\n");
                }
                if (headerData.slot != "")
                {
                    headerFile.Append(" <Template name=\"");
                    // The template is named after the media; when no media is set, name is written
                    // as an empty attribute.
                    if (headerData.mediaName != "")
                    {
                        headerFile.Append(SecurityElement.Escape(headerData.mediaName));
                    }
                    headerFile.Append("\"");

                    headerFile.Append(" slot=\"");
                    headerFile.Append(headerData.slot);
                    headerFile.Append("\" />\n");
                }

                // The value is 'width-height', e.g. '210-297' gives width 210 and height 297 with
                // SizeType 0. A fixed size takes precedence when both sizes are set, and a value
                // without '-' throws when size[1] is read.
                if (headerData.sizeFixed != "")
                {
                    string[] size = headerData.sizeFixed.Split('-');
                    string sizeX = size[0];
                    string sizeY = size[1];

                    headerFile.Append(" <Size SizeType=\"0\"");
                    headerFile.Append(" width=\"");
                    headerFile.Append(sizeX);
                    headerFile.Append("\" height=\"");
                    headerFile.Append(sizeY);
                    headerFile.Append("\" />\n");
                }
                else if (headerData.sizePerc != "")
                {

                    decimal sizePerc = 0;
                    if (!Decimal.TryParse(headerData.sizePerc, out sizePerc)) {
                        throw new Exception(LocalizationManager.Localize("(*v*)Invalid numbers used for header file: size percent"));
                    }
                    
                    // Validated in the current culture but converted with en-US, then divided by
                    // 100. Example: '50' becomes 0.5, written as both width and height with
                    // SizeType 1. Append formats the decimal in the current culture.
                    sizePerc = Convert.ToDecimal(headerData.sizePerc, CultureInfo.GetCultureInfo("en-US")) / 100;

                    headerFile.Append(" <Size SizeType=\"1\"");
                    headerFile.Append(" width=\"");
                    headerFile.Append(sizePerc);
                    headerFile.Append("\" height=\"");
                    headerFile.Append(sizePerc);
                    headerFile.Append("\" />\n");
                }

                // Written only when both x and y are set. The values are compared as text, so only
                // the exact string "-1" selects centring. Both -1 gives PositionType 3, x only
                // gives 1, y only gives 2, and otherwise it is 0. The -1 values are still written
                // as the x and y attributes.
                if (headerData.x != "" && headerData.y != "")
                {
                    headerFile.Append(" <Offset PositionType=\"");
                    if (headerData.x == "-1" && headerData.y == "-1")
                    {
                        //center
                        headerFile.Append("3");
                    }
                    else if (headerData.x == "-1")
                    {
                        //center x
                        headerFile.Append("1");
                    }
                    else if (headerData.y == "-1")
                    {
                        //center y
                        headerFile.Append("2");
                    }
                    else
                    {
                        //none
                        headerFile.Append("0");
                    }

                    headerFile.Append("\" x=\"");
                    headerFile.Append(headerData.x);
                    headerFile.Append("\" y=\"");
                    headerFile.Append(headerData.y);
                    headerFile.Append("\" />\n");
                }

                if (headerData.rot != "")
                {
                    headerFile.Append(" <Rotate type=\"int\">");
                    headerFile.Append(headerData.rot);
                    headerFile.Append("</Rotate>\n");
                }

                // Checked for null separately because slid has a public setter; the constructor
                // default is "".
                if(headerData.slid != null)
                {
                    if(headerData.slid != "")
                    {
                        headerFile.Append(" <SLID>");
                        headerFile.Append(headerData.slid);
                        headerFile.Append("</SLID>\n");
                    }
                }

                headerFile.Append("</JHDR>\n");

                return headerFile.ToString();
            }
            catch(Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }

    /// <summary>
    /// Plain value holder. The constructor sets every string field to "", which is what
    /// generateHeaderFile's != "" tests treat as unset. jobOrder has no initializer and stays 0.
    /// </summary>
    public class BrarenixHeaderData
    {
        public BrarenixHeaderData()
        {
            deleteFile = true;
            pageCopies = "";
            CopyGroupColumns = "";
            CopyGroupRows = "";
            CopySpacingX = "";
            CopySpacingY = "";
            CopyCount = "";
            printMode = "";
            mediaName = "";
            slot = "";
            sizeFixed = "";
            sizePerc = "";
            x = "";
            y = "";
            rot = "";
            slid = "";
            hasJobOrder = false;
        }

        public Boolean deleteFile { get; set; }
        public string pageCopies { get; set; }
        public string CopyGroupColumns { get; set; }
        public string CopyGroupRows { get; set; }
        public string CopySpacingX { get; set; }
        public string CopySpacingY { get; set; }
        public string CopyCount { get; set; }
        public string printMode { get; set; }
        public string mediaName { get; set; }
        public string slot { get; set; }
        public string sizeFixed { get; set; }
        public string sizePerc { get; set; }
        public string x { get; set; }
        public string y { get; set; }
        public string rot { get; set; }
        public string slid { get; set; }
        public bool hasJobOrder { get; set; }
        public int jobOrder { get; set; }
    }
}
