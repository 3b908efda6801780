/*
 * Adds a nullable IsRunAsAdminV2 column to LocalPackages and fills it from IsRunAsAdmin, so both
 * flags agree on every row present when the migration runs. Down removes only the new column and
 * leaves IsRunAsAdmin untouched. BuildTargetModel describes the model right after this step, which
 * still lacks the Type column that addType adds later.
 */
using System;
using Velrirex.Robot.Service.Worker.Service.LocalPackages.ContextMigrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Velrirex.Robot.Service.Abstractions.Entity;

namespace Velrirex.Robot.Service.Worker.Service.LocalPackages.ContextMigrations
{
    [DbContext(typeof(LocalPackageContext))]
    [Migration("20211216110842_isadminv2")]
    public class isadminv2 : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable, the column can be added to a table that already holds rows without
            // needing a default value.
            migrationBuilder.AddColumn<bool>(
                name: "IsRunAsAdminV2",
                table: "LocalPackages",
                nullable: true);

            // This must run after AddColumn, because the column has to exist first. It copies each
            // row's flag: for example, a package with IsRunAsAdmin true gets IsRunAsAdminV2 true
            // instead of null. Rows inserted later are not touched by this statement.
            migrationBuilder.Sql("update localpackages set isrunasadminv2 = isrunasadmin");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The copied values are dropped together with the column, while IsRunAsAdmin keeps its
            // own values.
            migrationBuilder.DropColumn(
                name: "IsRunAsAdminV2",
                table: "LocalPackages");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.LocalPackage", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Description");

                    b.Property<byte[]>("File");

                    b.Property<bool>("IsRunAsAdmin")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false);

                    // This stays nullable in the model, so later rows may still hold null here
                    // even though Up filled every row present at the time.
                    b.Property<bool?>("IsRunAsAdminV2");

                    b.Property<string>("Name");

                    b.Property<string>("Parameters");

                    b.Property<string>("PublishUser");

                    b.Property<string>("ReleaseLog");

                    b.Property<DateTime>("UploadTime");

                    b.Property<string>("Version");

                    b.HasKey("Id");

                    b.ToTable("LocalPackages");
                });

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.LocalPackageFile", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<byte[]>("FileData");

                    b.Property<long>("FileSize");

                    b.Property<string>("LocalPackageId");

                    b.HasKey("Id");

                    b.HasIndex("LocalPackageId")
                        .IsUnique();

                    b.ToTable("LocalPackageFiles");
                });

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.LocalPackageFile", b =>
                {
                    b.HasOne("Velrirex.Robot.Service.Abstractions.Entity.LocalPackage", "LocalPackage")
                        .WithOne("FileInfo")
                        .HasForeignKey("Velrirex.Robot.Service.Abstractions.Entity.LocalPackageFile", "LocalPackageId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
