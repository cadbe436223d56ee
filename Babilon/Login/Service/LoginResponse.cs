using System.Runtime.Serialization;

namespace Babilon.Login.Service
{
    /// <summary>
    /// Answer of ILoginService.Login. Nothing in the code reads its fields.
    /// </summary>
    [DataContract]
    public class LoginResponse
    {
    }
}
