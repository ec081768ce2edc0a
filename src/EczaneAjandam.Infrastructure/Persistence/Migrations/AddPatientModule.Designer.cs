using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace EczaneAjandam.Infrastructure.Persistence.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20250601000100_AddPatientModule")]
public partial class AddPatientModule : Migration
{
}
