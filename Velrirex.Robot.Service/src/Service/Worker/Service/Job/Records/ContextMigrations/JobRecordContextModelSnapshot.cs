/*
 * Holds EF Core's record of the current JobRecordContext model. The migrations tooling compares it
 * with the entity classes to work out what a new migration must change. Its JobRecord description
 * matches the target model of addTaskSchedulerInfos, and adding a migration rewrites this snapshot
 * to match the new target model.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using System;

namespace Velrirex.Robot.Service.Worker.Service.Job.Records.ContextMigrations
{
    [DbContext(typeof(JobRecordContext))]

    class JobRecordContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.JobRecord", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AbortedBy");

                    // CreatedAt is the only nullable date here. StartTime, Source, Status,
                    // ExecutorExitCode and TaskSchedulerId are value types without ?, so their
                    // columns are non-null.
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

                    // TaskSchedulerId is non-null, and rows that existed before
                    // addTaskSchedulerInfos hold 0 from that migration's default.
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
