/*
 * Adds two columns to JobRecords: a non-null integer TaskSchedulerId and a nullable text
 * TaskSchedulerName. Both are added in the same Up, so existing rows receive 0 and NULL
 * respectively. BuildTargetModel then gives the JobRecord shape that JobRecordContextModelSnapshot
 * also holds.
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
    /// Its id sorts after addCreatedAt, so this migration runs after the CreatedAt column exists.
    /// </summary>
    [DbContext(typeof(JobRecordContext))]
    [Migration("20230406072318_addTaskSchedulerInfos")]
    public class addTaskSchedulerInfos : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // No nullable argument is passed, so the column is created non-null. defaultValue: 0L
            // is what lets the column be added to a table that already has rows.
            migrationBuilder.AddColumn<long>(
                name: "TaskSchedulerId",
                table: "JobRecords",
                defaultValue: 0L);
            // TaskSchedulerName is nullable with no default, so earlier records simply have NULL.
            migrationBuilder.AddColumn<string>(
                name: "TaskSchedulerName",
                table: "JobRecords",
                nullable: true);
        }
        /// <summary>
        /// Down leaves both columns in place.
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

                    // long without ? matches the non-null column from Up, while TaskSchedulerName
                    // is a string and so stays nullable.
                    b.Property<long>("TaskSchedulerId");

                    b.Property<string>("TaskSchedulerName");

                    b.Property<string>("TriggerWinUserName");

                    b.Property<string>("WorkflowPath");

                    b.HasKey("Id");

                    b.ToTable("JobRecords");
                });
#pragma warning restore 612, 618
        }

    }
}
