/*
 * WCF contract that requires sessions, so a client's calls share one session. It offers version
 * lookup and part-wise file download, where StartGetFile's header feeds GetFilePart.
 */
using System.ServiceModel;

namespace WebUpdate
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IWebUpdate
    {
        [OperationContract]
        string GetGuid();

        [OperationContract]
        void SendId(string id);

        [OperationContract]
        int GetFileLastVersion(string name);

        [OperationContract]
        FilePartHeader StartGetFile(string name, int version);

        [OperationContract]
        FilePart GetFilePart(FilePartHeader h);
    }
}
