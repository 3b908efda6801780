/*
 * Adds a RunOptions text column to JobRecords and fills it for existing rows by packing four older
 * per-run columns into one JSON-shaped string. The column must be added before the update
 * statement, because that statement writes into it. BuildTargetModel lists RunOptions and no
 * longer lists those four columns.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

namespace Velrirex.Robot.Service.Worker.Service.Job.Records.ContextMigrations
{
    [DbContext(typeof(JobRecordContext))]
    [Migration("20201124022436_AddRunOption")]
    public class AddRunOption : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "RunOptions",
                table: "JobRecords",
                nullable: true);
            // In the verbatim string each doubled quote becomes one quote in the SQL text. A row
            // with VideoRecord NULL, RunAsAdmin 1, Arguments NULL and IsNeedScreenshot 0 becomes
            // {"VideoRecord":null,"RunAsAdmin":1,"Arguments":[],"IsNeedScreenshot":0}. ifnull
            // supplies null and [] so that a missing value does not make the whole concatenation
            // NULL. VideoRecord and Arguments are inserted unquoted, so their stored text lands as
            // raw JSON. The false argument keeps the statement inside the migration's transaction.
            migrationBuilder.Sql(@"update JobRecords set RunOptions = ""{""""VideoRecord"""":"" || ifnull(VideoRecord,""null"") || "",""""RunAsAdmin"""":"" || RunAsAdmin || "",""""Arguments"""":"" || ifnull(Arguments,""[]"") || "",""""IsNeedScreenshot"""":"" || IsNeedScreenshot ||  ""}""", false);
        }
        /// <summary>
        /// Down is empty, so reverting leaves RunOptions and the values Up wrote in place.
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

                    b.Property<int>("ExecutorExitCode");

                    b.Property<string>("JobId");

                    b.Property<string>("LogPath");

                    b.Property<string>("Name");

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
