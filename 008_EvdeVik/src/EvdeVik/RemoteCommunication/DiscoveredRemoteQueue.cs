namespace EvdeVik.RemoteCommunication
{
    /// <summary>
    /// Contains information about queues that can be addressed via the WCF based Remote Connections feature supported by Spool Manager.
    /// </summary>
    public class DiscoveredRemoteQueue : RemoteQueue
    {
        /// <summary>
        /// Gets the name of the queue to present to the user.
        /// </summary>
        public override string DisplayName { get { return QueueInfo.DisplayName + " - " + Info.DisplayName; ; } }

        /// <summary>
        /// Gets the full name of the queue. This is string required by Spool Manager to spool to the remote queue.
        /// </summary>
        public override string Name
        {
            // SpoolerManager builds this from both the queue info and the product info. Spool
            // Manager needs this string to spool to the remote queue.
            get { return SpoolerManager.GetSpoolerDisplayName(this.QueueInfo, Info);  }
        }

        /// <summary>
        ///Gets the address of the endpoint to which this queue resides. 
        /// </summary>
        public override string Address
        {
            // This is the metadata exchange URI found by discovery. It throws if MexAddress was
            // never set.
            get { return MexAddress.ToString(); }
        }

        /// <summary>
        /// Gets the Information obtained about the queue itself.
        /// </summary>
        public RemoteQueueInfo QueueInfo { get; set; }

        /// <summary>
        /// Gets the Uri endpoint location of the queue (Jobman instance) to which this queue resides. 
        /// This allows us to communication with it and discover information about it.
        /// </summary>
        public System.Uri MexAddress { get; set; }

        /// <summary>
        /// Gets information about the product (VPM, Jobman) on which this queue resides.
        /// </summary>
        public VPMInfo Info { get; set; }

        /// <summary>
        /// QueueInfo and MexAddress start out null and must be set before DisplayName, Name or
        /// Address are read.
        /// </summary>
        public DiscoveredRemoteQueue(VPMInfo info)
        {
            this.Info = info;
        }
    }
}
