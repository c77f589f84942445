/*
 * Maps the StoricoCalcoli entity onto the PostgreSQL table storico_calcoli through Entity
 * Framework Core and exposes it as the StoricoCalcolis set. The context is built either with
 * options supplied by the caller, or parameterless, in which case OnConfiguring chooses the
 * connection. OnModelCreating sets the key, table and column names, then calls a partial hook that
 * another partial declaration may implement.
 */
using Microsoft.EntityFrameworkCore;

namespace Cedole.Models;

public partial class BtpContext : DbContext
{
    /// <summary>
    /// With this constructor no provider is set, so OnConfiguring must supply one before any query
    /// runs.
    /// </summary>
    public BtpContext()
    {
    }

    public BtpContext(DbContextOptions<BtpContext> options)
        : base(options)
    {
    }

    public virtual DbSet<StoricoCalcoli> StoricoCalcolis { get; set; }

    /// <summary>
    /// Configures a provider only when the options-taking constructor was not given one. Then the
    /// connection comes from the BTP_CONNECTION environment variable, or, when it is unset, from
    /// this hard-coded one.
    /// </summary>
    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        if (!optionsBuilder.IsConfigured)
#warning To protect potentially sensitive information in your connection string, you should move it out of source code. You can avoid scaffolding the connection string by using the Name= syntax to read it from configuration - see https://go.microsoft.com/fwlink/?linkid=2131148. For more guidance on storing connection strings, see https://go.microsoft.com/fwlink/?LinkId=723263.
            optionsBuilder.UseNpgsql(System.Environment.GetEnvironmentVariable("BTP_CONNECTION") ?? "Host=203.0.113.10;Port=5432;Database=btp;Username=btp_user;Password=<PASSWORD>");
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<StoricoCalcoli>(entity =>
        {
            // Id is the key, and its constraint is named storico_calcoli_pkey in the model.
            entity.HasKey(e => e.Id).HasName("storico_calcoli_pkey");

            entity.ToTable("storico_calcoli");

            entity.Property(e => e.Id).HasColumnName("id");
            entity.Property(e => e.Capitale)
                .HasColumnName("capitale");
            entity.Property(e => e.Cedolanetta)
                .HasColumnName("cedolanetta");
            // The column has no time zone, so no offset is stored with the value.
            entity.Property(e => e.DataCalcolo)
                .HasColumnType("timestamp without time zone")
                .HasColumnName("data_calcolo");
            // These strings are the exact column names queried, so changing one changes the column
            // read and written, while renaming the property alone does not.
            entity.Property(e => e.Gudagnocontocapitale)
                .HasColumnName("gudagnocontocapitale");
            entity.Property(e => e.Mesicedole)
                .HasColumnName("mesicedole");
            entity.Property(e => e.Netgain)
                .HasColumnName("netgain");
            entity.Property(e => e.Numerocedole)
                .HasColumnName("numerocedole");
            entity.Property(e => e.Prezzo)
                .HasColumnName("prezzo");
            entity.Property(e => e.Scadenza).HasColumnName("scadenza");
            entity.Property(e => e.Tasso)
                .HasColumnName("tasso");
        });

        // Runs after the mappings above, so a partial implementation can add to or change them;
        // with no implementation the call does nothing.
        OnModelCreatingPartial(modelBuilder);
    }

    partial void OnModelCreatingPartial(ModelBuilder modelBuilder);
}
