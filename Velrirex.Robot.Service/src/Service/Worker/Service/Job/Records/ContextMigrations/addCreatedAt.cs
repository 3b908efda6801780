/*
 * Adds a nullable CreatedAt date-time column to JobRecords. Up performs the single column addition
 * and Down does nothing. BuildTargetModel gives the JobRecord shape after the change, with
 * CreatedAt typed DateTime? and JobSnapshot already present from AddJobField.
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
    /// The id sorts this migration after AddJobField and before addTaskSchedulerInfos for
    /// JobRecordContext.
    /// </summary>
    [DbContext(typeof(JobRecordContext))]
    [Migration("20220428101312_addCreatedAt")]
    public class addCreatedAt : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // nullable: true gives a column that may hold NULL, so existing rows get NULL rather
            // than an invented timestamp, and the model matches with DateTime?.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedAt",
                table: "JobRecords",
                nullable: true);
        }
        /// <summary>
        /// Reverting past this migration keeps the CreatedAt column.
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
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AbortedBy");

                    // Unlike StartTime, which is a non-null DateTime, CreatedAt may be absent on a
                    // record.
                    b.Property<DateTime?>("CreatedAt");

                    b.Property<int>("ExecutorExitCode");

                    b.Property<string>("JobId");

                    b.Property<string>("JobSnapshot");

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

                    // Id stays the primary key, with its values generated by the database on
                    // insert as configured above.
                    b.HasKey("Id");

                    b.ToTable("JobRecords");
                });
#pragma warning restore 612, 618
        }

    }
}
