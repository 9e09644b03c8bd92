using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;
using System.Collections.Generic;
using EvdeVik.Utilities;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace EvdeVik.RemoteCommunication
{
    /// <summary>
    /// Process-wide singleton. Lazy&lt;T&gt; in its default mode builds the instance once, even
    /// when several threads ask for it at the same time.
    /// </summary>
    public sealed class CommunicationManager
    {
        private static readonly Lazy<CommunicationManager> lazyInstance = new Lazy<CommunicationManager>(() => new CommunicationManager());

        private ServiceHost serviceHost;

        private object startLock = new object();

        /// <summary>
        /// Volatile because StartListeners reads this on the caller's thread, while StartHost
        /// writes it on a thread-pool thread.
        /// </summary>
        private volatile bool usingWindowsAuthentication = true;

        /// <summary>
        /// Equality comes from QueueInfo.Comparer, not from references. UnregisterQueue depends on
        /// this comparer to match a probe that carries only RemoteInfo.Name.
        /// </summary>
        private HashSet<QueueInfo> queueList = new HashSet<QueueInfo>(new QueueInfo.Comparer());

        private object queueLock = new object();

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static CommunicationManager Instance
        {
            get { return lazyInstance.Value; }
        }

        /// <summary>
        /// Gets the remote communication ID of this localhost.
        /// </summary>
        public Guid ID { get; private set; }

        /// <summary>
        /// Gets the machine communication ID of this localhost.
        /// </summary>
        public Guid MachineID { get; private set; }

        /// <summary>
        /// Gets the product name of this machine.
        /// </summary>
        public volatile string ProductName;

        /// <summary>
        /// Gets whether or not this spooler is a Production Spooler.
        /// </summary>
        public bool IsProductionSpooler { get; private set; }

        /// <summary>
        /// Gets a list of queues registered in this instance of Spool Manager represented as serializable objects.
        /// </summary>
        public HashSet<QueueInfo> QueueList
        {
            // The lock covers only the read of the reference. The caller gets the same set
            // instance that RegisterQueue and UnregisterQueue change under queueLock.
            get { lock (queueLock) { return queueList; } }
            private set { lock (queueLock) { queueList = value; } }
        }

        /// <summary>
        ///  * Starts listening for remote connections and make Spool Manager discoverable.
        /// </summary>
        /// <param name="productName">The product name that Spool Manager will be discoverable as.</param>
        /// <param name="machineID">The machine identifier. All spooler instances running on this machine share the same identifier.</param>
        /// <param name="isProductionSpooler">Whether or not this Spooler will periodically discover Jobman instances.</param>
        public void StartListeners(bool useWindowsAuthentication, int port, double timeoutInMinutes, string productName, string machineID, bool isProductionSpooler, bool isPrintSpooler)
        {
            // A running host is kept only when the authentication mode is unchanged. A new port,
            // timeout or scope flags alone do not restart it.
            if (serviceHost != null && useWindowsAuthentication == usingWindowsAuthentication)
                return;

            ProductName = productName;
            // A null or malformed machineID throws here, after ProductName has already been
            // replaced.
            MachineID = new Guid(machineID);
            ID = default(Guid);
            IsProductionSpooler = isProductionSpooler;

            // The host opens on a pool thread so the caller does not block. Exceptions rethrown by
            // StartHost stay in this discarded task.
            Task.Run(() => { StartHost(useWindowsAuthentication, port, TimeSpan.FromMinutes(timeoutInMinutes), isProductionSpooler, isPrintSpooler); });
        }

        /// <summary>
        /// Stops listening for remote connections
        /// </summary>
        public void StopListeners()
        {
            // This is the same lock StartHost takes with TryEnter. A start that begins while a
            // stop holds it is skipped, not queued.
            lock (startLock)
            {
                if (serviceHost != null)
                {
                    serviceHost.Close();
                    serviceHost = null;
                }
            }
        }

        /// <summary>
        /// Adds the queue to the list of remotely addressable queues and informs the network its availability for spooling.
        /// </summary>
        /// <param name="queue">Name of the queue to add to the available queue list.</param>
        /// <param name="autoLoadLocation">The location of files that are printed directly from RIP without being spooled.</param>
        /// <param name="canCut">Whether or not the queue has a physical cutter.</param>
        /// <param name="canPrint">Whether or not the queue has a physical printer.</param>
        /// <param name="iccName">The file name of the color profile associated with the printer (if any).</param>
        public void RegisterQueue(string queue, string autoLoadLocation, bool canCut, bool canPrint, string iccName, IntPtr nativeQueue, QueueInfo.QueueQueryDelegate queryDelegate)
        {
            lock (queueLock)
            {
                var info = new RemoteQueueInfo
                {
                    Name = queue,
                    CanCut = canCut,
                    CanPrint = canPrint,
                    IccName = iccName,
                    CanSpool = true
                };

                // The native Queue handle is stored to gather queue information throughout the lifetime of the Queue.
                // This is option and only provides additional queue information when available (displayed in Job Monitor).
                // If the handle is NULL, we can just "silently" handle the exception and only send the basic queue
                // information that Spool Manager provides to us to register a queue when no nativeQueue is invalid.
                if (nativeQueue != IntPtr.Zero)
                {
                    // One 1024-character buffer is reused for every query, and its capacity is
                    // passed as the limit. A non-zero result means the buffer holds that
                    // property's value.
                    StringBuilder sb = new StringBuilder(1024);
                    if (queryDelegate("PrinterLongName", sb, sb.Capacity, nativeQueue) != 0)
                        info.PrinterLongName = sb.ToString();

                    if (queryDelegate("CutterName", sb, sb.Capacity, nativeQueue) != 0)
                        info.CutterName = sb.ToString();

                    if(queryDelegate("CanRip", sb, sb.Capacity, nativeQueue) != 0)
                    {
                        bool value = false;
                        // Only text that Boolean.TryParse accepts, such as "True" or "false", sets
                        // the flag. Anything else leaves the default.
                        if (Boolean.TryParse(sb.ToString(), out value))
                            info.CanRip = value;
                    }

                    if (queryDelegate("IsLayeredDevice", sb, sb.Capacity, nativeQueue) != 0)
                    {
                        bool value = false;
                        if (Boolean.TryParse(sb.ToString(), out value))
                            info.IsLayerDevice = value;
                    }

                    if (queryDelegate("DisplayName", sb, sb.Capacity, nativeQueue) != 0)
                        info.DisplayName = sb.ToString();
                }

                var queueInfo = new QueueInfo
                {
                    RemoteInfo = info,
                    AutoLoadLocation = autoLoadLocation,
                    QueryQueue = queryDelegate,
                    NativeQueue = nativeQueue
                };

                // On a duplicate, the first registration stays, and this call's handle and
                // delegate are dropped.
                if (queueList.Add(queueInfo) == false)
                    AppLog.LogMsg("Attempted to register remote queue twice :" + queue);
            } 
        }

        /// <summary>
        /// Removes this queue from the list of queues visible to the network
        /// </summary>
        /// <param name="queue">Name of the queue to remove from the available queue list</param>
        public void UnregisterQueue(string queue)
        {
            lock (queueLock)
            {
                var info = new RemoteQueueInfo
                {
                    Name = queue,
                };
                // This is a probe holding only the name. Removal works only if the comparer
                // matches on name alone.
                var queueInfo = new QueueInfo { RemoteInfo = info };

                if (queueList.Remove(queueInfo) == false)
                    AppLog.LogMsg("Could not unregister remote queue because it was not found:" + queue);
            }
        }

        /// <summary>
        /// Decrypts a job that has been deliver encrypted from a remote machine. The machine ID and queue name associated with the spool file are used in the decryption process.
        /// </summary>
        /// <param name="encryptedFile">The file that contains the encrypted data.</param>
        /// <param name="decryptedFile">A file path that points to the location where a jpf file can be found.</param>
        /// <param name="queueName">The directory name of the queue.</param>
        /// <returns>Returns true if the job is decrypted and false if not</returns>
        public bool DecryptSpoolFile(string encryptedFile, out string decryptedFile, string queueName)
        {
            // The output sits next to the input with its extension replaced, e.g.
            // "C:\spool\job7.enc" becomes "C:\spool\job7.dec". It is set before the try, so the
            // out value exists even when false is returned.
            decryptedFile = Path.Combine(Path.GetDirectoryName(encryptedFile), Path.GetFileNameWithoutExtension(encryptedFile) + ".dec");
            try
            {
                using (var sourceFile = new FileStream(encryptedFile, FileMode.Open))
                using (var symmetricKey = new RijndaelManaged())
                {
                    // The password is the MachineID text. The salt is queueName repeated ten times
                    // in UTF-8, so "Q1" gives "Q1Q1…Q1" (20 bytes). An empty queue name gives an
                    // empty salt, which Rfc2898DeriveBytes rejects; the result is false.
                    Rfc2898DeriveBytes passbytes = new Rfc2898DeriveBytes(this.MachineID.ToString(), Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat(queueName, 10))));
                    // The key is read before the IV from the same derived stream, and swapping the
                    // order changes both. With RijndaelManaged defaults this is 256/8 = 32 key
                    // bytes, then 128/8 = 16 IV bytes.
                    using (var stream = new CryptoStream(sourceFile, symmetricKey.CreateDecryptor(passbytes.GetBytes(symmetricKey.KeySize / 8), passbytes.GetBytes(symmetricKey.BlockSize / 8)), CryptoStreamMode.Read))
                    using (var destFile = new FileStream(decryptedFile, FileMode.Create))
                    {
                        stream.CopyTo(destFile);
                    }
                }
            }
            catch (Exception ex) when (ex is ArgumentException ||
                                       ex is ArgumentNullException ||
                                       ex is ArgumentOutOfRangeException ||
                                       ex is InvalidOperationException ||
                                       ex is IOException ||
                                       ex is System.Security.SecurityException ||
                                       ex is CryptographicException)
            {
                                // Only the listed exception types turn into false. Any other
                                // exception reaches the caller.
                                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a queue with the name that matches queueName from the list of queues that was registered with the Spool Manager.
        /// </summary>
        /// <param name="queueName">The queue name to locate.</param>
        /// <param name="queueInfo">Container that stores information pertaining to the queue.</param>
        /// <returns>Returns true if the queue is located and false if not.</returns>
        public bool GetQueueInfo(string queueName, ref QueueInfo queueInfo)
        {
            lock (queueLock)
            {
                // The name comparison is ordinal and case-sensitive. Zero matches, or more than
                // one, returns false and leaves queueInfo unchanged.
                var list = queueList
                    .Where(info => info.RemoteInfo.Name == queueName)
                    .ToList();
                if (list.Count() == 1)
                {
                    queueInfo = list.First();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles any suspicious behavior that is reported to us by our services and logs it if anything is
        /// passed to us via the log message.
        /// </summary>
        /// <param name="logMessage">Message sent to us from the service that called this.</param>
        public void HandleSuspiciousBehavior(string logMessage)
        {
            if (string.IsNullOrEmpty(logMessage) == false)
                AppLog.LogMsg(logMessage);

            // Current is set only while a WCF operation is running. Outside one, only the message
            // is logged.
            if (OperationContext.Current != null)
            {
                var endpoint =
                OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                if (endpoint != null)
                {
                    AppLog.LogMsg("Suspicious activity detect from address :" + endpoint.Address.ToString() + ":" + endpoint.Port.ToString());
                }
                else
                    AppLog.LogMsg("Suspicious activity detect from unknown address.");

            }
        }

        private void StartHost(bool useWindowsAuthentication, int port, TimeSpan timeout, bool isProductionSpooler, bool isPrintSpooler)
        {
            // If another start or a stop holds the lock, this call returns without opening
            // anything.
            if (Monitor.TryEnter(startLock))
            {
                try
                {
                    // The previous host is closed first so its port is released before the new one
                    // binds.
                    if (serviceHost != null)
                    {
                        serviceHost.Close();
                        serviceHost = null;
                    }

                    AppLog.LogMsg("Starting communication service.");
                    var domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();

                    string metadataAddress = "net.tcp://" + domainName.HostName;
                    if (domainName.DomainName.Length > 0)
                        metadataAddress += "." + domainName.DomainName;

                    metadataAddress += ":" + port + "/";
                    var baseUri = new Uri(metadataAddress);

                    serviceHost = new ServiceHost(typeof(RemoteConnection), baseUri);
                    // This is recorded before Open. If Open fails, serviceHost is null, so the
                    // next StartListeners call still attempts a start.
                    usingWindowsAuthentication = useWindowsAuthentication;

                    // Note: this timeout does not cover breakpoints in the code
                    var binding = new NetTcpBinding
                    {
                        TransferMode = TransferMode.Streamed,
                        ReceiveTimeout = timeout,
                        SendTimeout = timeout,
                        MaxBufferSize = 65536,
                        MaxReceivedMessageSize = long.MaxValue
                    };

                    // Transport security with Windows credentials authenticates callers. Mode None
                    // applies no transport security.
                    if (useWindowsAuthentication)
                    {
                        binding.Security.Mode = SecurityMode.Transport;
                        binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                    }
                    else
                        binding.Security.Mode = SecurityMode.None;

                    serviceHost.AddServiceEndpoint(typeof(IRemoteConnection), binding, "IRemoteConnection");

                    var discoveryBehavior = new System.ServiceModel.Discovery.EndpointDiscoveryBehavior();
                    // Scopes let discovery clients filter by role: every instance is "vpm", and
                    // production or print spoolers add their own scope.
                    discoveryBehavior.Scopes.Add(new System.Uri("net.tcp://www.spooler.example/vpm"));

                    if (isProductionSpooler)
                        discoveryBehavior.Scopes.Add(new System.Uri("net.tcp://www.spooler.example/productionspooler"));

                    if (isPrintSpooler)
                        discoveryBehavior.Scopes.Add(new System.Uri("net.tcp://www.spooler.example/printspooler"));

                    // Enable metadata publishing.
                    var serviceMetadataBehavior = serviceHost.Description.Behaviors.Find<System.ServiceModel.Description.ServiceMetadataBehavior>();
                    if (serviceMetadataBehavior == null)
                    {
                        serviceMetadataBehavior = new System.ServiceModel.Description.ServiceMetadataBehavior();
                    }
                    // Every publishing attempt sent by this client uses PolicyVersion 1.5.
                    serviceMetadataBehavior.MetadataExporter.PolicyVersion = System.ServiceModel.Description.PolicyVersion.Policy15;
                    serviceHost.Description.Behaviors.Add(serviceMetadataBehavior);
                    // Discovery is attached to the mex endpoint, so discovered addresses point at
                    // metadata exchange rather than at IRemoteConnection.
                    serviceHost.AddServiceEndpoint(typeof(System.ServiceModel.Description.IMetadataExchange),
                        System.ServiceModel.Description.MetadataExchangeBindings.CreateMexTcpBinding(), "mex").EndpointBehaviors.Add(discoveryBehavior);

                    var dbHost = serviceHost.Description.Behaviors.Find<ServiceDiscoveryBehavior>();
                    if (dbHost == null)
                    {
                        dbHost = new ServiceDiscoveryBehavior();
                        serviceHost.Description.Behaviors.Add(dbHost);
                    }
                    // The UDP endpoint answers discovery probes. It works together with the
                    // ServiceDiscoveryBehavior added above.
                    var disc = new UdpDiscoveryEndpoint();
                    serviceHost.AddServiceEndpoint(disc);

                    serviceHost.Open();
                    AppLog.LogMsg("Communication service started.");
                }
                catch(Exception e)
                {
                    AppLog.LogMsg(e.ToString());
                    // Clearing the host keeps the early return in StartListeners from skipping the
                    // next attempt. The rethrow ends in the discarded task.
                    serviceHost = null;
                    throw;
                }
                finally { Monitor.Exit(startLock); }
            }
        }
    }
}
