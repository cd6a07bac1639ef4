/*
 * Holds one clan chat message: sender name and id, text and message id, and the date it was sent;
 * the four-argument constructor passes DateTime.MinValue.
 */
using System;

/// <summary>
/// One clan chat line. Live messages carry no sent date (DateTime.MinValue).
/// </summary>
public class ClanMessage
{
    public string sender;
    public string message;
    public string senderId;
    public string messageId;
    public DateTime sentOnDate;

    public ClanMessage(string _sender, string _message, string _senderId, string _messageId)
        : this(_sender, _message, _senderId, _messageId, DateTime.MinValue)
    {
    }

    public ClanMessage(string _sender, string _message, string _senderId, string _messageId, DateTime _sentOnDate)
    {
        this.sender = _sender;
        this.message = _message;
        this.senderId = _senderId;
        this.messageId = _messageId;
        this.sentOnDate = _sentOnDate;
    }
}
