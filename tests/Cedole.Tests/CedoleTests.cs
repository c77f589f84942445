/*
 * These xUnit tests drive MainViewModel's commands against a real PostgreSQL database and check
 * both the formatted output properties and the rows stored in storico_calcoli. Each test that
 * touches the history first resets the table with ParteDa, then fills the inputs with Compila,
 * executes a command and asserts on the view model or a fresh BtpContext.
 */
using System;
using System.Globalization;
using System.Linq;
using Cedole.Models;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Xunit;

namespace Cedole.Tests;

// The tests share one database, so they run one at a time in this class, each from the rows it needs.
public class CedoleTests
{
    /// <summary>
    /// Expected currency and date strings are built with this culture, so the assertions use
    /// Italian formatting rather than the test machine's culture.
    /// </summary>
    private static readonly CultureInfo Italiano = new("it-IT");

    /// <summary>
    /// xUnit builds a new instance for each test, so if the variable is missing, every test in the
    /// class fails at construction.
    /// </summary>
    private readonly string _connection = Environment.GetEnvironmentVariable("BTP_CONNECTION")
        ?? throw new InvalidOperationException("BTP_CONNECTION is not set: point it at the local PostgreSQL database btp (see README).");

    // Empties storico_calcoli and saves just these rows.
    private static void ParteDa(params StoricoCalcoli[] righe)
    {
        using var db = new BtpContext();
        // ExecuteDelete sends one bulk DELETE without loading the rows into the context.
        db.StoricoCalcolis.ExecuteDelete();
        db.StoricoCalcolis.AddRange(righe);
        db.SaveChanges();
    }

    // Maturity two years from today and a coupon day other than today's: always 4 coupons, 2.00 years.
    private static MainViewModel Compila(MainViewModel vm)
    {
        vm.ScadenzaInput = DateTime.Today.AddYears(2).ToString("yyyy-MM-dd");
        vm.MesiCedolaInput = "6-12";
        // Choosing a day other than today keeps any coupon from landing on today or on the
        // maturity date, where counting it would depend on boundary handling.
        vm.GiornoCedola = DateTime.Today.Day == 10 ? "20" : "10";
        vm.Tasso = "0,04";
        vm.Capitale = 10000;
        vm.PrezzoMercato = "98";
        return vm;
    }

    [Fact]
    public void Start_LoadsHistoryNewestFirst_IncludingRowsWithNullColumns()
    {
        // The middle row leaves every column null, so loading must tolerate nulls; its place in
        // the order is not asserted.
        ParteDa(
            new StoricoCalcoli { DataCalcolo = new DateTime(2025, 1, 1), Scadenza = "vecchio" },
            new StoricoCalcoli(),
            new StoricoCalcoli { DataCalcolo = new DateTime(2026, 1, 1), Scadenza = "nuovo" });

        var vm = new MainViewModel();

        Assert.Equal(3, vm.Storico.Count);
        Assert.Contains(vm.Storico, s => s.DataCalcolo == null && s.Scadenza == null);
        Assert.Equal(new[] { "nuovo", "vecchio" }, vm.Storico.Where(s => s.DataCalcolo != null).Select(s => s.Scadenza));
    }

