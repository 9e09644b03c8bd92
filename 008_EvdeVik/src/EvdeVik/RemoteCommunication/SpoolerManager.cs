/*
 * Delivers a print job file to a spooler queue, either by copying it into a hot folder or by
 * uploading it over WCF. For service addresses, ConnectAndDoAction resolves the single endpoint by
 * metadata exchange, opens a channel and runs the upload action. That action checks that the
 * server lists the requested queue with matching printer and cutter names. It then takes an MD5
 * checksum of the first 10 MiB, builds an AES-encrypted info string and streams the whole file
 * with progress callbacks. The handled failures come back as false rather than exceptions.
 */
#pragma warning disable IDE0058 // Expression value is never used
#pragma warning restore IDE0058 // Expression value is never used
using EvdeVik.Nix;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;

namespace EvdeVik.RemoteCommunication
{
    public class SpoolerManager
    {
        static bool CreateChannelFactory(EndpointAddress mexAddress, ref ChannelFactory<IRemoteConnection> factory, TimeSpan sendTimeout)
        {
            ServiceEndpointCollection endpoints = MetadataResolver.Resolve(typeof(IRemoteConnection), mexAddress);

            // Zero or several endpoints leave factory unchanged and return false.
            if (endpoints.Count != 1)
                return false;

            factory = new ChannelFactory<IRemoteConnection>(endpoints[0].Binding, endpoints[0].Address);

            return true;
        }

