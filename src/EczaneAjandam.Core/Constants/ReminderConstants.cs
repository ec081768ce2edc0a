/*
 * The reminder milestones and the communication channel names that the reminder settings name.
 */
namespace EczaneAjandam.Core.Constants;

public enum MilestoneType
{
    Hatirlatma1 = 1,
    Hatirlatma2 = 2,
    Hatirlatma3 = 3,
    Hatirlatma4 = 4
}

public static class CommunicationChannels
{
    public const string WhatsApp = "WhatsApp";
}
