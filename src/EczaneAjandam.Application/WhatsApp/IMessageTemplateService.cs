/*
 * Declares message templates stored under string keys. TemplateKeys names the two keys, and
 * DefaultTemplates holds matching default bodies. The bodies carry brace placeholders {AliciAdi},
 * {IlacListesi} and {EczaneAdi}, and Yakin adds {HastaAdiSoyadi}.
 */
namespace EczaneAjandam.Application.WhatsApp;

/// <summary>Ayarlardan düzenlenen Hasta / Yakın mesaj şablonları.</summary>
public interface IMessageTemplateService
{
    Task EnsureSeededAsync(CancellationToken ct = default);
    /// <summary>
    /// The key is a plain string; TemplateKeys holds the two values defined here.
    /// </summary>
    Task<string> GetBodyAsync(string key, CancellationToken ct = default);
    Task UpdateAsync(string key, string body, CancellationToken ct = default);
}

public static class TemplateKeys
{
    /// <summary>
    /// Key strings match the DefaultTemplates field names, Hasta and Yakin.
    /// </summary>
    public const string Hasta = "Hasta";
    public const string Yakin = "Yakin";
}

public static class DefaultTemplates
{
    /// <summary>
    /// Raw string literal: the closing quotes' indentation is stripped from every line, and the
    /// blank lines stay in the body.
    /// </summary>
    public const string Hasta = """
        Sayın {AliciAdi},

        Takip ettiğimiz aşağıdaki ilaçlarınızın yazdırılma zamanı gelmiştir:

        {IlacListesi}

        İlaçlarınızı yazdırabilirsiniz.

        Sağlıklı günler dileriz.
        {EczaneAdi}
        """;

    /// <summary>
    /// Unlike Hasta, this one adds the {HastaAdiSoyadi} placeholder.
    /// </summary>
    public const string Yakin = """
        Sayın {AliciAdi},

        Yakınınız {HastaAdiSoyadi} adına takip ettiğimiz aşağıdaki ilaçların yazdırılma zamanı gelmiştir:

        {IlacListesi}

        İlaçlarını yazdırabilirsiniz.

        Sağlıklı günler dileriz.
        {EczaneAdi}
        """;
}
