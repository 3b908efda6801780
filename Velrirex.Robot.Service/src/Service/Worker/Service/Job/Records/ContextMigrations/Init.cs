/*
 * Creates and drops the SQLite table of job run records, and describes the model this migration
 * leaves behind. Up builds JobRecords with an autoincrement long key, nullable text columns and
 * non-null short, int, DateTime and bool columns. Down drops the same table, undoing Up.
 * BuildTargetModel restates those columns as entity properties keyed on Id and mapped to
 * JobRecords.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Velrirex.Robot.Service.Worker.Service.Job.Records.ContextMigrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to JobRecordContext, and the Migration id
    /// orders it among that context's migrations.
    /// </summary>
    [DbContext(typeof(JobRecordContext))]
    [Migration("20201110062832_Init")]
    public class Init : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Source and Status are stored as short, so their values must fit a 16-bit integer.
            // RunAsAdmin carries a database default of false for rows inserted without it.
            migrationBuilder.CreateTable(
                name: "JobRecords",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    JobId = table.Column<string>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    Arguments = table.Column<string>(nullable: true),
                    PackageVersion = table.Column<string>(nullable: true),
                    PackageId = table.Column<string>(nullable: true),
                    PackageVersionId = table.Column<string>(nullable: true),
                    Source = table.Column<short>(nullable: false),
                    SourceJobId = table.Column<string>(nullable: true),
                    Status = table.Column<short>(nullable: false),
                    AbortedBy = table.Column<string>(nullable: true),
                    StartTime = table.Column<DateTime>(nullable: false),
                    WorkflowPath = table.Column<string>(nullable: true),
                    LogPath = table.Column<string>(nullable: true),
                    ExecutorExitCode = table.Column<int>(nullable: false),
                    VideoRecord = table.Column<string>(nullable: true),
                    TriggerWinUserName = table.Column<string>(nullable: true),
                    RunWinUserName = table.Column<string>(nullable: true),
                    RunAsAdmin = table.Column<bool>(nullable: false, defaultValue: false)
                },
                constraints: table =>
                {
                    // Id alone is the key. Sqlite autoincrement means ids of deleted rows are not
                    // handed out again.
                    table.PrimaryKey("PK_JobRecords", x => x.Id);
                });
        }

        /// <summary>
        /// Dropping the table discards every stored record along with the schema.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "JobRecords");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.JobRecord", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AbortedBy");

                    b.Property<string>("Arguments");

                    b.Property<int>("ExecutorExitCode");

                    b.Property<string>("JobId");

                    b.Property<string>("LogPath");

                    b.Property<string>("Name");

                    b.Property<string>("PackageId");

                    b.Property<string>("PackageVersion");

                    b.Property<string>("PackageVersionId");

                    // With ValueGeneratedOnAdd and a default of false, an insert whose value is
                    // false can leave the column to the database default set in Up.
                    b.Property<bool>("RunAsAdmin")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false);

                    b.Property<string>("RunWinUserName");

                    b.Property<short>("Source");

                    b.Property<string>("SourceJobId");

                    b.Property<DateTime>("StartTime");

                    b.Property<short>("Status");

                    b.Property<string>("TriggerWinUserName");
                    b.Property<string>("VideoRecord");

                    b.Property<string>("WorkflowPath");

                    // Key and table name match Up's PK_JobRecords and JobRecords, so the model and
                    // the created schema agree.
                    b.HasKey("Id");

                    b.ToTable("JobRecords");
                });
#pragma warning restore 612, 618
        }
    }
}
