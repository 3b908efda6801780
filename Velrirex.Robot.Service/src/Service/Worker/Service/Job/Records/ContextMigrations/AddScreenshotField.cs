/*
 * Adds a non-null boolean column, IsNeedScreenshot, to JobRecords, with a default of false. Up
 * alters the table, and BuildTargetModel records the resulting JobRecord shape. That shape still
 * carries the separate Arguments, RunAsAdmin and VideoRecord properties, which AddRunOption later
 * reads when it builds RunOptions.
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
    /// Its id sorts before AddRunOption, so this column exists by the time AddRunOption's update
    /// statement reads IsNeedScreenshot.
    /// </summary>
    [DbContext(typeof(JobRecordContext))]
    [Migration("20201112090706_AddScreenshotField")]
    public class AddScreenshotField : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-null, so the default of false is the value every existing row
            // receives when the column is added.
            migrationBuilder.AddColumn<bool>(
                name: "IsNeedScreenshot",
                table: "JobRecords",
                nullable: false,
                defaultValue: false);
        }
        /// <summary>
        /// Reverting makes no schema change, and IsNeedScreenshot stays in the table.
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

                    b.Property<string>("Arguments");

                    b.Property<int>("ExecutorExitCode");

                    // ValueGeneratedOnAdd together with HasDefaultValue(false) lets EF Core leave
                    // this column out of an insert when the property holds false, and the database
                    // default then fills it.
                    b.Property<bool>("IsNeedScreenshot")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false);

                    b.Property<string>("JobId");

                    b.Property<string>("LogPath");

                    b.Property<string>("Name");

                    b.Property<string>("PackageId");

                    b.Property<string>("PackageVersion");

                    b.Property<string>("PackageVersionId");

                    // RunAsAdmin is configured the same way as IsNeedScreenshot, with a database
                    // default of false.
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

                    b.HasKey("Id");

                    b.ToTable("JobRecords");
                });
#pragma warning restore 612, 618
        }
    }
}
