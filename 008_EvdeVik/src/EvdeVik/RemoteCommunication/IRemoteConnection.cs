namespace EvdeVik.RemoteCommunication;

using System.ServiceModel;

/// <summary>
/// Defines the service contract for remote communication
/// </summary>
[ServiceContract(Name = "VPMRemoteConnection", Namespace = "http://www.brarenix.com/VPM/IRemoteConnection/2015/02")]
public interface IRemoteConnection
    {
    /// <summary>
    /// The operation contract for uploading a file.
    /// </summary>
    /// <param name="fileUpload">The file upload object that contains the fileName, fileLength and Stream.
    /// <para> Important: Always place the member of type stream last</para>
    /// </param>
    [OperationContract]    
    void UploadFile(FileUpload fileUpload);
    /// <summary>
    /// The operation contract for retrieving VPM application info, which is encapsulated in an special object
    /// </summary>
    /// <returns>
    ///  A VPMInfo object that encapsulates the VPM application info
    /// </returns>
    [OperationContract]
    VPMInfo GetVPMInfo();

    /// <summary>
    /// Supports Interrogating Page Size
    /// </summary>
    /// <param name="queueDisplayName">Queue Alias Name</param>
    /// <param name="width">Output the width of the rip page, in micrometer</param>
    /// <param name="height">Output the height of the rip page, in micrometer</param>
    /// <param name="xSteps">Ouput the x-axis step of the rip page, in micrometer</param>
    /// <param name="ySteps">Ouput the y-axis step of the rip page, in micrometer</param>
    /// <returns>
    /// 0 : success
    /// 1 : unknown queue name
    /// 2 : rip is busy
    /// 3 : time out
    /// 4 : other failures
    /// </returns>
    [OperationContract]
    int InterrogatePageSize(string queueDisplayName, out double width, out double height, out double xSteps, out double ySteps);
    }
