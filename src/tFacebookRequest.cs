/// <summary>
/// Immutable record of one received app request: its type, id, sender name, sender id and message,
/// all set once through the constructor. ToString lists the five values on separate labelled lines.
/// </summary>
public class tFacebookRequest
{
    public tFacebookRequest(eRequestType requestType, string requestId, string senderName, string senderId, string message)
    {
        RequestType = requestType;
        RequestId = requestId;
        SenderName = senderName;
        SenderId = senderId;
        Message = message;
    }

    /// <summary>
    /// Sentinel with the Unknown type and empty strings for every field.
    /// </summary>
    public static readonly tFacebookRequest Invalid = new tFacebookRequest(eRequestType.Unknown, string.Empty, string.Empty, string.Empty, string.Empty);

    public eRequestType RequestType{private set; get;}
    public string RequestId{private set; get;}
    public string SenderName{private set; get;}
    public string SenderId{ private set; get;}
    public string Message {private set; get;}    

    public override string ToString()
    {
        var result = string.Format("RequestType: {0}\nRequestId: {1}\nSenderName: {2}\nSenderId: {3}\nMessage: {4}", 
                                    RequestType, RequestId, SenderName, SenderId, Message);
        return result;
    }
}
