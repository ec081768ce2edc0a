/*
 * Patient input validation: the eleven-digit national id, and a phone through contacts or
 * relatives, each required only when the settings ask for it.
 */
using EczaneAjandam.Application.Patients;
using EczaneAjandam.Application.Settings;

namespace EczaneAjandam.Tests.Rules;

/// <summary>
/// Each test builds a fresh validator, so the result depends only on the settings flags and on the
/// patient that Input builds.
/// </summary>
public class PatientInputValidatorTests
{
    private const string Phone = "0532 123 45 67";

    /// <summary>
    /// Builds a patient with a fixed name and gender. A null contact or relative phone gives an
    /// empty list instead of an entry with a null phone, so the tests can tell "no contact" apart
    /// from "a contact with a blank phone". The contact phone defaults to Phone, so the id tests
    /// also pass the phone rule.
    /// </summary>
    private static PatientInput Input(string? nationalId, string? contactPhone = Phone, string? relativePhone = null) => new(
        "Ayşe", "Yılmaz", nationalId, null, Gender.Kadin, null,
        contactPhone is null ? [] : [new PatientContactInput(null, contactPhone, null, true, true)],
        relativePhone is null ? [] : [new PatientRelativeInput(null, "Ali", null, RelativeType.Oglu, relativePhone, true, false)]);

    /// <summary>
    /// The default settings require the id, so null fails. The id must be exactly eleven digits, so
    /// a letter in the last place fails.
    /// </summary>
    [Theory]
    [InlineData("12345678901", true)]
    [InlineData("1234567890a", false)]
    [InlineData(null, false)] // required by the default settings
    public void NationalId_ElevenDigitsAndRequired(string? id, bool valid)
        => Assert.Equal(valid, new PatientInputValidator(new DefaultReminderSettings()).Validate(Input(id)).IsValid);

    /// <summary>
    /// When a phone is required, one non-blank phone on either a contact or a relative is enough. A
    /// phone made only of whitespace counts as missing, so a "   " contact with no relative fails.
    /// </summary>
    [Theory]
    [InlineData(Phone, null, true)]
    [InlineData(null, Phone, true)]
    [InlineData("   ", Phone, true)]
    [InlineData("   ", null, false)]
    [InlineData(null, "  ", false)]
    [InlineData(null, null, false)]
    public void Phone_RequiredThroughContactsOrRelatives(string? contact, string? relative, bool valid)
    {
        // The id here is a valid eleven digits, so IsValid reflects only the phone rule.
        var result = new PatientInputValidator(new DefaultReminderSettings()).Validate(Input("12345678901", contact, relative));
        Assert.Equal(valid, result.IsValid);
    }

    /// <summary>
    /// OptionalSettings turns both requirements off, and Input(id, null) leaves no contacts. A null
    /// id then passes, but an id that is given is still format-checked, so "123" fails.
    /// </summary>
    [Theory]
    [InlineData(null, true)]   // neither id nor phone required
    [InlineData("123", false)] // a filled-in id is still checked
    public void NothingRequired_OnlyFormatChecked(string? id, bool valid)
        => Assert.Equal(valid, new PatientInputValidator(new OptionalSettings()).Validate(Input(id, null)).IsValid);

    /// <summary>
    /// Stub settings whose two requirement flags are false; the other members return fixed values
    /// only to satisfy IReminderSettings.
    /// </summary>
    private sealed class OptionalSettings : IReminderSettings
    {
        public int ReportedDefaultDays => 15;
        public int NonReportedDefaultDays => 0;
        public bool NationalIdRequired => false;
        public bool PhoneRequired => false;
        public List<int> Milestones { get; } = [];
        public bool EnableFollowUp => true;
        public bool AutoCompleteFinalMilestone => true;
        public string DefaultCommunicationChannel => "";
        public bool UseBirthDayAsFixedReminderDay => true;
    }
}
