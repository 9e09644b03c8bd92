/*
 * Serves IRemoteConnection, creating a new instance for each call and allowing calls to run
 * concurrently. UploadFile checks the encrypted metadata with VerifyFileInfo and checks the file
 * name, then streams the body into the named queue's drop folder. GetVPMInfo describes this
 * spooler and its queues to discovery clients. InterrogatePageSize asks a queue's native callback
 * for its page geometry and converts the units. Queue data comes from
 * CommunicationManager.Instance.
 */
using EvdeVik.Utilities;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;

namespace EvdeVik.RemoteCommunication
{
	/// <summary>
	///  Class for Remote Connection - Provides UploadFile, GetVPMInfo, InterrogatePageSize, VerifyFileInfo
	/// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
	class RemoteConnection : IRemoteConnection
	{
		
		/// <summary>
		/// Uploads File from the File Upload Service Request.  
		/// </summary>
		public void UploadFile(FileUpload fileUpload)
        {
			// An upload whose metadata fails verification is reported and dropped without writing
			// anything.
			if (!VerifyFileInfo(fileUpload.Metadata))	// potention exploited file
			{
				CommunicationManager.Instance.HandleSuspiciousBehavior("Suspicious upload detected.");
				return;
			}
			char[] invalidChars = Path.GetInvalidFileNameChars();
			// A name containing characters invalid in a file name, including directory separators,
			// is reported and the request is aborted.
			if (fileUpload.Metadata.FileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
			{
				CommunicationManager.Instance.HandleSuspiciousBehavior("Invalidate filename.");
				OperationContext.Current.RequestContext.Abort();
				return;
			}

			QueueInfo queueInfo = new QueueInfo();
			if (CommunicationManager.Instance.GetQueueInfo(fileUpload.Metadata.QueueName, ref queueInfo))
            {
				if(!System.IO.Directory.Exists(queueInfo.AutoLoadLocation))
                {
					AppLog.LogMsg("Queue drop folder does not exist : " + queueInfo.AutoLoadLocation);
					return;
                }

				// BUGID-46874, Handle the duplicated filenames
				var destFilePath = System.IO.Path.Combine(queueInfo.AutoLoadLocation, fileUpload.Metadata.FileName);
				// An existing file is not overwritten; the new file's name gets a
				// Path.GetRandomFileName() prefix instead.
				if (System.IO.File.Exists(destFilePath))
				{
					destFilePath = Path.Combine(queueInfo.AutoLoadLocation, Path.GetRandomFileName() + fileUpload.Metadata.FileName);
				}
				// The destination's directory, with trailing separators trimmed, must equal the
				// drop folder's full path; otherwise the request is aborted before any file is
				// created.
				if(Path.GetDirectoryName(destFilePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) != Path.GetFullPath(queueInfo.AutoLoadLocation).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
				{
					CommunicationManager.Instance.HandleSuspiciousBehavior("Filename has relative path.");
					OperationContext.Current.RequestContext.Abort();
					return;
				}
				using (FileStream writeStream = new FileStream(destFilePath, FileMode.Create, FileAccess.Write))
				{

					// Copies the body in 1 MiB chunks until Read returns 0. Only count bytes are
					// written each time, because a read may return fewer bytes than the buffer
					// holds.
					int bufferSize = 1048576;  //one megabyte
					byte[] buffer = new byte[bufferSize];
					int count = fileUpload.FileStream.Read(buffer, 0, bufferSize);
					while (count > 0)
					{
						writeStream.Write(buffer, 0, count);
						count = fileUpload.FileStream.Read(buffer, 0, bufferSize);
					}
				}
			}
			else
            {
				AppLog.LogMsg("Could not find intended Queue.");
			}
		}

        /// <summary>
		/// Gets VPM Info.
		/// </summary>
		public VPMInfo GetVPMInfo()
		{
			var info = new VPMInfo();
			// Queues go into a set compared case-insensitively by name, so queues named Main and
			// MAIN appear once.
			info.QueueList = new HashSet<RemoteQueueInfo>(new RemoteQueueInfo.Comparer());
			foreach (QueueInfo queue in CommunicationManager.Instance.QueueList)
			{
				info.QueueList.Add(queue.RemoteInfo);
			}
			info.ID = CommunicationManager.Instance.ID;
			info.MachineID = CommunicationManager.Instance.MachineID;
#pragma warning disable CS0618 // Type or member is obsolete /* Disable the warning as function is required for backward compatibility with older product that supports only IsProductionSpooler, 
							//however new product will use SpoolerRole */
			info.IsProductionSpooler = CommunicationManager.Instance.IsProductionSpooler;
#pragma warning restore CS0618 // Type or member is obsolete
			info.DisplayName = CommunicationManager.Instance.ProductName + " - " + System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().HostName;
			return info;
		}

		/// <summary>
		/// Decrypts the Base64 FileInfo with AES. The key is the UTF-8 bytes of this spooler's ID,
		/// and the IV is the UTF-8 bytes of the claimed Checksum, each cut or zero-padded to 16
		/// bytes. The plaintext must begin with a decimal length, then one separator character,
		/// then that many characters equal to Checksum: with Checksum abc, the plaintext 3:abc
		/// passes.
		/// </summary>
		private bool VerifyFileInfo(FileUploadMetadata fileMetadata)
		{
			String fileChecksum;
			using (var aesProvider = new AesCryptoServiceProvider())
			{
				byte[] byteKey = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(CommunicationManager.Instance.ID.ToString())));
				Array.Resize(ref byteKey, 16);
				aesProvider.Key = byteKey;
				byte[] byteIv = Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(fileMetadata.Checksum)));
				Array.Resize(ref byteIv, 16);
				aesProvider.IV = byteIv;
				var decryptor = aesProvider.CreateDecryptor(aesProvider.Key, aesProvider.IV);
				using (var source = new MemoryStream(Convert.FromBase64String(fileMetadata.FileInfo)))
				using (var crypto = new CryptoStream(source, decryptor, CryptoStreamMode.Read))
				using (var sr = new StreamReader(crypto))
				{
					fileChecksum = sr.ReadToEnd();
				}
			}

