/*
 * Adds a nullable text column, JobSnapshot, to the JobRecords table. EF Core finds this migration
 * through its DbContext and Migration attributes. It runs Up when the database is updated past the
 * migration's id. It reads BuildTargetModel to learn the JobRecord shape that the migration leaves
 * behind.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace Velrirex.Robot.Service.Worker.Service.Job.Records.ContextMigrations
{
    /// <summary>
    /// The id in the Migration attribute sets the order of this migration among the
    /// JobRecordContext migrations: it sorts after AddOutputResult and before addCreatedAt.
    /// </summary>
    [DbContext(typeof(JobRecordContext))]
    [Migration("20210603221750_AddJobField")]
    public class AddJobField : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so it needs no default, and rows already in JobRecords get
            // NULL for JobSnapshot.
            migrationBuilder.AddColumn<string>(
                name: "JobSnapshot",
                table: "JobRecords",
                nullable: true);
        }
        /// <summary>
        /// Down makes no schema change, so reverting past this migration keeps the JobSnapshot
        /// column and its data.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

        }
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.JobRecord", b =>
                {
                    // Id is the key declared below, and ValueGeneratedOnAdd lets the database
                    // assign it when a row is inserted.
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AbortedBy");

                    b.Property<int>("ExecutorExitCode");

                    b.Property<string>("Job");

                    b.Property<string>("JobId");

                    b.Property<string>("LogPath");

                    b.Property<string>("Name");

                    b.Property<string>("OutputResult");

                    b.Property<string>("PackageId");

                    b.Property<string>("PackageVersion");

                    b.Property<string>("PackageVersionId");

                    b.Property<string>("RunOptions");

                    b.Property<string>("RunWinUserName");

                    b.Property<short>("Source");

                    b.Property<string>("SourceJobId");

                    b.Property<DateTime>("StartTime");

                    b.Property<short>("Status");

                    b.Property<string>("TriggerWinUserName");

                    b.Property<string>("WorkflowPath");

                    b.HasKey("Id");

                    b.ToTable("JobRecords");
                });
#pragma warning restore 612, 618
        }

    }
}
