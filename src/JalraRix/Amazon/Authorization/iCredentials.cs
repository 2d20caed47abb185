/*
 * Credentials give an access key id and sign an sStringToSign.
 */
using JalraRix.Amazon.Implementation;

namespace JalraRix.Amazon.Authorization
{
    public interface iCredentials
    {
        string AccessKeyID { get; }
        string fSign(sStringToSign sts);
    }
}
