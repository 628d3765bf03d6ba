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
    public string toFacebookId;
    public string message;
    /// <summary>
    /// What the message carries, e.g. "heart".
    /// </summary>
    public string type;
    /// <summary>
    /// The kind of message, e.g. "gift".
    /// </summary>
    public string category;
    /// <summary>
    /// When it was sent, in milliseconds since 1970 (UTC).
    /// </summary>
    public long createdAt;
}
