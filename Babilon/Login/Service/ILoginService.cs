/*
 * WCF contract exposing one operation, Login, which takes a user name and password and returns a
 * LoginResponse.
 */
using System.ServiceModel;

namespace Babilon.Login.Service
{
    /// <summary>
    /// Bejelentkeztető szolgáltatás
    /// </summary>
    [ServiceContract]
    public interface ILoginService
    {
        [OperationContract]
        LoginResponse Login(string userName, string password);
    }
}