    [Fact]
    public void Calcola_ListsCouponsAndReturns_AndSavesOneRow()
    {
        ParteDa();
        var vm = Compila(new MainViewModel());
        // The coupon day is kept as a number to check each listed date against it below.
        int giorno = int.Parse(vm.GiornoCedola);

        vm.CalcolaRendimentoCommand.Execute(null);

        // Expected figures: 4 coupons of 175 give 700, the capital gain is 10000 × (100 − 98)% =
        // 200, and 700 + 200 = 900.
        Assert.Equal(175.0.ToString("C2", Italiano), vm.CedolaNetta);
        Assert.Equal(700.0.ToString("C2", Italiano), vm.TotaleCedoleNette);
        Assert.Equal("4", vm.CountCedole);
        Assert.Equal(200.0.ToString("C2", Italiano), vm.CapitalGain);
        Assert.Equal(900.0.ToString("C2", Italiano), vm.RendimentoTotale);
        Assert.Equal("2.00", vm.DurataResidua);
        // Coupon dates come back as Italian "dd MMM yyyy" text and are parsed to check day, month,
        // future and ascending order.
        var date = vm.CedoleFuture.Select(c => DateTime.ParseExact(c, "dd MMM yyyy", Italiano)).ToList();
        Assert.Equal(4, date.Count);
        Assert.All(date, d => Assert.True(d.Day == giorno && (d.Month == 6 || d.Month == 12) && d >= DateTime.Today));
        Assert.Equal(date.OrderBy(d => d), date);

        using var db = new BtpContext();
        var riga = Assert.Single(db.StoricoCalcolis.ToList());
        Assert.Equal(175.00m, riga.Cedolanetta);
        Assert.Equal(200.00m, riga.Gudagnocontocapitale);
        Assert.Equal(900.00m, riga.Netgain);
        Assert.Equal(4, riga.Numerocedole);
        Assert.Equal(10000m, riga.Capitale);
        Assert.Equal(0.04m, riga.Tasso);
        Assert.Equal(98m, riga.Prezzo);
        // The "6-12" input is stored as "6, 12".
        Assert.Equal("6, 12", riga.Mesicedole);
    }

    [Fact]
    public void AggiornaStorico_ShowsNewCalculationFirst()
    {
        ParteDa(new StoricoCalcoli { DataCalcolo = DateTime.Now.AddDays(-1), Scadenza = "ieri" });
        var vm = Compila(new MainViewModel());
        vm.CalcolaRendimentoCommand.Execute(null);
        // Running the calculation saves a row but leaves Storico unchanged until it is refreshed.
        Assert.Single(vm.Storico);

        vm.AggiornaStoricoCommand.Execute(null);

        Assert.Equal(2, vm.Storico.Count);
        // The new calculation is recognised by its 4 coupons, ahead of yesterday's row.
        Assert.Equal(4, vm.Storico[0].Numerocedole);
        Assert.Equal("ieri", vm.Storico[1].Scadenza);
    }

    [Fact]
    public void Calcola_WithUnparsableMaturity_ChangesNothing()
    {
        ParteDa();
        var vm = Compila(new MainViewModel());
        vm.ScadenzaInput = "non una data";

        vm.CalcolaRendimentoCommand.Execute(null);

        // With an unparsable maturity the outputs stay null and no row is written.
        Assert.Null(vm.CedolaNetta);
        Assert.Null(vm.RendimentoTotale);
        Assert.Empty(vm.CedoleFuture);
        using var db = new BtpContext();
        Assert.Empty(db.StoricoCalcolis);
    }

    [Fact]
    public void Calcola_WithCouponMonthsLeftEmpty_ListsNoCouponsAndSavesTheRow()
    {
        ParteDa();
        var vm = Compila(new MainViewModel());
        vm.MesiCedolaInput = null;

        vm.CalcolaRendimentoCommand.Execute(null);

        Assert.Equal("0", vm.CountCedole);
        Assert.Empty(vm.CedoleFuture);
        // With no coupon months the total is the capital gain alone, 200.
        Assert.Equal(200.0.ToString("C2", Italiano), vm.RendimentoTotale);
        using var db = new BtpContext();
        Assert.Equal("", Assert.Single(db.StoricoCalcolis.ToList()).Mesicedole);
    }

    [Fact]
    public void Ora_ShowsCurrentDateAndTime()
    {
        var vm = new MainViewModel();
        Assert.Equal("Initial Text", vm.PropertyForLabel);
        // The one-second margin on each side allows for the parsed label text losing sub-second
        // precision.
        var prima = DateTime.Now.AddSeconds(-1);

        vm.ClickCommand.Execute(null);

        var ora = DateTime.Parse(vm.PropertyForLabel);
        Assert.InRange(ora, prima, DateTime.Now.AddSeconds(1));
    }

    [Fact]
    public void BtpContext_KeepsCallersConnection()
    {
        using var connessione = new NpgsqlConnection(_connection);
        // The options reuse a connection the test creates and disposes itself.
        var options = new DbContextOptionsBuilder<BtpContext>().UseNpgsql(connessione).Options;

        using var db = new BtpContext(options);

        Assert.Same(connessione, db.Database.GetDbConnection());
    }
}
