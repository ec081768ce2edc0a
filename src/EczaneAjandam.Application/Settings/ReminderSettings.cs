/*
 * Defines reminder behaviour settings and a fixed default implementation that the container
 * registers as a singleton.
 */
using EczaneAjandam.Domain.Enums;
using EczaneAjandam.Core.Constants;

namespace EczaneAjandam.Application.Settings;

public partial interface IReminderSettings
{
    List<int> Milestones { get; }
    bool EnableFollowUp { get; }
    bool AutoCompleteFinalMilestone { get; }
    string DefaultCommunicationChannel { get; }
    bool UseBirthDayAsFixedReminderDay { get; }
}

public sealed partial class DefaultReminderSettings : IReminderSettings
{
    /// <summary>
    /// Four milestones stored as the enum's integer values; the list is mutable and the instance is
    /// a singleton, so changes reach every consumer.
    /// </summary>
    public List<int> Milestones { get; } =
    [
        (int)MilestoneType.Hatirlatma1,
        (int)MilestoneType.Hatirlatma2,
        (int)MilestoneType.Hatirlatma3,
        (int)MilestoneType.Hatirlatma4
    ];

    public bool EnableFollowUp => true;

    public bool AutoCompleteFinalMilestone => true;

    public string DefaultCommunicationChannel => CommunicationChannels.WhatsApp;

    public bool UseBirthDayAsFixedReminderDay => true;
}
