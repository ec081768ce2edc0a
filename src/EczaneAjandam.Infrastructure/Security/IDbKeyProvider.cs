/*
 * Single-method contract that returns the database key as a string.
 */
namespace EczaneAjandam.Infrastructure.Security;

/// <summary>
/// Veritabanı anahtarı sağlayıcı. Anahtar yoksa ilk kez üretilir.
/// </summary>
public interface IDbKeyProvider
{
    string GetOrCreateKey();
}
