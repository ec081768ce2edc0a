using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace EczaneAjandam.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AddWarehouseModule : Migration
    {
    }
}
