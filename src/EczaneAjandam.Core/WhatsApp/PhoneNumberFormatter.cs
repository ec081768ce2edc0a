/*
 * Turns a Turkish phone number as typed ("0532 123 45 67", "+90 532 123 45 67", "5321234567") into
 * the international digits a wa.me link takes ("905321234567").
 */
namespace EczaneAjandam.Core.WhatsApp;

public static class PhoneNumberFormatter
{
    public static string ToWhatsAppDigits(string? phone)
    {
        var digits = new string((phone ?? "").Where(char.IsAsciiDigit).ToArray());
        if (digits.StartsWith("00")) digits = digits[2..];
        if (digits.Length == 11 && digits[0] == '0') return "90" + digits[1..];
        if (digits.Length == 10) return "90" + digits;
        return digits;
    }
}
