/*
 * The first schema: users, settings, the pharmacy, message templates, the medicine catalogue, SGK
 * invoices and the agenda. Patients and warehouses follow in their own migrations.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace EczaneAjandam.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20250601000000_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Tables that others reference come first: AgendaCategories before GeneralAgendaItems,
            // and SgkInvoiceGroups before SgkInvoices before SgkPayments, because each foreign key
            // must name an existing table. The columns from IsActive to DeletedBy recur on every
            // table except MedicineCatalogItems. They hold audit times and user names, plus an
            // IsDeleted flag with its time and user, so a row can be marked deleted while staying
            // in the table. Booleans are stored as INTEGER 0 or 1, and DateTime values as TEXT.
            migrationBuilder.CreateTable(
                name: "AgendaCategories",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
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
                    // SortOrder is a plain integer with no uniqueness rule, so two categories may
                    // share a position.
                    table.PrimaryKey("PK_AgendaCategories", x => x.Id);
                });

            // Settings are Key and Value pairs, with Value nullable and Category an optional
            // grouping string. No unique index covers Key, so the database itself does not stop
            // two rows from sharing one. Any one-row-per-key rule has to be kept by the code that
            // writes here.
            migrationBuilder.CreateTable(
                name: "ApplicationSettings",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    Category = table.Column<string>(type: "TEXT", nullable: true),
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
                    table.PrimaryKey("PK_ApplicationSettings", x => x.Id);
                });

            // Users carry their permissions as separate boolean columns, one per area (patients,
            // SGK, warehouse, reports) plus IsAdmin, each stored as INTEGER 0 or 1. PasswordHash
            // and PasswordSalt are both nullable, so a user row can exist with no password data at
            // all. Role and DisplayName are required strings.
            migrationBuilder.CreateTable(
                name: "ApplicationUsers",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DisplayName = table.Column<string>(type: "TEXT", nullable: false),
                    Role = table.Column<string>(type: "TEXT", nullable: false),
                    PasswordHash = table.Column<string>(type: "TEXT", nullable: true),
                    PasswordSalt = table.Column<string>(type: "TEXT", nullable: true),
                    IsAdmin = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanPatients = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanSgk = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanWarehouse = table.Column<bool>(type: "INTEGER", nullable: false),
                    CanReports = table.Column<bool>(type: "INTEGER", nullable: false),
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
                    table.PrimaryKey("PK_ApplicationUsers", x => x.Id);
                });

            // This is the only table keyed by an integer instead of a Guid, and the only one
            // without the audit and soft-delete columns, so its rows are removed outright rather
            // than flagged. The Autoincrement annotation makes SQLite declare the key with
            // AUTOINCREMENT. That hands out ever-increasing ids and never reuses one freed by a
            // deleted row.
            migrationBuilder.CreateTable(
                name: "MedicineCatalogItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Barcode = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    NormalizedName = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The INTEGER primary key serves as SQLite's own row id for this table.
                    table.PrimaryKey("PK_MedicineCatalogItems", x => x.Id);
                });

            // Templates are looked up by Key. Body is required, so a template cannot be stored
            // without text. As with settings, Key has no unique index.
            migrationBuilder.CreateTable(
                name: "MessageTemplates",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Key = table.Column<string>(type: "TEXT", nullable: false),
                    Body = table.Column<string>(type: "TEXT", nullable: false),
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
                    table.PrimaryKey("PK_MessageTemplates", x => x.Id);
                });

            // This is the pharmacy profile. Only Name is required; the contact fields, LogoPath
            // and Signature are optional strings. Nothing in the schema limits the table to a
            // single row.
            migrationBuilder.CreateTable(
                name: "Pharmacies",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    PharmacistName = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    LogoPath = table.Column<string>(type: "TEXT", nullable: true),
                    Signature = table.Column<string>(type: "TEXT", nullable: true),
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
                    table.PrimaryKey("PK_Pharmacies", x => x.Id);
                });

            // DefaultTermMonths is nullable here, so a group may have no term of its own.
            // SortOrder orders groups with no uniqueness rule.
            migrationBuilder.CreateTable(
                name: "SgkInvoiceGroups",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    DefaultTermMonths = table.Column<int>(type: "INTEGER", nullable: true),
                    SortOrder = table.Column<int>(type: "INTEGER", nullable: false),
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
                    table.PrimaryKey("PK_SgkInvoiceGroups", x => x.Id);
                });

            // PatientId is required but is a bare column with no foreign key in this migration.
            // The database therefore does not check that it refers to an existing row, and no
            // cascade removes log entries. Phone and MessageText are required; RecipientName,
            // MedicineNames and Result may be empty.
            migrationBuilder.CreateTable(
                name: "WhatsAppMessageLogs",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    PatientId = table.Column<Guid>(type: "TEXT", nullable: false),
                    RecipientName = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: false),
                    MessageText = table.Column<string>(type: "TEXT", nullable: false),
                    MedicineNames = table.Column<string>(type: "TEXT", nullable: true),
                    OpenedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Result = table.Column<string>(type: "TEXT", nullable: true),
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
                    table.PrimaryKey("PK_WhatsAppMessageLogs", x => x.Id);
                });

            // These are agenda entries. Date is required but Time is nullable, so an entry can be
            // date-only. Priority and Recurrence are INTEGER codes whose meaning comes from the
            // numbering of the type mapped to them. IsCompleted and ReminderEnabled are stored as
            // 0 or 1.
            migrationBuilder.CreateTable(
                name: "GeneralAgendaItems",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    Time = table.Column<TimeOnly>(type: "TEXT", nullable: true),
                    CategoryId = table.Column<Guid>(type: "TEXT", nullable: true),
                    Priority = table.Column<int>(type: "INTEGER", nullable: false),
                    ReminderEnabled = table.Column<bool>(type: "INTEGER", nullable: false),
                    Recurrence = table.Column<int>(type: "INTEGER", nullable: false),
                    IsCompleted = table.Column<bool>(type: "INTEGER", nullable: false),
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
                    table.PrimaryKey("PK_GeneralAgendaItems", x => x.Id);
                    // Unlike the other keys in this migration, this one gives no onDelete, so the
                    // builder's default of no action applies. Deleting a category does not delete
                    // or clear the items pointing at it. CategoryId is nullable, so an item can
                    // have no category at all.
                    table.ForeignKey(
                        name: "FK_GeneralAgendaItems_AgendaCategories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "AgendaCategories",
                        principalColumn: "Id");
                });

            // No unique index covers GroupId, Year and Month, so the schema allows several
            // invoices for one group and month. Amount, DeductionAmount and ExpectedNet are
            // separate REAL values, and the schema computes none of them from the others.
            // DefaultTermMonths is required here, unlike the nullable column on the group, so
            // every invoice row carries a term of its own. The four due-date columns, PaidDate and
            // KatilimPayiPaymentDate are nullable DateOnly values stored as TEXT.
            migrationBuilder.CreateTable(
                name: "SgkInvoices",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    GroupId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Year = table.Column<int>(type: "INTEGER", nullable: false),
                    Month = table.Column<int>(type: "INTEGER", nullable: false),
                    IssueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    InvoiceNo = table.Column<string>(type: "TEXT", nullable: true),
                    Amount = table.Column<double>(type: "REAL", nullable: false),
                    DeductionAmount = table.Column<double>(type: "REAL", nullable: false),
                    ExpectedNet = table.Column<double>(type: "REAL", nullable: false),
                    DefaultTermMonths = table.Column<int>(type: "INTEGER", nullable: false),
                    CalculatedDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    UserDefinedDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    FinalDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    FinalDueDateEnd = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    PaidDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    PaidAmount = table.Column<double>(type: "REAL", nullable: false),
                    RemainingAmount = table.Column<double>(type: "REAL", nullable: false),
                    KatilimPayiAmount = table.Column<double>(type: "REAL", nullable: false),
                    KatilimPayiPaymentDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    KatilimPayiPaid = table.Column<bool>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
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
                    table.PrimaryKey("PK_SgkInvoices", x => x.Id);
                    // Cascade: deleting a group deletes its invoices and, through the payments key
                    // below, every payment on them. For example, a group with 12 invoices of 2
                    // payments each takes 12 + 24 = 36 rows with it.
                    table.ForeignKey(
                        name: "FK_SgkInvoices_SgkInvoiceGroups_GroupId",
                        column: x => x.GroupId,
                        principalTable: "SgkInvoiceGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Payments hang off a single invoice. The invoice's PaidAmount and RemainingAmount are
            // stored separately, and the schema does not keep them equal to any sum of these
            // Amount values.
            migrationBuilder.CreateTable(
                name: "SgkPayments",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    InvoiceId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Amount = table.Column<double>(type: "REAL", nullable: false),
                    PaymentDate = table.Column<DateOnly>(type: "TEXT", nullable: false),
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
                    table.PrimaryKey("PK_SgkPayments", x => x.Id);
                    // Deleting an invoice removes its payments. The cascade acts only on real
                    // deletes, not when IsDeleted is set.
                    table.ForeignKey(
                        name: "FK_SgkPayments_SgkInvoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "SgkInvoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite does not create indexes on foreign key columns by itself. These indexes let
            // child rows be found by parent, and let cascade deletes check children, without a
            // full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_GeneralAgendaItems_CategoryId",
                table: "GeneralAgendaItems",
                column: "CategoryId");

            // This index is not unique, so it serves lookups by barcode while allowing duplicate
            // and null barcodes.
            migrationBuilder.CreateIndex(
                name: "IX_MedicineCatalogItems_Barcode",
                table: "MedicineCatalogItems",
                column: "Barcode");

            // This non-unique index covers the required NormalizedName column, kept beside Name,
            // so lookups on that column use the index instead of scanning the catalogue.
            migrationBuilder.CreateIndex(
                name: "IX_MedicineCatalogItems_NormalizedName",
                table: "MedicineCatalogItems",
                column: "NormalizedName");

            // This index and the next one serve the two cascading keys of the SGK tables, so a
            // group's invoices and an invoice's payments are found by index.
            migrationBuilder.CreateIndex(
                name: "IX_SgkInvoices_GroupId",
                table: "SgkInvoices",
                column: "GroupId");

            migrationBuilder.CreateIndex(
                name: "IX_SgkPayments_InvoiceId",
                table: "SgkPayments",
                column: "InvoiceId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Children are dropped before the tables they reference: GeneralAgendaItems before
            // AgendaCategories, and SgkPayments, then SgkInvoices, then SgkInvoiceGroups. The
            // tables in between have no foreign keys among them, so their order does not matter.
            migrationBuilder.DropTable(
                name: "GeneralAgendaItems");

            migrationBuilder.DropTable(
                name: "SgkPayments");

            migrationBuilder.DropTable(
                name: "WhatsAppMessageLogs");

            migrationBuilder.DropTable(
                name: "ApplicationSettings");

            migrationBuilder.DropTable(
                name: "ApplicationUsers");

            migrationBuilder.DropTable(
                name: "MedicineCatalogItems");

            migrationBuilder.DropTable(
                name: "MessageTemplates");

            migrationBuilder.DropTable(
                name: "Pharmacies");

            // AgendaCategories can go now that GeneralAgendaItems, which referenced it, is gone.
            migrationBuilder.DropTable(
                name: "AgendaCategories");

            // SgkInvoices goes after SgkPayments, which referenced it, and before
            // SgkInvoiceGroups, which it references.
            migrationBuilder.DropTable(
                name: "SgkInvoices");

            migrationBuilder.DropTable(
                name: "SgkInvoiceGroups");
        }
    }
}
