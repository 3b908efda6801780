/*
 * Entity Framework Core model snapshot for ConsoleCommunicationContext, describing three tables:
 * console users, history console users and console request records. EF Core compares it with the
 * current entity model when a new migration is added and turns any difference into that
 * migration's operations.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Worker.Service.Console;

namespace Velrirex.Robot.Service.Worker.Service.Console.ContextMigrations
{
    [DbContext(typeof(ConsoleCommunicationContext))]
    partial class ConsoleCommunicationContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.ConsoleUser", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Account");

                    // Non-nullable value types such as DateTime, bool and int map to required
                    // columns; string properties stay nullable.
                    b.Property<System.DateTime>("AcquireTime");

                    b.Property<string>("ApiUrl");

                    b.Property<string>("AuthenticationUrl");

                    b.Property<string>("AvatarUrl");

                    b.Property<string>("Email");

                    // Non-nullable bool, matching the column added by addThirdLogin.
                    b.Property<bool>("IsThirdLogin");

                    b.Property<string>("Password");

                    b.Property<string>("PhoneNumber");

                    b.Property<string>("Properties");

                    b.Property<string>("RefreshToken");

                    b.Property<string>("Token");

                    b.Property<int>("TokenExpireIn");

                    b.Property<string>("UserId");

                    b.Property<string>("UserName");

                    // Id alone forms the primary key.
                    b.HasKey("Id");

                    // ToTable fixes the table name apart from the entity class name.
                    b.ToTable("ConsoleUsers");
                });

            modelBuilder.Entity("Velrirex.Robot.Service.Abstractions.Entity.HistoryConsoleUser", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Account");

                    b.Property<string>("ApiUrl");

                    b.Property<string>("AuthenticationUrl");

                    b.Property<System.DateTime>("LoginTime");

                    b.Property<string>("Password");

                    b.Property<string>("Properties");

                    b.Property<string>("UserId");

                    b.HasKey("Id");

                    b.ToTable("HistoryConsoleUsers");
                });

            modelBuilder.Entity("Velrirex.Robot.Service.Worker.Service.Console.ConsoleRequestRecord", b =>
                {
                    // Request records use a Guid key instead of a string, also marked as generated
                    // on add.
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("ConsoleRobotSku");

                    b.Property<int>("ConsoleVersion");

                    // LastRetryTime is the only nullable date column; the other dates require a
                    // value.
                    b.Property<System.DateTime?>("LastRetryTime");

                    b.Property<string>("RequestJson");

                    b.Property<int>("RetryApi");

                    b.Property<int>("RetryCount");

                    b.Property<string>("RobotId");

                    b.HasKey("Id");

                    b.ToTable("ConsoleRequestRecords");
                });
#pragma warning restore 612, 618
        }
    }
}
