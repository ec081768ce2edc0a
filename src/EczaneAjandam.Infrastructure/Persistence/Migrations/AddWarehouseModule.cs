/*
 * Builds the warehouse ledger schema in SQLite as a four-level chain. Warehouses own
 * WarehouseStatements, statements own WarehouseStatementItems, and items own WarehousePayments,
 * each child tied to its parent by a cascading foreign key. Up creates the tables parent first,
 * because each foreign key must name a table that already exists, and then adds one index per
 * foreign key column. The Down half of this partial class, declared with the Migration attribute,
 * drops the same four tables in the opposite order, so no table is dropped while another still
 * points at it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace EczaneAjandam.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AddWarehouseModule : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This is the top of the chain. Like the other three tables here, it carries the
            // shared audit and soft-delete columns. IsDeleted only flags a row, so the cascades
            // below act only when a row is physically deleted, not when it is flagged.
            migrationBuilder.CreateTable(
                name: "Warehouses",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Branch = table.Column<string>(type: "TEXT", nullable: true),
                    ContactPerson = table.Column<string>(type: "TEXT", nullable: true),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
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
                    // Guid keys are stored as TEXT, and every foreign key column pointing here
                    // uses the same TEXT type so the stored values compare equal.
                    table.PrimaryKey("PK_Warehouses", x => x.Id);
                });

            // Each row is one warehouse period, identified by the Year and Month integers. No
            // unique index covers WarehouseId, Year and Month, so the schema itself allows two
            // statements for the same warehouse and month. The money columns are REAL (double
            // precision). Status is a plain INTEGER whose meaning comes from the numbering of the
            // type mapped to it, so renumbering that type would change how stored rows read.
            migrationBuilder.CreateTable(
                name: "WarehouseStatements",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    WarehouseId = table.Column<Guid>(type: "TEXT", nullable: false),
                    Year = table.Column<int>(type: "INTEGER", nullable: false),
                    Month = table.Column<int>(type: "INTEGER", nullable: false),
                    TotalPurchase = table.Column<double>(type: "REAL", nullable: false),
                    ReturnAmount = table.Column<double>(type: "REAL", nullable: false),
                    Discount = table.Column<double>(type: "REAL", nullable: false),
                    Offset = table.Column<double>(type: "REAL", nullable: false),
                    NetPayable = table.Column<double>(type: "REAL", nullable: false),
                    StatementDate = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    Status = table.Column<int>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    PaidAmount = table.Column<double>(type: "REAL", nullable: false),
                    RemainingAmount = table.Column<double>(type: "REAL", nullable: false),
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
                    table.PrimaryKey("PK_WarehouseStatements", x => x.Id);
                    // Cascade: deleting a warehouse deletes its statements, and through the next
                    // two keys their items and payments. For example, a warehouse with 2
                    // statements, each holding 3 items with 1 payment apiece, takes 2 + 6 + 6 = 14
                    // dependent rows with it in one delete.
                    table.ForeignKey(
                        name: "FK_WarehouseStatements_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // These are the line items of a statement. TermType, VadeStartBasis and Status are
            // INTEGER codes. CustomTermDays is nullable, so a row need not carry a day count. The
            // six DateOnly columns, stored as TEXT, may each be empty independently, and the
            // schema enforces no relation among them.
            migrationBuilder.CreateTable(
                name: "WarehouseStatementItems",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    StatementId = table.Column<Guid>(type: "TEXT", nullable: false),
                    InvoiceNo = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Quantity = table.Column<int>(type: "INTEGER", nullable: false),
                    ItemAmount = table.Column<double>(type: "REAL", nullable: false),
                    TermType = table.Column<int>(type: "INTEGER", nullable: false),
                    CustomTermDays = table.Column<int>(type: "INTEGER", nullable: true),
                    VadeStartBasis = table.Column<int>(type: "INTEGER", nullable: false),
                    ManualBaseDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    BaseDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    CalculatedDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    UserDefinedDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    FinalDueDate = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    FinalDueDateEnd = table.Column<DateOnly>(type: "TEXT", nullable: true),
                    PaidAmount = table.Column<double>(type: "REAL", nullable: false),
                    RemainingAmount = table.Column<double>(type: "REAL", nullable: false),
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
                    table.PrimaryKey("PK_WarehouseStatementItems", x => x.Id);
                    // Items cascade from their statement, so removing a statement removes its
                    // items and, through the key on WarehousePayments, every payment recorded
                    // against them.
                    table.ForeignKey(
                        name: "FK_WarehouseStatementItems_WarehouseStatements_StatementId",
                        column: x => x.StatementId,
                        principalTable: "WarehouseStatements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Payments attach to a single item, not to a statement. The PaidAmount and
            // RemainingAmount columns on items and statements are separate stored values, and
            // nothing in this schema keeps them equal to a sum of the Amount values here.
            migrationBuilder.CreateTable(
                name: "WarehousePayments",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    ItemId = table.Column<Guid>(type: "TEXT", nullable: false),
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
                    table.PrimaryKey("PK_WarehousePayments", x => x.Id);
                    // This is the third link of the cascade chain: deleting an item deletes its
                    // payments.
                    table.ForeignKey(
                        name: "FK_WarehousePayments_WarehouseStatementItems_ItemId",
                        column: x => x.ItemId,
                        principalTable: "WarehouseStatementItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite does not index foreign key columns by itself. Each of these three indexes
            // lets lookups of children by parent, and the child scans that a cascading delete
            // performs, use an index instead of reading the whole table. None is unique, so a
            // parent may have any number of children.
            migrationBuilder.CreateIndex(
                name: "IX_WarehousePayments_ItemId",
                table: "WarehousePayments",
                column: "ItemId");

            migrationBuilder.CreateIndex(
                name: "IX_WarehouseStatementItems_StatementId",
                table: "WarehouseStatementItems",
                column: "StatementId");

            migrationBuilder.CreateIndex(
                name: "IX_WarehouseStatements_WarehouseId",
                table: "WarehouseStatements",
                column: "WarehouseId");
        }
    }
}