        public static bool ConnectAndDoAction(EndpointAddress mexAddress, Func<IRemoteConnection, bool> action, TimeSpan sendTimeout)
        {
            bool actionResult = false;

            try
            {
                ChannelFactory<IRemoteConnection> factory = null;
                // When resolution does not give one endpoint, factory stays null, CreateChannel
                // throws and the general catch below yields false.
                CreateChannelFactory(mexAddress, ref factory, sendTimeout);
                var remoteConnection = factory.CreateChannel();
                if (remoteConnection != null)
                {
                    // Channel and factory are closed only after the action returns.
                    actionResult = action(remoteConnection);
                    var clientChannel = remoteConnection as System.ServiceModel.IClientChannel;
                    clientChannel?.Close();
                }
                factory.Close();
            }
#pragma warning disable CS0168 // Variable is declared but never used
            catch (System.ServiceModel.Security.SecurityNegotiationException e)
#pragma warning disable CS0168 // Variable is declared but never used
            {
                return false;
            }
            catch (System.ServiceModel.EndpointNotFoundException e)
            {
                return false;
            }
            catch (System.TimeoutException e)
            {
                return false;
            }
            catch (ProtocolException ex)
            {
                Debugger.Log(1, "Communication Exception", ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                // Unlisted exceptions are logged and the method returns actionResult, so an
                // exception raised while closing after a successful action still yields true.
                Debugger.Log(1, "General Exception", ex.Message);
            }

            return actionResult;
        }

        /// <summary>
        /// Builds "&lt;queue&gt; - &lt;server display name&gt;", the form IsConnectionValid
        /// compares against exactly.
        /// </summary>
        public static string GetSpoolerDisplayName(RemoteQueueInfo queueInfo, VPMInfo info) => queueInfo.Name + " - " + info.DisplayName;

        public static string GetQueueName(string displayName, VPMInfo info)
        {
            // Removes the suffix by length without checking its text: with DisplayName "Srv",
            // "Queue1 - Srv" (12 chars) minus the 6-char suffix gives "Queue1". Names no longer
            // than the suffix give an empty string.
            string s = " - " + info.DisplayName;
            if (displayName.Length <= s.Length)
                return "";
            int startIndex = displayName.Length - s.Length;
            int length = s.Length;
            return displayName.Remove(startIndex, length);
        }

        internal static bool AreDevicesCompatible(string printer, string localPrinter, string cutter, string localCutter)
        {
            // An empty remote printer matches only an empty local one. Cutters treat empty and
            // "none" alike, so "none" and "" are compatible, while a named cutter must match
            // exactly.
            bool compatiblePrinter() => string.IsNullOrEmpty(printer) ? string.IsNullOrEmpty(localPrinter) : printer == localPrinter;
            bool compatibleCutter() => string.IsNullOrEmpty(cutter) || string.Equals(cutter, "none")
                                            ? (string.IsNullOrEmpty(localCutter) || string.Equals(localCutter, "none"))
                                            : cutter == localCutter;

            return (compatiblePrinter() && compatibleCutter());
        }

        static bool IsConnectionValid(IRemoteConnection connection, string queueName, string printer, string cutter, out VPMInfo vpmInfo)
        {
            // The first queue whose display name and devices match wins, and the server info is
            // passed out for the queue name and encryption key.
            VPMInfo i = connection.GetVPMInfo();

            foreach (RemoteQueueInfo remoteQueue in i.QueueList)
            {
                if (queueName == GetSpoolerDisplayName(remoteQueue, i) && AreDevicesCompatible(remoteQueue.PrinterLongName, printer, remoteQueue.CutterName, cutter))
                {
                    vpmInfo = i;
                    return true;
                }
            }

            vpmInfo = null;
            return false;
        }

        static string CreateFileInfoString(string key, string initalVector, string fileData)
        {
            // The plain text is "<length>:<data><current time>", so the result differs on each
            // call even for the same data.
            string input = fileData.Length.ToString() + ":" + fileData + DateTime.Now.ToString();
            byte[] encrypted;

            using (var aesAlg = new AesCryptoServiceProvider())
            {
                // The Base64 round trip returns the same UTF-8 bytes; Resize then truncates or
                // zero-pads them to 16 bytes for an AES-128 key, and the IV is built the same way.
                var k = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(key)));
                Array.Resize(ref k, 16);
                aesAlg.Key = k;
                var iv = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(initalVector)));
                Array.Resize(ref iv, 16);
                aesAlg.IV = iv;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                // Create the streams used for encryption.
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(input);
                        }
                        // Taken after the StreamWriter is disposed, which also disposes the
                        // CryptoStream and writes the final padded block; MemoryStream.ToArray
                        // still works on a closed stream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Cdecl with Unicode strings lets the delegate be marshaled as a native function pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void ProgressDelegate(int progress, IntPtr pageTicket);

        /// <summary>
        /// Read-only FileStream with a 64 KiB buffer that reports percentage progress after every
        /// Read; FileShare.ReadWrite lets other handles keep the job file open for writing.
        /// </summary>
        private class SpoolerStream : FileStream
        {
            public ProgressDelegate Progress;
            private IntPtr PageTicket;

            public SpoolerStream(string jobName, IntPtr pageTicket)
                : base(jobName, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite, 1024 * 64)
            {
                PageTicket = pageTicket;
            }

            public override int Read(byte[] array, int offset, int count)
            {
                int ret = base.Read(array, offset, count);
                if (Progress != null)
                {
                    // Share of the file read so far, truncated: 3 MiB into a 12 MiB file reports
                    // 25.
                    double d = (double)Position / (double)Length;
                    d *= 100.0;
                    Progress((int)d, PageTicket);
                }

                return ret;
            }
        }

        public static bool SendJob(string jobFile, string mexAddress, string queueName, string printer, string cutter, SpoolerManager.ProgressDelegate progress, IntPtr pageTicket)
        {
            var taskAction = new Func<IRemoteConnection, bool>((remoteConnection) =>
            {
                if (!IsConnectionValid(remoteConnection, queueName, printer, cutter, out var serverVpmInfo))
                    return false;

                using (var s = new SpoolerStream(jobFile, pageTicket))
                {
                    MD5 md5 = MD5.Create();
                    // The checksum covers at most the first 10 MiB, 10,485,760 bytes. Progress is
                    // attached only after this read and the Position reset, so the upload starts
                    // at byte 0 and only the upload reports progress.
                    int checksumSize = 1024 * 1024 * 10;
                    byte[] checksumBytes = new byte[checksumSize];
                    var checksumRead = s.Read(checksumBytes, 0, checksumSize);
                    s.Position = 0;
                    s.Progress = progress;

                    var metadata = new FileUploadMetadata();
                    metadata.QueueName = GetQueueName(queueName, serverVpmInfo);
                    metadata.FileName = Path.GetFileName(jobFile);
                    metadata.Checksum = Convert.ToBase64String(md5.ComputeHash(checksumBytes, 0, checksumRead));
                    // The server ID is the key, and the checksum serves as both the IV and the
                    // payload.
                    metadata.FileInfo = CreateFileInfoString(serverVpmInfo.ID.ToString(), metadata.Checksum, metadata.Checksum);

                    var upload = new FileUpload();
                    upload.Metadata = metadata;
                    upload.FileStream = s;

                    // The stream stays open during the upload and is disposed by the using block
                    // once UploadFile returns.
                    remoteConnection.UploadFile(upload);
                }
                return true;
            });

            if (mexAddress.StartsWith("hotfolder://"))
            {
                int indexOf = mexAddress.IndexOf("localroot://");
                var path = mexAddress.Substring("hotfolder://".Length, indexOf - "hotfolder://".Length);
                string destFilePath = Path.Combine(path, Path.GetFileName(jobFile));
                if (File.Exists(destFilePath))
                    destFilePath = Path.Combine(path, Path.GetRandomFileName() + Path.GetFileName(jobFile));
                try
                {
                    File.Copy(jobFile, destFilePath);
                }
#pragma warning disable CS0168 // Variable is declared but never used
                catch (Exception ex)
#pragma warning restore CS0168 // Variable is declared but never used
                {
                    return false;
                }

                return true;
            }

            // Any other address is used as the metadata exchange URI, with a 2 second send timeout
            // passed along.
            return ConnectAndDoAction(new EndpointAddress(new Uri(mexAddress)), taskAction, TimeSpan.FromSeconds(2));
        }

    }

}
