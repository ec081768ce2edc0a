namespace EczaneAjandam.Application.WhatsApp;

/// <summary>WhatsApp'ı verilen numara ve metinle açar.</summary>
public interface IWhatsAppLauncher
{
    /// <summary>Açılabildiyse <c>true</c>, aksi halde <c>false</c>.</summary>
    Task<bool> OpenAsync(string phone, string text);
}
