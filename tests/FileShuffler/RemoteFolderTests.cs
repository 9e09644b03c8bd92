using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FileShuffler;
using WinSCP;
using Xunit;

namespace Tests.FileShuffler
{
    /// <summary>A server process on 127.0.0.1 (Debian's sshd, or pyftpdlib's FTP server) for one test.</summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly Process process;

        public LoopbackServer(string file, string args, int port)
        {
            process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
            for (int tries = 0; ; tries++)
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) when (tries < 100 && !process.HasExited) { Thread.Sleep(100); }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static string Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit(5000);
        }
    }

    public class RemoteFolderTests
    {
        private static string Md5(string text) => string.Concat(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));

        [Fact]
        public void FtpFolderValidatesListsAndFetchesAndRefusesAWrongPassword()
        {
            using (var db = new Db())
            {
                Directory.CreateDirectory(db.Folder.File("remote"));
                File.WriteAllText(db.Folder.File("remote/job.pdf"), "ftp job");
                int port = LoopbackServer.FreePort();
                using (new LoopbackServer("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -d {db.Folder.File("remote")} -u ajs -P pw", port))
                {
                    string url = $"ftp://127.0.0.1:{port}/";
                    Rule rule = Rule.AddUpdate(new Rule { IsActive = true });
                    var folder = Folder.AddUpdate(new Folder(rule.Id) { Path = url, Username = "ajs", Password = DbManager.Encrypt("pw") }, true);

                    Assert.Equal("", folder.Validate());
                    Assert.Equal(new[] { url + "job.pdf" }, folder.FTPQuery(folder.Path, "pw"));
                    // As RuleProcessor.ProcessRule hands each listed file to the MD5 history.
                    Checksum ck = ProcessedFile.HasFileBeenProcessed(db.Folder.Path + "/", rule.Id, url + "job.pdf", "ajs", "pw", "", "", DateTime.Now);
                    Assert.Equal(Md5("ftp job"), ck.Hash);
                    Assert.Equal("ftp job", File.ReadAllText(ck.Filename));
                    Assert.Equal(File.GetLastWriteTime(db.Folder.File("remote/job.pdf")).Date, ck.FileModified.Date);

                    folder.Password = DbManager.Encrypt("wrong");
                    Assert.Equal("Unable to create connection. Please review connection information", folder.Validate());
                }
            }
        }

        [Fact]
        public void SftpFolderWithAnRsaKeyIsFingerprintedListedAndFetched()
        {
            using (var db = new Db())
            using (var sshd = Sshd.Start(db.Folder))
            {
                Directory.CreateDirectory(db.Folder.File("remote"));
                File.WriteAllText(db.Folder.File("remote/job.pdf"), "sftp job");
                string dir = "sftp://127.0.0.1" + db.Folder.File("remote") + "/";
                Rule rule = Rule.AddUpdate(new Rule { IsActive = true });
                var folder = Folder.AddUpdate(new Folder(rule.Id) { Path = dir, Username = Environment.UserName, PrivateKeyFile = sshd.ClientKey }, true);

                // UserPasswordWindow validates a new login: the PEM key becomes a PuTTY key, the host key is scanned.
                Assert.Equal("", folder.Validate());
                Folder stored = Rule.GetAllForProcessing("single", rule.Id).Single().Folders.Single();
                Assert.Equal("ssh-ed25519 256 " + sshd.HostKeySha256, stored.SshHostKeyFingerprint);
                Assert.StartsWith("PuTTY-User-Key-File-2: ssh-rsa", File.ReadAllText(stored.PrivateKeyFile));
                try
                {
                    // As RuleProcessor lists an sftp folder, then fetches each file for its MD5.
                    var options = new SessionOptions { Protocol = Protocol.Sftp, HostName = "127.0.0.1", UserName = stored.Username, Password = "", SshPrivateKeyPath = stored.PrivateKeyFile, SshHostKeyFingerprint = stored.SshHostKeyFingerprint };
                    using (var session = new Session())
                    {
                        session.Open(options);
                        Assert.Equal(new[] { "job.pdf" }, session.ListDirectory(new Uri(dir).AbsolutePath).Files.Where(f => !f.IsDirectory).Select(f => f.Name));
                    }
                    Checksum ck = ProcessedFile.HasFileBeenProcessed(db.Folder.Path + "/", rule.Id, dir + "job.pdf", stored.Username, "", stored.SshHostKeyFingerprint, stored.PrivateKeyFile, DateTime.Now);
                    Assert.Equal("", ck.Message);
                    Assert.Equal(Md5("sftp job"), ck.Hash);

                    options.SshHostKeyFingerprint = "ssh-ed25519 256 " + new string('A', 43);
                    using (var session = new Session())
                        Assert.ThrowsAny<Exception>(() => session.Open(options));
                }
                finally { File.Delete(stored.PrivateKeyFile); }
            }
        }

        [Fact]
        public void WrongSftpPasswordIsRefusedAndLogged()
        {
            using (var db = new Db())
            using (Sshd.Start(db.Folder))
            {
                Rule rule = Rule.AddUpdate(new Rule { IsActive = true });
                var folder = Folder.AddUpdate(new Folder(rule.Id) { Path = "sftp://127.0.0.1/", Username = Environment.UserName, Password = DbManager.Encrypt("wrong") }, true);

                string error = folder.Validate();
                Assert.StartsWith("Error creating connection. ", error);
                // What UserPasswordWindow does with a refused login.
                Rule.Deactivate(folder.Rule_id);
                Log.Add(new Log { From = folder.Path, Note = "Error: " + error });
                Assert.False(Rule.GetAll().Single().IsActive);
                Assert.Equal("sftp://127.0.0.1/", Log.Search("", "", "error creating connection", new System.Collections.Generic.List<int>(), new System.Collections.Generic.List<int>()).Single().From);
            }
        }
    }

    /// <summary>Debian's sshd on 127.0.0.1:22 (the port FileShuffler's sftp:// folders reach), with keys made here.</summary>
    public sealed class Sshd : IDisposable
    {
        private LoopbackServer server;
        public string ClientKey, HostKeySha256;

        public static Sshd Start(WorkFolder w)
        {
            var s = new Sshd { ClientKey = w.File("client_rsa") };
            LoopbackServer.Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {w.File("host_key")}");
            LoopbackServer.Run("ssh-keygen", $"-q -t rsa -b 2048 -m PEM -N \"\" -f {s.ClientKey}");
            s.HostKeySha256 = LoopbackServer.Run("ssh-keygen", $"-l -E sha256 -f {w.File("host_key.pub")}").Split(' ')[1].Substring("SHA256:".Length);
            File.Copy(s.ClientKey + ".pub", w.File("authorized_keys"));
            File.WriteAllText(w.File("sshd_config"), $"ListenAddress 127.0.0.1\nPort 22\nHostKey {w.File("host_key")}\nPidFile {w.File("sshd.pid")}\n"
                + $"AuthorizedKeysFile {w.File("authorized_keys")}\nStrictModes no\nUsePAM no\nPasswordAuthentication yes\nSubsystem sftp internal-sftp\n");
            Directory.CreateDirectory("/run/sshd");
            s.server = new LoopbackServer("/usr/sbin/sshd", $"-D -e -f {w.File("sshd_config")}", 22);
            return s;
        }

        public void Dispose() => server.Dispose();
    }
}
