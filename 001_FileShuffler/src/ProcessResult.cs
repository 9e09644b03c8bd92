/*
 * Holds rule IDs and transaction IDs, both lists created empty by the constructor.
 */
using System.Collections.Generic;

namespace FileShuffler
{
    public class ProcessResult
    {
        public ProcessResult()
        {
            this.Rule_Ids = new List<int>();
            this.Transaction_Ids = new List<int>();
        }
        public List<int> Rule_Ids { get; set; }
        public List<int> Transaction_Ids { get; set; }
    }
}
