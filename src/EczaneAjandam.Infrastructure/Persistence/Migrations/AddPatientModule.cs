/*
 * Rolls the schema back by dropping four tables in a fixed order, with Patients dropped last,
 * after the contact, medicine record and relative tables.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace EczaneAjandam.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AddPatientModule : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Patients is created first because the three tables after it have foreign keys to its
            // Id. Guids and DateOnly values are stored as TEXT, while bools and ints are stored as
            // INTEGER. Every table here has the same audit and soft-delete columns, and
            // AppDbContext's query filter reads IsDeleted from them. CreatedAt and IsDeleted are
            // NOT NULL, while the Updated and Deleted columns are nullable.
            migrationBuilder.CreateTable(
                name: "Patients",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstName = table.Column<string>(type: "TEXT", nullable: false),
                    LastName = table.Column<string>(type: "TEXT", nullable: false),
                    NationalId = table.Column<string>(type: "TEXT", nullable: true),
                    BirthDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    Gender = table.Column<int>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedBy = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key. NationalId is nullable and has no unique constraint, so
                    // at the schema level many patients can have no number or share the same one.
                    table.PrimaryKey("PK_Patients", x => x.Id);
                });

            // A patient can have any number of phone rows. IsPrimary and UsesWhatsApp are plain
            // flags, and nothing in the schema limits a patient to a single primary contact.
            // PhoneNumber is NOT NULL here.
            migrationBuilder.CreateTable(
                name: "PatientContacts",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    PatientId = table.Column<Guid>(type: "TEXT", nullable: false),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: false),
                    Label = table.Column<string>(type: "TEXT", nullable: true),
                    IsPrimary = table.Column<bool>(type: "INTEGER", nullable: false),
                    UsesWhatsApp = table.Column<bool>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedBy = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PatientContacts", x => x.Id);
                    // The cascade only runs on an SQL DELETE of a patient row. A soft delete sets
                    // IsDeleted with an UPDATE, so it leaves the contact rows as they are.
                    table.ForeignKey(
                        name: "FK_PatientContacts_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table holds one row per dispensed medicine together with its reminder state.
            // NormalEndDate, CalculatedDueDate, UserDefinedDueDate and FinalDueDate are all
            // nullable, which matches the DateOnly? values that DateCalculationService takes and
            // returns. EarlyDaysOverride is null when ResolveEarlyDays should fall back to the
            // reported or non-reported default. ReminderStatus is stored as the enum's integer
            // value, so renumbering its members would change the meaning of rows already saved.
            migrationBuilder.CreateTable(
                name: "PatientMedicineRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    PatientId = table.Column<Guid>(type: "TEXT", nullable: false),
                    GivenDate = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    MedicineName = table.Column<string>(type: "TEXT", nullable: false),
                    Barcode = table.Column<string>(type: "TEXT", nullable: true),
                    DosageText = table.Column<string>(type: "TEXT", nullable: false),
                    Quantity = table.Column<int>(type: "INTEGER", nullable: false),
                    UsageDescription = table.Column<string>(type: "TEXT", nullable: true),
                    MedicineGroup = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    NormalEndDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    IsReported = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReportEndDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    EarlyDaysOverride = table.Column<int>(type: "INTEGER", nullable: true),
                    CalculatedDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    UserDefinedDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    FinalDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    ReminderStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    RemindedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PrintedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RemindedPersonName = table.Column<string>(type: "TEXT", nullable: true),
                    UsedPhone = table.Column<string>(type: "TEXT", nullable: true),
                    Result = table.Column<string>(type: "TEXT", nullable: true),
                    ReminderEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    PeriodNo = table.Column<int>(type: "INTEGER", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedBy = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key. Nothing here makes the combination of patient, medicine
                    // and PeriodNo unique.
                    table.PrimaryKey("PK_PatientMedicineRecords", x => x.Id);
                    // A hard delete of a patient also deletes every medicine record and its
                    // reminder history through this cascade.
                    table.ForeignKey(
                        name: "FK_PatientMedicineRecords_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // RelativeType is stored as the enum's integer value. Unlike PatientContacts,
            // PhoneNumber is nullable here, so a relative can be saved without a phone.
            migrationBuilder.CreateTable(
                name: "PatientRelatives",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    PatientId = table.Column<Guid>(type: "TEXT", nullable: false),
                    FirstName = table.Column<string>(type: "TEXT", nullable: false),
                    LastName = table.Column<string>(type: "TEXT", nullable: false),
                    RelativeType = table.Column<int>(type: "INTEGER", nullable: false),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    UsesWhatsApp = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsPrimaryContact = table.Column<bool>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CreatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    UpdatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedAt = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedBy = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key. IsPrimaryContact, like IsPrimary in PatientContacts, is
                    // not limited to one row per patient.
                    table.PrimaryKey("PK_PatientRelatives", x => x.Id);
                    // This cascade works the same way as the other two: a hard-deleted patient
                    // takes its relatives with it.
                    table.ForeignKey(
                        name: "FK_PatientRelatives_Patients_PatientId",
                        column: x => x.PatientId,
                        principalTable: "Patients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite does not create indexes on foreign key columns by itself. This non-unique
            // index serves lookups of one patient's contacts and the cascade from Patients, which
            // would otherwise scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_PatientContacts_PatientId",
                table: "PatientContacts",
                column: "PatientId");

            // This index serves the same purpose for medicine records. It is on PatientId only, so
            // a filter on a due date still reads every record of that patient.
            migrationBuilder.CreateIndex(
                name: "IX_PatientMedicineRecords_PatientId",
                table: "PatientMedicineRecords",
                column: "PatientId");

            // This index serves the same purpose for relatives and is likewise non-unique.
            migrationBuilder.CreateIndex(
                name: "IX_PatientRelatives_PatientId",
                table: "PatientRelatives",
                column: "PatientId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes every table that Up created, together with all their rows. The three
            // child tables do not refer to each other, so their order among themselves does not
            // matter.
            migrationBuilder.DropTable(
                name: "PatientContacts");

            // Dropping this table also loses every saved reminder status and due date.
            migrationBuilder.DropTable(
                name: "PatientMedicineRecords");

            // This is the last of the child tables to be dropped.
            migrationBuilder.DropTable(
                name: "PatientRelatives");

            // Stays last so the three tables above are already gone before Patients is removed.
            migrationBuilder.DropTable(
                name: "Patients");
        }
    }
}
