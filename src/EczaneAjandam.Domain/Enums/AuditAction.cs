/*
 * Kinds of action an audit log records, from creation and edits to backups and restores.
 */
namespace EczaneAjandam.Domain.Enums;

public enum AuditAction
{
    Olusturuldu = 0,
    Duzenlendi = 1,
    TarihDegistirildi = 2,
    TutarDegistirildi = 3,
    HatirlatmaYapildi = 4,
    OdemeTamamlandi = 5,
    Silindi = 6,
    GeriYuklendi = 7,
    YedekAlindi = 8,
    YedekGeriYuklendi = 9
}
