using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using EvdeVik.RemoteCommunication;
using Xunit;

namespace Tests.EvdeVik
{
    /// <summary>Remote spooling: hot folder send, the spooler's upload service and spool file decryption (loopback only).</summary>
    public class RemoteSpoolTests
    {
        static CommunicationManager Manager => CommunicationManager.Instance;

        // The upload as SpoolerManager.SendJob builds it, token made by the client's own code.
        static FileUpload Upload(string queue, string fileName, byte[] data, Guid serverId)
        {
            var make = typeof(SpoolerManager).GetMethod("CreateFileInfoString", BindingFlags.NonPublic | BindingFlags.Static);
            var md = new FileUploadMetadata { QueueName = queue, FileName = fileName };
            md.Checksum = Convert.ToBase64String(MD5.Create().ComputeHash(data));
            md.FileInfo = (string)make.Invoke(null, new object[] { serverId.ToString(), md.Checksum, md.Checksum });
            return new FileUpload { Metadata = md, FileStream = new MemoryStream(data) };
        }

        [Fact]
        public void SendJob_to_a_hotfolder_queue_copies_the_job_into_its_folder()
        {
            using (var w = new WorkFolder())
            {
                Directory.CreateDirectory(w.File("Spool/Queues/Q1/AutoLoad"));
                File.WriteAllText(w.File("Spool/psqueue.xrl"), "<PSQUEUE><REMOTEACCESS><AppName>Spooler</AppName><MachineName>HOST</MachineName>" +
                    "<LocalRoot>C:\\Spool</LocalRoot><Queues><Queue name=\"Q1\"><Printer>P1</Printer><Cutter>none</Cutter>" +
                    "<Queue_Name>Q1</Queue_Name><HotFolder>/Queues/Q1/AutoLoad</HotFolder></Queue></Queues></REMOTEACCESS></PSQUEUE>");
                File.WriteAllText(w.File("job.jpf"), "job");
                var list = new List<HotFolderQueue>();
                Assert.True(HotFolderQueue.LoadListFromFile(w.File("Spool"), ref list));
                Assert.Equal("Spooler - HOST - Q1", list.Single().DisplayName);

                Assert.True(SpoolerManager.SendJob(w.File("job.jpf"), list[0].Address, list[0].Name, "P1", "", null, IntPtr.Zero));
                Assert.True(SpoolerManager.SendJob(w.File("job.jpf"), list[0].Address, list[0].Name, "P1", "", null, IntPtr.Zero));

                var sent = Directory.GetFiles(w.File("Spool/Queues/Q1/AutoLoad")).Select(Path.GetFileName).OrderBy(n => n.Length).ToArray();
                Assert.Equal(2, sent.Length);   // a name clash gets a random prefix, nothing is overwritten
                Assert.Equal("job.jpf", sent[0]);
                Assert.EndsWith("job.jpf", sent[1]);
            }
        }

        [Fact]
        public void An_upload_lands_in_the_AutoLoad_folder_of_its_queue_and_GetVPMInfo_lists_the_queue()
        {
            using (var w = new WorkFolder())
            {
                Directory.CreateDirectory(w.File("AutoLoad"));
                Manager.RegisterQueue("UpQ", w.File("AutoLoad"), true, true, "p.icc", IntPtr.Zero, null);
                try
                {
                    var service = new RemoteConnection();
                    var info = service.GetVPMInfo();
                    Assert.Contains(info.QueueList, q => q.Name == "UpQ" && q.CanCut && q.CanSpool);

                    service.UploadFile(Upload("UpQ", "job.jpf", Encoding.ASCII.GetBytes("print me"), info.ID));
                    Assert.Equal("print me", File.ReadAllText(w.File("AutoLoad/job.jpf")));
                }
                finally { Manager.UnregisterQueue("UpQ"); }
            }
        }

        [Fact]
        public void An_upload_lands_in_an_AutoLoad_folder_given_with_a_trailing_separator()
        {
            using (var w = new WorkFolder())
            {
                Directory.CreateDirectory(w.File("AutoLoad"));
                Manager.RegisterQueue("SlashQ", w.File("AutoLoad") + Path.DirectorySeparatorChar, true, true, "", IntPtr.Zero, null);
                try
                {
                    var service = new RemoteConnection();
                    service.UploadFile(Upload("SlashQ", "job.jpf", Encoding.ASCII.GetBytes("print me"), service.GetVPMInfo().ID));
                    Assert.Equal("print me", File.ReadAllText(w.File("AutoLoad/job.jpf")));
                }
                finally { Manager.UnregisterQueue("SlashQ"); }
            }
        }

