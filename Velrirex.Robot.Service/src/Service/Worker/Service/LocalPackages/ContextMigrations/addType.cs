/*
 * Adds an integer Type column to LocalPackages and can remove it again. Up adds the column as
 * non-null with a default of 0, so every package row that already exists gets 0. Down drops the
 * column along with its values. BuildTargetModel describes the model as this migration leaves it,
 * which is the same as the current snapshot, and EF reads it as the state reached after this step.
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
    [Migration("20221228022851_addType")]
    public class addType : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default lets a non-null column be added to a table that already has rows. For
            // example, a table holding three packages ends with Type set to 0 on all three.
            migrationBuilder.AddColumn<int>(
                name: "Type",
                table: "LocalPackages",
                nullable: false,
                defaultValue: 0);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverses Up. The stored Type values are lost, and every other column is left as it
            // is.
            migrationBuilder.DropColumn(
                name: "Type",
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

                    b.Property<bool?>("IsRunAsAdminV2");

                    b.Property<string>("Name");

                    b.Property<string>("Parameters");

                    b.Property<string>("PublishUser");

                    b.Property<string>("ReleaseLog");

                    // Type is the one property this model has that isadminv2's target model lacks.
                    b.Property<int>("Type");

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
                    // As in the snapshot, the relationship is set after both entities, and
                    // deleting a package removes its file row.
                    b.HasOne("Velrirex.Robot.Service.Abstractions.Entity.LocalPackage", "LocalPackage")
                        .WithOne("FileInfo")
                        .HasForeignKey("Velrirex.Robot.Service.Abstractions.Entity.LocalPackageFile", "LocalPackageId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
