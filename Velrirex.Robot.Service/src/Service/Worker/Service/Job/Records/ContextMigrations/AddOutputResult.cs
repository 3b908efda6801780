/*
 * Adds a nullable text column, OutputResult, to JobRecords, and unlike its neighbours it can take
 * the column out again on revert. Up and Down mirror each other over the same column name and
 * table. BuildTargetModel describes the JobRecord entity as it stands once Up has run.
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
    /// Its id places it after AddRunOption and before AddJobField in the JobRecordContext sequence.
    /// </summary>
    [DbContext(typeof(JobRecordContext))]
    [Migration("20201228050253_AddOutputResult")]
    public class AddOutputResult : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Existing rows receive NULL in OutputResult, because the column is nullable and no
            // default is given.
            migrationBuilder.AddColumn<string>(
                name: "OutputResult",
                table: "JobRecords",
                nullable: true);
        }
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Removes the column that Up added, together with any OutputResult values stored in
            // it.
            migrationBuilder.DropColumn(
                name: "OutputResult",
                table: "JobRecords");
        }
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.JobRecord", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AbortedBy");

                    b.Property<int>("ExecutorExitCode");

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

                    // Id is the single-column primary key, and ToTable maps the entity onto the
                    // same JobRecords table that Up alters.
                    b.HasKey("Id");

                    b.ToTable("JobRecords");
                });
#pragma warning restore 612, 618
        }

    }
}
