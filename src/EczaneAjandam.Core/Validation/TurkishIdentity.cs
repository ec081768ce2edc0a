/*
 * Checks on a Turkish national identity (T.C. kimlik) number as the patient form takes it.
 */
namespace EczaneAjandam.Core.Validation;

public static class TurkishIdentity
{
    public static bool IsElevenDigits(string? value)
        => value is { Length: 11 } && value.All(char.IsAsciiDigit);
}
