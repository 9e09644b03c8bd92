// Stand-in for the WinSCP .NET assembly (WinSCPnet, which drives the Windows-only WinSCP.exe; not served).
// Written from FileShuffler's calls only (SFTP sessions: open, list, fetch, scan the host key); the SSH work is
// handed to the served SSH.NET. Host keys are checked against SshHostKeyFingerprint as WinSCP writes it:
// "<key type> <bits> <SHA-256 base64 or MD5 hex>". Sessions go to port 22, WinSCP's default: the callers set no port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace WinSCP
{
    public enum Protocol { Sftp }

    public enum TransferMode { Automatic }

    public sealed class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SshPrivateKeyPath { get; set; }
        public string SshHostKeyFingerprint { get; set; }

        internal SftpClient CreateClient(Action<HostKeyEventArgs> onHostKey)
        {
            var methods = new List<AuthenticationMethod>();
            if (!string.IsNullOrEmpty(SshPrivateKeyPath))
                methods.Add(new PrivateKeyAuthenticationMethod(UserName, new PrivateKeyFile(SshPrivateKeyPath)));
            methods.Add(new PasswordAuthenticationMethod(UserName, Password ?? ""));
            var client = new SftpClient(new ConnectionInfo(HostName, 22, UserName ?? "", methods.ToArray()));
            client.HostKeyReceived += (s, e) => onHostKey(e);
            return client;
        }
    }

    public sealed class TransferOptions
    {
        public TransferMode TransferMode { get; set; }
    }

    public sealed class RemoteFileInfo
    {
        public string Name { get; internal set; }
        public bool IsDirectory { get; internal set; }
        public DateTime LastWriteTime { get; internal set; }
    }

    public sealed class RemoteDirectoryInfo
    {
        public List<RemoteFileInfo> Files { get; } = new List<RemoteFileInfo>();
    }

    public sealed class TransferEventArgs
    {
        public string FileName { get; internal set; }
    }

    public sealed class TransferOperationResult
    {
        public List<TransferEventArgs> Transfers { get; } = new List<TransferEventArgs>();
        internal List<Exception> Failures { get; } = new List<Exception>();

        /// <summary>Throws the first failure, if any transfer failed.</summary>
        public void Check()
        {
            if (Failures.Count > 0) throw Failures[0];
        }
    }

    public sealed class Session : IDisposable
    {
        private SftpClient client;

        public void Open(SessionOptions options)
        {
            if (string.IsNullOrEmpty(options.SshHostKeyFingerprint))
                throw new ArgumentException("SessionOptions.SshHostKeyFingerprint is not set");
            string expected = Last(options.SshHostKeyFingerprint);
            client = options.CreateClient(e => e.CanTrust =
                Last(e.FingerPrintSHA256) == expected || string.Equals(e.FingerPrintMD5, expected, StringComparison.OrdinalIgnoreCase));
            try { client.Connect(); }
            catch { Dispose(); throw; }
        }

        public RemoteDirectoryInfo ListDirectory(string path)
        {
            var info = new RemoteDirectoryInfo();
            foreach (var f in client.ListDirectory(path))
                info.Files.Add(new RemoteFileInfo { Name = f.Name, IsDirectory = f.IsDirectory, LastWriteTime = f.LastWriteTime });
            return info;
        }

        /// <summary>Downloads one remote file to a local file. WinSCP reads a path ending with "/" as a directory whose
        /// contents are wanted, so such a path fails here. ProcessedFile keeps the remote file (remove is false).</summary>
        public TransferOperationResult GetFiles(string remotePath, string localPath, bool remove, TransferOptions options)
        {
            var result = new TransferOperationResult();
            string remote = remotePath;
            try
            {
                if (remote.EndsWith("/")) throw new IOException("Not a file: " + remote);
                using (var stream = File.Create(localPath)) client.DownloadFile(remote, stream);
                result.Transfers.Add(new TransferEventArgs { FileName = remote });
            }
            catch (Exception ex) { result.Failures.Add(ex); }
            return result;
        }

        /// <summary>The server's host key fingerprint as "type bits hash", algorithm "SHA-256" or "MD5"; no login.</summary>
        public string ScanFingerprint(SessionOptions options, string algorithm)
        {
            string fingerprint = null;
            using (var probe = options.CreateClient(e =>
            {
                fingerprint = e.HostKeyName + " " + e.KeyLength + " " + (algorithm == "MD5" ? e.FingerPrintMD5 : e.FingerPrintSHA256);
                e.CanTrust = false;
            }))
            {
                try { probe.Connect(); } catch (Exception) when (fingerprint != null) { }
            }
            return fingerprint;
        }

        private static string Last(string fingerprint) => (fingerprint ?? "").Trim().Split(' ').Last().TrimEnd('=');

        public void Dispose()
        {
            if (client == null) return;
            if (client.IsConnected) client.Disconnect();
            client.Dispose();
            client = null;
        }
    }
}
