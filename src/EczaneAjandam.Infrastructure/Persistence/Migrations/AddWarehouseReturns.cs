/*
 * Adds the returns of a warehouse statement, after the warehouse module.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace EczaneAjandam.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20250601000300_AddWarehouseReturns")]
    public partial class AddWarehouseReturns : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Returns belong to a statement. This migration therefore has to run after
            // AddWarehouseModule, whose migration id sorts before this one; otherwise the foreign
            // key below would name a table that does not exist yet. Amount is REAL and Quantity is
            // an INTEGER. Handling is an INTEGER code whose meaning depends on the numbering of
            // the type mapped to it.
            migrationBuilder.CreateTable(
                name: "WarehouseReturns",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    StatementId = table.Column<Guid>(type: "TEXT", nullable: false),
                    InvoiceNo = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    Amount = table.Column<double>(type: "REAL", nullable: false),
                    Quantity = table.Column<int>(type: "INTEGER", nullable: false),
                    ReturnDate = table.Column<DateOnly>(type: "TEXT", nullable: false),
                    Handling = table.Column<int>(type: "INTEGER", nullable: false),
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
                    table.PrimaryKey("PK_WarehouseReturns", x => x.Id);
                    // The cascade ties returns to their statement, so deleting a statement removes
                    // its returns alongside its items. Deleting a warehouse reaches them through
                    // the statement cascade.
                    table.ForeignKey(
                        name: "FK_WarehouseReturns_WarehouseStatements_StatementId",
                        column: x => x.StatementId,
                        principalTable: "WarehouseStatements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index on the foreign key keeps per-statement lookups and cascade deletes from
            // scanning the whole table. It is not unique, so a statement can hold many returns.
            migrationBuilder.CreateIndex(
                name: "IX_WarehouseReturns_StatementId",
                table: "WarehouseReturns",
                column: "StatementId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops only this one table. The warehouse tables it depended on are left for
            // AddWarehouseModule's own Down to remove.
            migrationBuilder.DropTable(
                name: "WarehouseReturns");
        }
    }
}