			const string pattern = @"^[0-9]+";
			var match = Regex.Match(fileChecksum, pattern);
			if (!match.Success) return false;

			int count = 0;
			if (!int.TryParse(match.Value, out count)) return false;

			// A plaintext shorter than the stated length makes Substring throw rather than return
			// false.
			if (fileChecksum.Substring((match.Value.Length + 1), count) != fileMetadata.Checksum) return false;

			return true;
		}

        public int InterrogatePageSize(string queueDisplayName, out double width, out double height, out double xSteps,out double ySteps)
        {
			// These defaults are returned when the queue is unknown, has no query callback, or the
			// reply cannot be parsed.
			width = 10;
			height = 10;
			xSteps = 1060;
			ySteps = 1060;

			QueueInfo queue = new QueueInfo();
			if(!CommunicationManager.Instance.GetQueueInfo(queueDisplayName, ref queue))
            {
				return 0;
            }

			if(queue.QueryQueue == null)
            {
				return 0;
            }

			StringBuilder returnbuf = new StringBuilder(1024);
			// The native callback fills returnbuf up to its capacity; any result other than 1 is
			// passed straight back.
			int result = queue.QueryQueue("PageSize", returnbuf, returnbuf.Capacity, queue.NativeQueue);
			if(result != 1)
            {
				return result;
            }
			// The reply must be four comma-separated invariant-culture numbers: width, height, x
			// steps and y steps.
			string[] values = returnbuf.ToString().Split(',');
			if(values.Length != 4)
            {
				return 0;
            }
			if(!double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out width))
            {
				return 0;
            }
			if(!double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out height))
			{
				return 0;
			}
			if(!double.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out xSteps))
			{
				return 0;
			}
			if(!double.TryParse(values[3], NumberStyles.Float, CultureInfo.InvariantCulture, out ySteps))
			{
				return 0;
			}

			// Width and height are divided by 72 and the steps multiplied by 25.4, so a reply of
			// 720,360,300,300 gives 10, 5, 7620 and 7620.
			width = width / 72.0;
			height = height / 72.0;
			xSteps = xSteps * 25.4;
			ySteps = ySteps * 25.4;

			return 1;
		}
    }
}