        [Fact]
        public void Queues_are_found_by_their_exact_name_and_registered_once()
        {
            Manager.RegisterQueue("LookQ", "/a", false, true, "", IntPtr.Zero, null);
            Manager.RegisterQueue("lookq", "/b", false, true, "", IntPtr.Zero, null);
            try
            {
                var found = new QueueInfo();
                Assert.True(Manager.GetQueueInfo("LookQ", ref found));
                Assert.Equal("/a", found.AutoLoadLocation);
                Assert.False(Manager.GetQueueInfo("lookq", ref found));
                Assert.False(Manager.GetQueueInfo("Other", ref found));
            }
            finally { Manager.UnregisterQueue("LOOKQ"); }
            Assert.DoesNotContain(Manager.QueueList, q => q.RemoteInfo.Name == "LookQ");
        }

        [Fact]
        public void Suspicious_uploads_over_loopback_net_tcp_write_nothing()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The service endpoint as CommunicationManager.StartHost sets it up, without security, on 127.0.0.1.
            var binding = new NetTcpBinding { TransferMode = TransferMode.Streamed, MaxBufferSize = 65536, MaxReceivedMessageSize = long.MaxValue };
            binding.Security.Mode = SecurityMode.None;
            var host = new ServiceHost(typeof(RemoteConnection), new Uri("net.tcp://127.0.0.1:" + port + "/"));
            host.AddServiceEndpoint(typeof(IRemoteConnection), binding, "IRemoteConnection");
            using (var w = new WorkFolder())
            {
                Directory.CreateDirectory(w.File("AutoLoad"));
                Manager.RegisterQueue("NetQ", w.File("AutoLoad"), false, true, "", IntPtr.Zero, null);
                host.Open();
                var factory = new ChannelFactory<IRemoteConnection>(binding, new EndpointAddress("net.tcp://127.0.0.1:" + port + "/IRemoteConnection"));
                void Send(FileUpload u) { try { factory.CreateChannel().UploadFile(u); } catch (CommunicationException) { } }
                try
                {
                    var data = Encoding.ASCII.GetBytes("job");
                    Send(Upload("NetQ", "token.jpf", data, Guid.NewGuid()));          // token made with another key
                    var forged = Upload("NetQ", "forged.jpf", data, Guid.Empty);
                    forged.Metadata.Checksum = "AAAA";                               // checksum the token does not carry
                    Send(forged);
                    Send(Upload("NetQ", "sub/evil.jpf", data, Guid.Empty));         // not a plain file name
                    Send(Upload("NoSuchQueue", "lost.jpf", data, Guid.Empty));
                    Assert.Empty(Directory.GetFiles(w.File("AutoLoad")));

                    Send(Upload("NetQ", "good.jpf", data, Guid.Empty));
                    Assert.Equal("job", File.ReadAllText(w.File("AutoLoad/good.jpf")));
                }
                // Mono's net.tcp listener and channel factory open a TransactionScope on this thread and never dispose
                // it: the test leaves no ambient transaction behind for the tests after it.
                finally { host.Close(); Manager.UnregisterQueue("NetQ"); System.Transactions.Transaction.Current = null; }
            }
        }

        [Fact]
        public void DecryptSpoolFile_turns_the_spool_file_of_its_queue_back_into_the_job()
        {
            using (var w = new WorkFolder())
            {
                // Encrypted as the client does: Rijndael, key and IV from PBKDF2(machine ID, queue name x10).
                var job = Encoding.ASCII.GetBytes("%!PS job for Q1 " + new string('x', 100));
                using (var rij = new RijndaelManaged())
                using (var file = File.Create(w.File("job.enc")))
                {
                    var pass = new Rfc2898DeriveBytes(Manager.MachineID.ToString(), Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Q1", 10))));
                    using (var crypto = new CryptoStream(file, rij.CreateEncryptor(pass.GetBytes(rij.KeySize / 8), pass.GetBytes(rij.BlockSize / 8)), CryptoStreamMode.Write))
                        crypto.Write(job, 0, job.Length);
                }

                Assert.True(Manager.DecryptSpoolFile(w.File("job.enc"), out var decrypted, "Q1"));
                Assert.Equal(w.File("job.dec"), decrypted);
                Assert.Equal(job, File.ReadAllBytes(decrypted));
                Assert.False(Manager.DecryptSpoolFile(w.File("job.enc"), out _, "Q2"));
                Assert.False(Manager.DecryptSpoolFile(w.File("missing.enc"), out _, "Q1"));
            }
        }
    }
}
