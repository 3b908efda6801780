/*
 * Defines the EF Core migration that creates the table of console request records. Each record
 * holds a Guid key, robot and console identifiers, retry bookkeeping and the request JSON as text.
 * Up creates the table, and Down drops it so a rollback removes it entirely. BuildTargetModel
 * records the entity model as it stands after this migration, so its property list must stay in
 * step with the columns in Up.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Velrirex.Robot.Service.Worker.Service.Console.ContextMigrations
{
    /// <summary>
    /// These attributes tie the migration to ConsoleCommunicationContext and give the identifier
    /// under which EF orders and records applied migrations.
    /// </summary>
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(ConsoleCommunicationContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20210910072630_init")]
    public class init : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ConsoleRequestRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    RobotId = table.Column<string>(nullable: true),
                    ConsoleVersion = table.Column<int>(nullable: false),
                    ConsoleRobotSku = table.Column<int>(nullable: false),
                    RetryCount = table.Column<int>(nullable: false),
                    RequestJson = table.Column<string>(nullable: true),
                    RetryApi = table.Column<int>(nullable: false),
                    LastRetryTime = table.Column<DateTime>(nullable: true)
                }, constraints: table =>
                {
                    table.PrimaryKey("PK_ConsoleRequestRecords", x => x.Id);
                });
        }

        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Dropping the table also discards every stored request record.
            migrationBuilder.DropTable(
                name: "ConsoleRequestRecords");
        }

        protected override void BuildTargetModel(Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Worker.Service.Console.ConsoleRequestRecord", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ConsoleRobotSku");

                    b.Property<int>("ConsoleVersion");

                    // DateTime? matches the nullable LastRetryTime column created in Up.
                    b.Property<DateTime?>("LastRetryTime");

                    b.Property<string>("RequestJson");

                    b.Property<int>("RetryApi");

                    b.Property<int>("RetryCount");

                    b.Property<string>("RobotId");

                    b.HasKey("Id");

                    b.ToTable("ConsoleRequestRecords");
                });
        }
    }
}
