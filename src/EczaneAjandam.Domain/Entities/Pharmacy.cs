/*
 * The pharmacy profile: name, pharmacist, phone, address, a logo path and signature text.
 */
using EczaneAjandam.Domain.Common;

namespace EczaneAjandam.Domain.Entities;

public class Pharmacy : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public string? PharmacistName { get; set; }
    public string? Phone { get; set; }
    public string? Address { get; set; }
    public string? LogoPath { get; set; }
    public string? Signature { get; set; }
}
