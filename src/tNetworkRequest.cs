/*
 * Declares a request type taking a URL, a body and headers, plus fSend.
 */
using System.Collections;

public class tNetworkRequest
{
    #region Public 

    public tNetworkRequest(string url, string body, ICollection headerArgs)
    {
    }

    public void fSend()
    {
    }
    #endregion
}
