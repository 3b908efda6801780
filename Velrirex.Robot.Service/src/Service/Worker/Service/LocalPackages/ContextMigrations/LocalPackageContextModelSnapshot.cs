/*
 * Records the full EF Core model of the local package context as the latest migration leaves it,
 * and EF compares the live model with it to work out what a new migration must change. It defines
 * two tables, LocalPackages and LocalPackageFiles, and then links them one-to-one, with the file
 * row holding the foreign key. Its content matches addType's target model, so it has to change
 * together with any new migration.
 */
using System;
using Velrirex.Robot.Service.Worker.Service.LocalPackages.ContextMigrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Velrirex.Robot.Service.Abstractions.Entity;

namespace Velrirex.Robot.Service.Worker.Service.LocalPackages.ContextMigrations
{
    [DbContext(typeof(LocalPackageContext))]
    internal class LocalPackageContextModelSnapshot : Microsoft.EntityFrameworkCore.Infrastructure.ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.LocalPackage", b =>
                {
                    // ValueGeneratedOnAdd on the string key lets EF supply Id when a package is
                    // added without one.
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Description");

                    b.Property<byte[]>("File");

                    // The column default is false. Because false is also the CLR default, EF
                    // leaves this column out of an insert whose value is false, and the database
                    // default fills it in.
                    b.Property<bool>("IsRunAsAdmin")
                        .ValueGeneratedOnAdd()
                        .HasDefaultValue(false);

                    // Unlike IsRunAsAdmin, this is nullable, so rows may hold null here.
                    b.Property<bool?>("IsRunAsAdminV2");

                    b.Property<string>("Name");

                    b.Property<string>("Parameters");

                    b.Property<string>("PublishUser");

                    b.Property<string>("ReleaseLog");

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

                    // The unique index lets each package own at most one file row, and the
                    // one-to-one link below depends on that.
                    b.HasIndex("LocalPackageId")
                        .IsUnique();

                    b.ToTable("LocalPackageFiles");
                });

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.LocalPackageFile", b =>
                {
                    // This is declared after both entities so that LocalPackageId already exists
                    // as the foreign key property. Deleting a package also deletes its file row.
                    b.HasOne("Velrirex.Robot.Service.Abstractions.Entity.LocalPackage", "LocalPackage")
                        .WithOne("FileInfo")
                        .HasForeignKey("Velrirex.Robot.Service.Abstractions.Entity.LocalPackageFile", "LocalPackageId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
