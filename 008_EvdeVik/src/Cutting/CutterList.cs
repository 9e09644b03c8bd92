/*
 * Holds the known cutter definitions and finds one by either its display name or its cutter name.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace Cutting
{
    public class CutterList : List<CutterData>
    {
        public CutterList()
        {
        }
        ~CutterList()
        {
        }
        /// <summary>
        /// Matching is exact and case-sensitive, and the first entry in list order wins. When
        /// nothing matches, it returns false and leaves outCutter unchanged.
        /// </summary>
        public bool GetCutter(string szCutter, ref CutterData outCutter)
        {
            foreach (CutterData Cutter in this)
            {
                if (Cutter.DisplayName.Equals(szCutter) |
                    Cutter.CutterName.Equals(szCutter))
                {
                    outCutter = Cutter;
                    return true;
                }
            }
            return false;
        }
    }
}
