/*
 * Message body text stored under a lookup key.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class MessageTemplate : BaseEntity
{
    public string Key { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
}
