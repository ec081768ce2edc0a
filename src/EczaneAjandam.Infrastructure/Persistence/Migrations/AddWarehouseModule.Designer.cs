using EczaneAjandam.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace EczaneAjandam.Infrastructure.Persistence.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20250601000200_AddWarehouseModule")]
public partial class AddWarehouseModule : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(
            name: "WarehousePayments");

        migrationBuilder.DropTable(
            name: "WarehouseStatementItems");

        migrationBuilder.DropTable(
            name: "WarehouseStatements");

        migrationBuilder.DropTable(
            name: "Warehouses");
    }
}
