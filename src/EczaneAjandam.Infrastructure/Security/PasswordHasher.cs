/*
 * Salted PBKDF2 (SHA-256) hashes for passwords and recovery codes; hash and salt are kept as
 * Base64 strings, and Verify compares in constant time.
 */
using System.Security.Cryptography;
using System.Text;

namespace EczaneAjandam.Infrastructure.Security;

public static class PasswordHasher
{
    private const int SaltSize = 16;
    private const int HashSize = 32;
    private const int Iterations = 100_000;

    public static (string Hash, string Salt) Hash(string text)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        return (Convert.ToBase64String(Derive(text, salt)), Convert.ToBase64String(salt));
    }

    public static bool Verify(string text, string hash, string salt)
    {
        try
        {
            return CryptographicOperations.FixedTimeEquals(Derive(text, Convert.FromBase64String(salt)), Convert.FromBase64String(hash));
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private static byte[] Derive(string text, byte[] salt)
        => Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(text), salt, Iterations, HashAlgorithmName.SHA256, HashSize);
}
