using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Collections.Generic;
using EvdeVik.Utilities;

namespace EvdeVik.RemoteCommunication
{
	/// <summary>
	/// It is a Service request, providing FileUploadMetadata Information with its' filestream 
	/// </summary>
	[MessageContract]
	public class FileUpload
	{
		/// <summary>
		/// The receiver must process this header or fault the message. With a Stream body member,
		/// the metadata travels as a header instead of in the body.
		/// </summary>
		[MessageHeader(MustUnderstand = true)]
		public FileUploadMetadata Metadata { get; set; }

		[MessageBodyMember(Order = 1)]
		public Stream FileStream { get; set; }
	}

	/// <summary>
	/// Data Contract for File Upload Metadata, which includes File Name, Queue Name, File Info and Checksum
	/// </summary>
	[DataContract(Name = "FileUploadMetadata", Namespace = "http://www.brarenix.com/VPM/FileUpdateMetadata/2015/02")]
	public class FileUploadMetadata : IExtensibleDataObject
	{
		/// <summary>
		/// Holds members from newer senders so they survive a round trip.
		/// </summary>
		public ExtensionDataObject ExtensionData { get; set; }

		[DataMember] public string QueueName { get; set; }

		[DataMember] public string FileName { get; set; }

		[DataMember] public string FileInfo { get; set; }

		[DataMember] public string Checksum { get; set; }
	}

	/// <summary>
	/// Data Contract for VPM Info, which includes Queue List, ID, machine ID and Display Name
	/// </summary>
	[DataContract(Name = "VPMInfo", Namespace = "http://www.brarenix.com/VPM/VPMInfo/2015/02")]
	public class VPMInfo : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Local instances get the case-insensitive comparer from the constructor.
		/// </summary>
		[DataMember] public HashSet<RemoteQueueInfo> QueueList { get; set; }
		[DataMember] public string DisplayName { get; set; }
		[DataMember] public Guid ID { get; set; }
		[DataMember] public Guid MachineID { get; set; }
		[DataMember] public Boolean IsProductionSpooler { get; set; }

		public VPMInfo()
		{
			QueueList = new HashSet<RemoteQueueInfo>(new RemoteQueueInfo.Comparer());
		}
	}

	/// <summary>
	/// Data Contract for Remote Queue Info, including Queue Name, Possibility to cut, possibility to print, Printer Name for ICC, Cutter Name
	/// </summary>
	[DataContract(Name = "RemoteQueueInfo", Namespace = "http://www.brarenix.com/VPM/RemoteQueueInfo/2015/02")]
	public class RemoteQueueInfo : IExtensibleDataObject
	{
		public ExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Explicit names fix the wire format, so renaming a property does not change it.
		/// </summary>
		[DataMember(Name = "Name")] public string Name { get; set; }

		[DataMember(Name = "CanCut")] public bool CanCut { get; set; }

		[DataMember(Name = "CanPrint")] public bool CanPrint { get; set; }

		[DataMember(Name = "IccName")] public string IccName { get; set; }

		[DataMember(Name = "CanRip")] public bool CanRip { get; set; }

		[DataMember(Name = "CanSpool")] public bool CanSpool { get; set; }

		[DataMember(Name = "IsLayerDevice")] public bool IsLayerDevice { get; set; }

		[DataMember(Name = "PrinterLongName")] public string PrinterLongName { get; set; }
		
		[DataMember(Name = "CutterName")] public string CutterName { get; set; }
		
		[DataMember(Name = "DisplayName")] public string DisplayName { get; set; }

		/// <summary>
		/// Queue infos are equal when names match under invariant culture ignoring case. Two null
		/// names are equal, but GetHashCode throws on a null name.
		/// </summary>
		public class Comparer : IEqualityComparer<RemoteQueueInfo>
		{

			public bool Equals(RemoteQueueInfo one, RemoteQueueInfo two)
			{
				return StringComparer.InvariantCultureIgnoreCase.Equals(one.Name, two.Name);
			}

			public int GetHashCode(RemoteQueueInfo item)
			{
				return StringComparer.InvariantCultureIgnoreCase.GetHashCode(item.Name);
			}
		}
	}

	/// <summary>
	/// Storing Queue Information, Query Queue Delegate, native queue pointer and AutoLoadLocation, the drop folder that receives uploaded files.
	/// </summary>
	public class QueueInfo
	{
		/// <summary>
		/// Native callback with cdecl convention and strings marshalled as UTF-16. The reply is
		/// written into result, up to the given capacity.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
		public delegate int QueueQueryDelegate(string query, System.Text.StringBuilder result, int capcity, IntPtr nativeQueue);
		/// <summary>
		/// Null when the queue has no query callback, and InterrogatePageSize then returns 0.
		/// </summary>
		public QueueQueryDelegate QueryQueue;

		public RemoteQueueInfo RemoteInfo { get; set; }
		public String AutoLoadLocation { get; set; }

		/// <summary>
		/// Same rule keyed on RemoteInfo.Name. A null RemoteInfo throws.
		/// </summary>
		public class Comparer : IEqualityComparer<QueueInfo>
		{

			public bool Equals(QueueInfo one, QueueInfo two)
			{
				return StringComparer.InvariantCultureIgnoreCase.Equals(one.RemoteInfo.Name, two.RemoteInfo.Name);
			}

			public int GetHashCode(QueueInfo item)
			{
				return StringComparer.InvariantCultureIgnoreCase.GetHashCode(item.RemoteInfo.Name);
			}
		}

		/// <summary>
		/// Passed unchanged to QueryQueue.
		/// </summary>
		public IntPtr NativeQueue = IntPtr.Zero;
	}
}
