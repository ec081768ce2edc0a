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
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "PatientContacts");

            migrationBuilder.DropTable(
                name: "PatientMedicineRecords");

            migrationBuilder.DropTable(
                name: "PatientRelatives");

            // Stays last so the three tables above are already gone before Patients is removed.
            migrationBuilder.DropTable(
                name: "Patients");
        }
    }
}
