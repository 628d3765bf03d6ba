using System;

/// <summary>
/// One message between players as the server returns it from player/message/fetch.
/// </summary>
[Serializable]
public class MessageInfo
{
    /// <summary>
    /// The server's id of the message, passed back to mark it read.
    /// </summary>
    public string messageId;
    public string fromFacebookId;
}
