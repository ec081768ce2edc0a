/*
 * Core text helpers: Turkish search, money parsing, WhatsApp phone digits and template filling.
 */
using System.Globalization;
using EczaneAjandam.Core.Text;
using EczaneAjandam.Core.WhatsApp;

namespace EczaneAjandam.Tests.Rules;

/// <summary>
/// The theories pin the text helpers through input and expected pairs; each case runs on its own
/// and they share no state.
/// </summary>
public class CoreTextRulesTests
{
    /// <summary>
    /// Matching ignores case under Turkish rules, so "İ" matches "i" and "I" matches "ı". Dotless ı
    /// and dotted i stay different letters, and ş is not folded to s, so "Işık" does not contain
    /// "isik". A null text never matches, while a blank term matches anything.
    /// </summary>
    [Theory]
    [InlineData("İsmail Yılmaz", "ismail", true)]
    [InlineData("ışık", "IŞIK", true)]
    [InlineData("İsmail", " İSMAİL ", true)] // term trimmed
    [InlineData("Işık", "isik", false)]      // ı/i and ş/s stay distinct
    [InlineData("Ahmet", "Mehmet", false)]
    [InlineData("Ahmet", " ", true)]         // blank term matches all
    [InlineData(null, "a", false)]
    public void ContainsSearch_TurkishCasing(string? text, string? term, bool expected)
        => Assert.Equal(expected, text.ContainsSearch(term));

    /// <summary>
    /// Expected values are written in invariant form and parsed with InvariantCulture, so the
    /// assertion does not depend on the machine's culture. A comma is the decimal mark, and the ₺
    /// sign and "TL" are ignored. A single dot followed by exactly three digits is read as
    /// thousands ("1.234" → 1234); any other single dot is a decimal mark ("12.5"). Null or
    /// non-numeric text gives 0 instead of throwing.
    /// </summary>
    [Theory]
    [InlineData("1.234,50", "1234.50")]
    [InlineData("₺ 1.234,50 TL", "1234.50")]
    [InlineData("12,5", "12.5")]
    [InlineData("12.5", "12.5")]     // lone dot as decimal mark
    [InlineData("1.234", "1234")]    // lone dot with three digits is thousands
    [InlineData("1.234.567", "1234567")]
    [InlineData(null, "0")]
    [InlineData("abc", "0")]
    public void MoneyText_Parse(string? text, string expected)
        => Assert.Equal(decimal.Parse(expected, CultureInfo.InvariantCulture), MoneyText.Parse(text));

    /// <summary>
    /// Each accepted form (leading 0, +90, 0090 or a bare ten-digit number) ends as the same
    /// 90-prefixed twelve digits; for example, "0532 123 45 67" and "532 123 45 67" both give
    /// 905321234567. Null gives an empty string.
    /// </summary>
    [Theory]
    [InlineData("0532 123 45 67", "905321234567")]
    [InlineData("+90 532 123 45 67", "905321234567")]
    [InlineData("0090 532 123 45 67", "905321234567")]
    [InlineData("532 123 45 67", "905321234567")]
    [InlineData(null, "")]
    public void PhoneNumberFormatter_ToWhatsAppDigits(string? phone, string expected)
        => Assert.Equal(expected, PhoneNumberFormatter.ToWhatsAppDigits(phone));

    /// <summary>
    /// {Key} tokens are filled from the dictionary. A token with no entry, such as {Tarih}, is left
    /// verbatim, and a null body renders as an empty string.
    /// </summary>
    [Theory]
    [InlineData("Sayın {HastaAdi}, {IlacAdi} hazır.", "Sayın Ayşe Yılmaz, Aspirin hazır.")]
    [InlineData("Sayın {HastaAdi}, {Tarih} gelin.", "Sayın Ayşe Yılmaz, {Tarih} gelin.")] // unknown left
    [InlineData(null, "")]
    public void MessageTemplateRenderer_Render(string? body, string expected)
        => Assert.Equal(expected, MessageTemplateRenderer.Render(body,
            new Dictionary<string, string> { ["HastaAdi"] = "Ayşe Yılmaz", ["IlacAdi"] = "Aspirin" }));
}
