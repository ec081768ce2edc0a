/*
 * Single-method contract that returns the database key as a string.
 */
namespace EczaneAjandam.Infrastructure.Security;

/// <summary>
/// Veritabanı anahtarı sağlayıcı (Task 2.2). Anahtar yoksa ilk kez üretilir.
/// </summary>
public interface IDbKeyProvider
{
    string GetOrCreateKey();
}
