using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EvdeVik.RemoteCommunication
{
    /// <summary>
    /// Represents a queue that can be addressed via the HotFolder mechanism of file transfer used by Spool Manager.
    /// </summary>
    public class HotFolderQueue : RemoteQueue
    {
        public override string Address
        {
            get { return "hotfolder://" + HotFolder + "localroot://" + LocalRoot; }
        }

        public override string DisplayName
        {
            get { return VPMName; }
        }

        public override string Name
        {
            get { return InternalName; }
        }

        public string VPMName { get; set; }

        public string CutterName { get; set; }

        public string PrinterLongName { get; set; }
        
        public string HotFolder { get; set; }

        public string InternalName { get; set; }
        
        public string LocalRoot { get; set; }

        /// <summary>
        /// Loads a list of hotfolder queues from disk into memory.
        /// </summary>
        /// <param name="folderName">Fully qualified location of the folder where the psqueue.xrl file is located.</param>
        /// <param name="list">List of Hot Folders that the queues exist in.</param>
        /// <returns>Returns true if the list was loaded and false if not.</returns>
        public static bool LoadListFromFile(string folderName, ref List<HotFolderQueue> list)
        {

            string remoteProductName;
            string localRoot;
            try
            {
                // The list is cleared before parsing, so a false return can leave it empty or only
                // partly filled.
                list.Clear();
                var psQueueElement =
                    XDocument.Load(Path.Combine(folderName, "psqueue.xrl"))
                    .Root.Descendants(@"REMOTEACCESS").First();

                remoteProductName =
                    psQueueElement.Descendants(@"AppName").First().Value + " - " +
                    psQueueElement.Descendants(@"MachineName").First().Value;

                localRoot = psQueueElement.Descendants(@"LocalRoot").First().Value;

                // Any missing element makes First throw, and the whole load returns false. A
                // missing name attribute only leaves the suffix after " - " empty.
                var queueList =
                    from item in psQueueElement.Elements(@"Queues").Elements()
                    select new HotFolderQueue
                    {
                        PrinterLongName = item.Descendants(@"Printer").First().Value,
                        CutterName = item.Descendants(@"Cutter").First().Value,
                        InternalName = item.Descendants(@"Queue_Name").First().Value,
                        HotFolder = Path.Combine(folderName, item.Descendants(@"HotFolder").First().Value.TrimStart(Path.DirectorySeparatorChar)),
                        VPMName = remoteProductName + " - " + item.Attribute("name")?.Value,
                        LocalRoot = localRoot
                    };
                list.AddRange(queueList);
            }
            catch(System.Exception)
            {
                return false;
            }
            return true;
        }
	}
}
