/*
 * A key–value setting with an optional grouping category; the value itself may be null.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class ApplicationSetting : BaseEntity
{
    public string Key { get; set; } = string.Empty;
    public string? Value { get; set; }
    public string? Category { get; set; }
}
